/*
 * Holds a camera preset entry whose preset is serialized only as the raw PresetJson string, while
 * a separate Preset object is kept in memory and raises change notices for itself and its display
 * name.
 */
using CommonUtils.ModelProviders;
using Newtonsoft.Json;
using VisualRadioPlugin.Drivers;

namespace VisualRadioPlugin.BL.Models.Configs.DeviceConfigs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DevicePresetConfig : BaseModel
    {
        /// <summary>
        /// Not serialized under opt-in mode; only PresetJson is written.
        /// </summary>
        private BaseCameraPreset _preset;
        
        [JsonProperty(PropertyName = "preset")]
        public string PresetJson { get; set; }
        
        public BaseCameraPreset Preset
        {
            get => _preset;
            set
            {
                if (Equals(value, _preset)) return;
                _preset = value;
                OnPropertyChanged();
                // NameView has no setter, so its change notice must be raised here to keep
                // bindings current.
                OnPropertyChanged(nameof(NameView));
            }
        }

        /// <summary>
        /// Null when no preset is set.
        /// </summary>
        public string NameView => Preset?.Name;
    }
}
