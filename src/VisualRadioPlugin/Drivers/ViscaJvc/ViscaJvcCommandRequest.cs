/*
 * Holds one camera command name and its optional JSON parameters.
 */
using Newtonsoft.Json.Linq;

namespace VisualRadioPlugin.Drivers.ViscaJvc
{
    public class ViscaJvcCommandRequest
    {
        public string Command { get; set; }

        public JObject Params { get; set; }
    }
}
