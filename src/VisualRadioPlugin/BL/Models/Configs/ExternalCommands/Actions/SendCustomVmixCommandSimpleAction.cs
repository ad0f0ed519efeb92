/*
 * Stores a raw command string for a mixer, together with the mixer id, as an opt-in JSON model.
 * Like the other mixer actions it declares IMixerBaseAction.
 */
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SendCustomVmixCommandSimpleActionParams : BaseSimpleActionParam, IMixerBaseAction
    {
        private int _mixerId;
        private string _commandUri;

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

        [JsonProperty(PropertyName = "commandUri")]
        public string CommandUri
        {
            get { return _commandUri; }
            set
            {
                if (value == _commandUri) return;
                _commandUri = value;
                OnPropertyChanged(nameof(CommandUri));
            }
        }

        public override string ToString()
        {
            // Puts the command text verbatim after the prefix. With CommandUri unset the result is
            // just "Send: ".
            return "Send: " + CommandUri;
        }
    }
}
