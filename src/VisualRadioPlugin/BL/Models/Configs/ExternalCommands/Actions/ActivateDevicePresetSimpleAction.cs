/*
 * Stores the target of a device-preset action: the device and the preset, each kept both as a
 * numeric id and as a display name. Only members marked JsonProperty go into the JSON, under the
 * keys given, and every setter skips both the assignment and the change notice when the new value
 * equals the current one.
 */
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ActivateDevicePresetSimpleActionParams : BaseSimpleActionParam, IDeviceBaseAction
    {
        private int _deviceId;
        private int _presetId;
        private string _deviceName;
        private string _presetName;

        [JsonProperty(PropertyName = "deviceId")]
        public int DeviceId
        {
            get { return _deviceId; }
            set
            {
                if (value == _deviceId) return;
                _deviceId = value;
                OnPropertyChanged(nameof(DeviceId));
            }
        }

        [JsonProperty(PropertyName = "deviceName")]
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                if (value == _deviceName) return;
                _deviceName = value;
                OnPropertyChanged(nameof(DeviceName));
            }
        }

        [JsonProperty(PropertyName = "presetId")]
        public int PresetId
        {
            get { return _presetId; }
            set
            {
                if (value == _presetId) return;
                _presetId = value;
                OnPropertyChanged(nameof(PresetId));
            }
        }

        [JsonProperty(PropertyName = "presetName")]
        public string PresetName
        {
            get { return _presetName; }
            set
            {
                if (value == _presetName) return;
                _presetName = value;
                OnPropertyChanged(nameof(PresetName));
            }
        }

        public override string ToString()
        {
            // Joins the two names with an underscore, and C# concatenation treats null as empty:
            // DeviceName "Cam1" with no PresetName gives "Cam1_", and with both unset the result
            // is "_".
            return DeviceName + "_" + PresetName;
        }
    }
}
