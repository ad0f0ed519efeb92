/*
 * Holds whether a camera request succeeded, its result text and optional data.
 */
using Newtonsoft.Json.Linq;

namespace VisualRadioPlugin.Drivers.ViscaJvc
{
    public class ViscaJvcCommandResponse
    {
        public bool IsSuccess { get; set; }

        public string Result { get; set; }

        public JObject Data { get; set; }
    }
}
