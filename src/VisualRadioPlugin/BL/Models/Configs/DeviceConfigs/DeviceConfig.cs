/*
 * Holds one camera device's connection settings and its presets as a change-notifying model, where
 * only members marked with JsonProperty are serialized. Setting the protocol fills in that
 * protocol's default camera id and port, except while deserializing, and changes to the protocol,
 * address or port also raise a change notice for ConnectionInfo. A content change inside the
 * preset list is reported as a change of Presets. The extension methods copy or compare the
 * settings without the presets, and convert each preset between its typed object and its JSON
 * text, choosing the preset type by protocol.
 */
using System.Linq;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using Solrovan.Helpers;
using CommonUtils.Collections;
using CommonUtils.ModelProviders;
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.DeviceConfigs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DeviceConfig : BaseNamedModel
    {
        private TrulyObservableCollection<DevicePresetConfig> _presets;
        /// <summary>
        /// kept in a field so the same delegate can be detached from an old list when Presets is
        /// replaced.
        /// </summary>
        private readonly NotifyCollectionChangedEventHandler _presetsOnCollectionChanged;
        private CameraProtocolType _protocolType;
        private string _ipAddress;
        private string _port;
        private bool _errorLog;
        private int _cameraId = 1;
        /// <summary>
        /// true only between OnDeserializing and OnDeserialized.
        /// </summary>
        private bool _deserializing;

        public DeviceConfig()
        {
            _presetsOnCollectionChanged = (sender, args) => { OnPropertyChanged(nameof(Presets)); };
            // assigned through the setter so the change handler gets attached.
            Presets = new TrulyObservableCollection<DevicePresetConfig>();
        }

        // a stored config keeps its camera id and port: the protocol's defaults are for the user's choice only
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context) => _deserializing = true;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => _deserializing = false;

        [JsonProperty(PropertyName = "cameraId")]
        public int CameraId
        {
            get => _cameraId;
            set
            {
                if (value == _cameraId) return;
                _cameraId = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "protocolType")]
        public CameraProtocolType ProtocolType
        {
            get => _protocolType;
            set
            {
                // the early return means setting the protocol it already has never resets the
                // camera id or port.
                if (value == _protocolType) return;
                _protocolType = value;
                // e.g. switching to Canon sets CameraId 1 and Port "52381", and each raises its
                // own notice; PtzOptics resets only the camera id, and other protocols keep both
                // values.
                if (_protocolType == CameraProtocolType.Canon && !_deserializing)
                {
                    CameraId = 1;
                    Port = "52381";
                }
                else if (_protocolType == CameraProtocolType.PtzOptics && !_deserializing)
                {
                    CameraId = 1;
                }
                OnPropertyChanged();
                // ConnectionInfo is computed, so each of its inputs raises its notice by hand.
                OnPropertyChanged(nameof(ConnectionInfo));
            }
        }

        [JsonProperty(PropertyName = "ipAddress")]
        public string IpAddress
        {
            get => _ipAddress;
            set
            {
                if (value == _ipAddress) return;
                _ipAddress = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ConnectionInfo));
            }
        }

        [JsonProperty(PropertyName = "port")]
        public string Port
        {
            get => _port;
            set
            {
                if (value == _port) return;
                _port = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ConnectionInfo));
            }
        }
        
        [JsonProperty(PropertyName = "errorLog")]
        public bool ErrorLog
        {
            get => _errorLog;
            set
            {
                if (value == _errorLog) return;
                _errorLog = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "presets")]
        public TrulyObservableCollection<DevicePresetConfig> Presets
        {
            get => _presets;
            set
            {
                // assigning the current instance returns early, so the handler is never attached
                // twice.
                if (Equals(value, _presets)) return;

                // detach from the old list first, or its changes would keep raising Presets on
                // this config.
                if (_presets != null) _presets.CollectionChanged -= _presetsOnCollectionChanged;
                _presets = value;
                if (_presets != null) _presets.CollectionChanged += _presetsOnCollectionChanged;
                OnPropertyChanged(nameof(Presets));
            }
        }

        public string ConnectionInfo => ProtocolType.GetDescription() + "; " + IpAddress + ":" + Port;

        /// <summary>
        /// built from Id, address and port, so it changes when either connection field changes.
        /// </summary>
        public string UniqId => $"Dev_{Id}_{IpAddress}_{Port}";

        /// <summary>
        /// each step multiplies by 397 and XORs in the next field, and unchecked lets the product
        /// wrap instead of throwing; name and presets are left out.
        /// </summary>
        public int GetFullConnectionHashCode()
        {
            unchecked
            {
                var hashCode = (int)ProtocolType;
                hashCode = (hashCode * 397) ^ (IpAddress?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Port?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ CameraId.GetHashCode();
                hashCode = (hashCode * 397) ^ ErrorLog.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// covers only protocol, address and port, so two configs that differ just in camera id or
        /// error logging share this value.
        /// </summary>
        public int GetProtocolHostPortHashCode()
        {
            unchecked
            {
                var hashCode = (int) ProtocolType;
                hashCode = (hashCode * 397) ^ (IpAddress?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Port?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public int GetPresetsHashCode()
        {
            // order matters, so the same presets in another order give a different value; an empty
            // list gives 0.
            return Presets.Aggregate(0, (current, config) => unchecked(current * 397 ^ config.GetHashCode()));
        }
    }

    public static class DeviceConfigExtensions
    {
        /// <summary>
        /// the new config starts with an empty preset list and does not take the source's Id;
        /// ProtocolType is set before CameraId and Port, so the copied values replace the
        /// protocol's defaults.
        /// </summary>
        public static DeviceConfig CloneConfigWithoutPresets(this DeviceConfig device_config) => new DeviceConfig
        {
            Name = device_config.Name,
            ProtocolType = device_config.ProtocolType,
            CameraId = device_config.CameraId,
            IpAddress = device_config.IpAddress,
            Port = device_config.Port,
            ErrorLog = device_config.ErrorLog
        };

        /// <summary>
        /// same order as the clone: ProtocolType goes first, so any defaults it writes on
        /// destination are overwritten by the source's camera id and port.
        /// </summary>
        public static void MapCloneConfigWithoutPresets(this DeviceConfig source, DeviceConfig destination)
        {
            destination.Name = source.Name;
            destination.ProtocolType = source.ProtocolType;
            destination.CameraId = source.CameraId;
            destination.IpAddress = source.IpAddress;
            destination.Port = source.Port;
            destination.ErrorLog = source.ErrorLog;
        }

        /// <summary>
        /// compares the name and the same settings the clone copies, while Id and presets are
        /// ignored.
        /// </summary>
        public static bool EqualConfigWithoutPresets(this DeviceConfig config_a, DeviceConfig config_b) =>
            config_a.Name == config_b.Name
            && config_a.CameraId == config_b.CameraId
            && config_a.ProtocolType == config_b.ProtocolType
            && config_a.IpAddress == config_b.IpAddress
            && config_a.Port == config_b.Port
            && config_a.ErrorLog == config_b.ErrorLog;

        /// <summary>
        /// all protocols in the first group share one preset type, and Panasonic uses its own; any
        /// other protocol throws, but only if the list has at least one preset, because the switch
        /// runs inside the loop.
        /// </summary>
        public static void DeserializePresets(this DeviceConfig config)
        {
            foreach (var presetConfig in config.Presets)
            {
                switch (config.ProtocolType)
                {
                    case CameraProtocolType.Visca:
                    case CameraProtocolType.ViscaJvc:
                    case CameraProtocolType.Emulation:
                    case CameraProtocolType.TeleView:
                    case CameraProtocolType.DataVideo:
                    case CameraProtocolType.Canon:
                    case CameraProtocolType.PtzOptics:
                        presetConfig.Preset = JsonConvert.DeserializeObject<Drivers.Visca.ViscaCameraPreset>(presetConfig.PresetJson);
                        break;
                    case CameraProtocolType.Panasonic:
                        presetConfig.Preset = JsonConvert.DeserializeObject<Drivers.Panasonic.PanasonicCameraPreset>(presetConfig.PresetJson);
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }

        public static void SerializePresets(this DeviceConfig config)
        {
            foreach (var presetConfig in config.Presets)
            {
                // a null Preset is written as the JSON text "null".
                presetConfig.PresetJson = JsonConvert.SerializeObject(presetConfig.Preset);
            }
        }
    }
}
