/*
 * Links a device to one of its preset configs by numeric ID and stores the logic type used to
 * activate it. Only PresetId and ActivateLogicType are serialized. PresetIdModel is a runtime-only
 * handle that keeps PresetId in step when it is assigned.
 */
using CommonUtils;
using Newtonsoft.Json;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;

namespace VisualRadioPlugin.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DevicePreset : BaseNotifier
    {
        private DevicePresetConfig _presetIdModel;
        private DevicePresetActivateLogicType _activateLogicType;

        [JsonProperty(PropertyName = "presetId")]
        public int PresetId { get; set; }
        
        [JsonProperty(PropertyName = "activateLogicType")]
        public DevicePresetActivateLogicType ActivateLogicType
        {
            get => _activateLogicType;
            set
            {
                if (value == _activateLogicType)
                    return;

                _activateLogicType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Not serialized. Assigning a model copies its Id into PresetId. Assigning null keeps the
        /// last PresetId. The setter always raises PropertyChanged, even for the same instance.
        /// </summary>
        public DevicePresetConfig PresetIdModel
        {
            get => _presetIdModel;
            set
            {
                _presetIdModel = value;

                if (_presetIdModel != null)
                    PresetId = _presetIdModel.Id;

                OnPropertyChanged();
            }
        }
    }
}
