/*
 * Holds the mixer address and the list of overlay numbers as change-notifying properties, and
 * converts them to and from JSON with Newtonsoft defaults. Deserialize returns a fresh instance
 * with the field defaults for a null or empty string. VmixSceneConfig reads Overlays to build its
 * graphic inputs.
 */
using System.Collections.Generic;
using CommonUtils;
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs
{
    public class VmixMixerJsonConfig : BaseNotifier
    {
        private string _vmixUri = "http://localhost:8088";
        private List<int> _overlays = new List<int>();

        public string VmixUri
        {
            get { return _vmixUri; }
            set
            {
                if (value == _vmixUri)
                {
                    return;
                }

                _vmixUri = value;
                OnPropertyChanged();
            }
        }

        public List<int> Overlays
        {
            get { return _overlays; }
            set
            {
                // Equals compares list references, so only assigning a different list notifies;
                // adding to or removing from the current list raises nothing.
                if (Equals(value, _overlays))
                {
                    return;
                }

                _overlays = value;
                OnPropertyChanged();
            }
        }

        public static VmixMixerJsonConfig Deserialize(string json)
        {
            return !string.IsNullOrEmpty(json)
                ? JsonConvert.DeserializeObject<VmixMixerJsonConfig>(json)
                : new VmixMixerJsonConfig();
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
