/*
 * Describes one detector as a named model that reads and writes JSON: a description, a detector
 * type and the ID of the signal-detector plugin that backs it. Only the three members marked
 * JsonProperty, plus any the base class marks, are serialized because of opt-in mode. Each setter
 * returns early when the value is unchanged, so PropertyChanged is raised only on a real change.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using CommonUtils.ModelProviders;

namespace VisualRadioPlugin.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DetectorConfig : BaseNamedModel
    {
        private DetectorType _type;
        private string _description;
        private string _signalDetectorPluginId;
        
        [JsonProperty(PropertyName = "signalDetectorPluginId")]
        public string SignalDetectorPluginId
        {
            get => _signalDetectorPluginId;
            set
            {
                if (value == _signalDetectorPluginId)
                    return;

                _signalDetectorPluginId = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty(PropertyName = "description")]
        public string Description
        {
            get => _description;
            set
            {
                if (value == _description)
                    return;

                _description = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// StringEnumConverter writes the enum as its member name rather than its number, so
        /// renaming a DetectorType member breaks reading of saved configs.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public DetectorType Type
        {
            get => _type;
            set
            {
                if (value == _type)
                    return;

                _type = value;
                OnPropertyChanged();
            }
        }
    }
}
