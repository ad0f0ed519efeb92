/*
 * Models one source within a scene: its video source, image, color, type, priority, lower-third
 * texts, detector ids and an optional device with a default preset and per-preset settings. Each
 * setter raises PropertyChanged only when the value actually changes. The three collections
 * forward their CollectionChanged events as a change of the owning property. Only the ids are
 * stored in JSON; AfterBuildConfig rebuilds the DeviceIdModel and DeviceDefaultPresetIdModel
 * references from the PluginConfig device list after loading, and UpdateFrom copies one instance
 * into another while keeping the target's collection instances.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CommonUtils.Collections;
using CommonUtils.ModelProviders;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Utils.Helpers;

namespace VisualRadioPlugin.BL.Models.Configs
{
    /// <summary>
    /// Opt-in serialization keeps DeviceIdModel and DeviceDefaultPresetIdModel, which lack
    /// JsonProperty, out of the JSON; only their ids are read and written.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SceneSourceConfig : BaseNamedModel
    {
        /// <summary>
        /// The handlers live in fields so that the exact delegate that was subscribed can be
        /// removed when a collection is replaced. A fresh lambda at the -= site would not match,
        /// and the old collection would keep raising changes on this object.
        /// </summary>
        private readonly NotifyCollectionChangedEventHandler _lowerThirdTextsOnCollectionChanged;
        private readonly NotifyCollectionChangedEventHandler _detectorIdsOnCollectionChanged;
        private readonly NotifyCollectionChangedEventHandler _devicePresetsOnCollectionChanged;
        #region Fields

        private SceneSourceType _type;
        private string _imageId;
        private int _videoSourceId;
        private SceneSourcePriority _priority = SceneSourcePriority.Normal;
        private int _colorRgb = 16711680;
        private int? _deviceDefaultPresetId;

        private int? _deviceId;
        private DeviceConfig _deviceIdModel;
        private DevicePresetConfig _deviceDefaultPresetIdModel;
        private ObservableCollection<string> _lowerThirdTexts;
        private ObservableCollection<int> _detectorIds;
        private TrulyObservableCollection<DevicePreset> _devicePresets;

        #endregion

        #region Properties

        [JsonProperty(PropertyName = "videoSourceId")]
        public int VideoSourceId
        {
            get => _videoSourceId;
            set
            {
                if (value == _videoSourceId)
                {
                    return;
                }

                _videoSourceId = value;
                OnPropertyChanged();
            }
        }
        [JsonProperty(PropertyName = "imageId")]
        public string ImageId
        {
            get => _imageId;
            set
            {
                if (value == _imageId)
                {
                    return;
                }

                _imageId = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "colorRgb")]
        public int ColorRgb
        {
            get => _colorRgb;
            set
            {
                if (value == _colorRgb)
                {
                    return;
                }

                _colorRgb = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "detectorIds")]
        public ObservableCollection<int> DetectorIds
        {
            get => _detectorIds;
            set
            {
                // Equals compares collection references here, so assigning the same instance does
                // nothing; otherwise the handler moves from the old collection to the new one
                // before the property change is raised.
                if (Equals(value, _detectorIds))
                {
                    return;
                }

                if (_detectorIds != null)
                {
                    _detectorIds.CollectionChanged -= _detectorIdsOnCollectionChanged;
                }

                _detectorIds = value;
                if (_detectorIds != null)
                {
                    _detectorIds.CollectionChanged += _detectorIdsOnCollectionChanged;
                }

                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SceneSourceType Type
        {
            get => _type;
            set
            {
                if (value == _type)
                {
                    return;
                }

                _type = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "priority")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SceneSourcePriority Priority
        {
            get => _priority;
            set
            {
                if (value == _priority)
                {
                    return;
                }

                _priority = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "lowerThirdTexts")]
        public ObservableCollection<string> LowerThirdTexts
        {
            get => _lowerThirdTexts;
            set
            {
                if (Equals(value, _lowerThirdTexts))
                {
                    return;
                }

                if (_lowerThirdTexts != null)
                {
                    _lowerThirdTexts.CollectionChanged -= _lowerThirdTextsOnCollectionChanged;
                }

                _lowerThirdTexts = value;
                if (_lowerThirdTexts != null)
                {
                    _lowerThirdTexts.CollectionChanged += _lowerThirdTextsOnCollectionChanged;
                }

                OnPropertyChanged();
            }
        }


        [JsonProperty(PropertyName = "deviceId")]
        public int? DeviceId
        {
            get => _deviceId;
            set
            {
                if (value == _deviceId)
                {
                    return;
                }

                _deviceId = value;
                OnPropertyChanged();
            }
        }
        [JsonProperty(PropertyName = "deviceDefaultPresetId")]
        public int? DeviceDefaultPresetId
        {
            get => _deviceDefaultPresetId;
            set
            {
                if (value == _deviceDefaultPresetId)
                {
                    return;
                }

                _deviceDefaultPresetId = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The JSON key is "devicePresetIds" even though the items are DevicePreset objects;
        /// changing the key changes which JSON property is read into this collection.
        /// </summary>
        [JsonProperty(PropertyName = "devicePresetIds")]
        public TrulyObservableCollection<DevicePreset> DevicePresets
        {
            get => _devicePresets;
            set
            {
                if (Equals(value, _devicePresets))
                {
                    return;
                }

                if (_devicePresets != null)
                {
                    _devicePresets.CollectionChanged -= _devicePresetsOnCollectionChanged;
                }

                _devicePresets = value;
                if (_devicePresets != null)
                {
                    _devicePresets.CollectionChanged += _devicePresetsOnCollectionChanged;
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigning a model also writes DeviceId from its Id, and a null model gives a null id.
        /// Assigning DeviceId directly leaves this reference untouched, so the two can disagree
        /// until AfterBuildConfig runs.
        /// </summary>
        public DeviceConfig DeviceIdModel
        {
            get => _deviceIdModel;
            set
            {
                if (Equals(value, _deviceIdModel))
                    return;
                _deviceIdModel = value;
                DeviceId = _deviceIdModel?.Id;
                OnPropertyChanged();
            }
        }
        public DevicePresetConfig DeviceDefaultPresetIdModel
        {
            get => _deviceDefaultPresetIdModel;
            set
            {
                if (Equals(value, _deviceDefaultPresetIdModel))
                    return;
                _deviceDefaultPresetIdModel = value;
                DeviceDefaultPresetId = _deviceDefaultPresetIdModel?.Id;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Commands
        #endregion

        #region Constructors
        public SceneSourceConfig()
        {
            // The handlers must exist before the collection setters below run, because those
            // setters subscribe them; with the order swapped they would subscribe null, and
            // changes inside the collections would go unreported.
            _lowerThirdTextsOnCollectionChanged = (sender, args) => { OnPropertyChanged(nameof(LowerThirdTexts)); };
            _detectorIdsOnCollectionChanged = (sender, args) => { OnPropertyChanged(nameof(DetectorIds)); };
            _devicePresetsOnCollectionChanged = (sender, args) => { OnPropertyChanged(nameof(DevicePresets)); };
            LowerThirdTexts = new ObservableCollection<string>();
            DetectorIds = new ObservableCollection<int>();
            DevicePresets = new TrulyObservableCollection<DevicePreset>();
        }
        #endregion

    }

    public static class SceneSourceConfigExtension
    {
        /// <summary>
        /// Device first, because both preset lookups search the resolved device's Presets.
        /// </summary>
        public static void AfterBuildConfig(this SceneSourceConfig source_config, PluginConfig config)
        {
            // A null collection is replaced with an empty one so the loop below can run.
            if (source_config.DevicePresets == null)
            {
                source_config.DevicePresets = new TrulyObservableCollection<DevicePreset>();
            }
            // When no device matches, the setter's equality check decides the id's fate. On a
            // fresh load the model is already null, so assigning null returns early and DeviceId
            // keeps, say, 5. If a model was set before, assigning null clears DeviceId to null.
            source_config.DeviceIdModel =
                config.Devices.FirstOrDefault(x => x.Id == source_config.DeviceId);
            // With no resolved device this becomes null; the same early-return rule then keeps or
            // clears DeviceDefaultPresetId.
            source_config.DeviceDefaultPresetIdModel =
                source_config.DeviceIdModel?.Presets.FirstOrDefault(x => x.Id == source_config.DeviceDefaultPresetId);
            foreach (var device_preset in source_config.DevicePresets)
            {
                device_preset.PresetIdModel =
                    source_config.DeviceIdModel?.Presets.FirstOrDefault(x => x.Id == device_preset.PresetId);
            }
        }
        /// <summary>
        /// Scalars go through the setters, so dst raises PropertyChanged only for values that
        /// differ. The lists keep dst's own instances and subscriptions and are emptied and
        /// refilled, which raises one collection change per step.
        /// </summary>
        public static SceneSourceConfig UpdateFrom(this SceneSourceConfig dst, SceneSourceConfig src)
        {
            dst.Id = src.Id;
            dst.VideoSourceId = src.VideoSourceId;
            dst.Name = src.Name;
            dst.ColorRgb = src.ColorRgb;
            dst.ImageId = src.ImageId;
            dst.Type = src.Type;
            dst.Priority = src.Priority;
            dst.LowerThirdTexts.Clear();
            src.LowerThirdTexts.ForEach(x => dst.LowerThirdTexts.Add(x));
            dst.DetectorIds.Clear();
            src.DetectorIds.ForEach(x => dst.DetectorIds.Add(x));
            // The model goes in before the id, because its setter writes the model's Id into
            // DeviceId and the next line overwrites that with src.DeviceId. Example: src has a
            // null model and DeviceId 5, so dst first gets null and then 5.
            dst.DeviceIdModel = src.DeviceIdModel;
            dst.DeviceId = src.DeviceId;
            dst.DeviceDefaultPresetIdModel = src.DeviceDefaultPresetIdModel;
            dst.DeviceDefaultPresetId = src.DeviceDefaultPresetId;
            dst.DevicePresets.Clear();
            // Each preset is copied into a new DevicePreset, so dst and src hold separate entries;
            // the PresetIdModel references inside them are shared.
            foreach (var device_preset in src.DevicePresets)
            {
                dst.DevicePresets.Add(new DevicePreset()
                {
                    PresetId = device_preset.PresetId,
                    ActivateLogicType = device_preset.ActivateLogicType,
                    PresetIdModel = device_preset.PresetIdModel
                });
            }
            return dst;
        }
    }
}
