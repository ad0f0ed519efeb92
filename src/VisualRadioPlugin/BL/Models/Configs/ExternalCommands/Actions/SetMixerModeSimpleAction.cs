/*
 * Adds a mixer id to the mode parameters. The factory and the deserializer use this class for the
 * stream and record mode actions, and its label comes from the inherited Mode.
 */
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SetMixerModeSimpleActionParams : SetModeSimpleActionParams, IMixerBaseAction
    {
        private int _mixerId;

        [JsonProperty(PropertyName = "mixerId")]
        public int MixerId
        {
            get { return _mixerId; }
            set
            {
                if (value == _mixerId) return;
                _mixerId = value;
                OnPropertyChanged(nameof(MixerId));
            }
        }
    }
}
