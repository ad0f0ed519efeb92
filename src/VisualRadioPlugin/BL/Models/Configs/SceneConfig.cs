/*
 * Holds one scene's switching settings as a change-notifying model serialized by Newtonsoft.Json,
 * with only JsonProperty members written and read. Every setter skips equal values and otherwise
 * stores the value and calls OnPropertyChanged. Changes inside the sources collection are relayed
 * as a change of Sources through one stored handler. Fields left out of the JSON keep their
 * initializer values, so three mode flags start true, the lower-third count starts at 3, and both
 * retention lists start empty rather than null. SetDefaultValues is a separate step that fills in
 * timing values and the retention lists on an existing instance and returns it for chaining.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using CommonUtils.Collections;
using CommonUtils.Helpers.JsonHelpers;
using Newtonsoft.Json;
using CommonUtils.ModelProviders;

namespace VisualRadioPlugin.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SceneConfig : BaseNamedModel
    {
        /// <summary>
        /// Stored once so the Sources setter can remove the same delegate instance it added when
        /// the collection is replaced.
        /// </summary>
        private readonly NotifyCollectionChangedEventHandler _sourcesOnCollectionChanged;
        private string _description;
        private int _mixerId;
        private int _minSwitchViewTime;
        private int _detectorActivateDelay;
        private int _detectorDeactivateDelay;
        private bool _isWideshotViewRetentionMode;
        private bool _isCloseViewRetentionMode;
        private bool _switchThroughWideshotViewMode;
        private TrulyObservableCollection<SceneSourceConfig> _sources;
        private SceneSourceTransitionConfig _transitionConfig;
        private bool _switchToWideshotIfOneMode;
        private bool _switchToWideshotIfManyMode;
        private int _switchToWideshotIfOneModeTime;
        private int _switchToWideshotIfManyModeTime;
        /// <summary>
        /// Initialized to true so a fresh instance, or a JSON document without this key, starts
        /// with the mode on; the next two flags follow the same rule.
        /// </summary>
        private bool _isAutoModeOnByDefault = true;
        private bool _isShowGraphicsModeOnByDefault = true;
        private bool _isShowLowerThirdModeOnByDefault = true;
        /// <summary>
        /// Both retention lists start empty, so readers can enumerate them without a null check
        /// until a value is assigned.
        /// </summary>
        private IReadOnlyList<int> _wideshotViewRetentionTimes = new List<int>();
        private IReadOnlyList<int> _closeViewRetentionTimes = new List<int>();
        /// <summary>
        /// Stays 3 unless JSON supplies it, because SetDefaultValues does not touch it.
        /// </summary>
        private int _playLowerThirdShowCount = 3;

        public SceneConfig()
        {
            // The handler must exist before Sources is set, since the setter subscribes it to the
            // new collection.
            _sourcesOnCollectionChanged = (sender, args) => OnPropertyChanged(nameof(Sources));
            Sources = new TrulyObservableCollection<SceneSourceConfig>();
        }

        [JsonProperty(PropertyName = "transitionConfig")]
        public SceneSourceTransitionConfig TransitionConfig
        {
            // A null field is filled from SceneSourceTransitionConfig.BuildDefault() on the next
            // read and cached, covering both a missing key and an assigned null; this lazy fill
            // raises no change notification.
            get => _transitionConfig ?? (_transitionConfig = SceneSourceTransitionConfig.BuildDefault());
            set
            {
                if (Equals(value, _transitionConfig))
                    return;

                _transitionConfig = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty(PropertyName = "mixerId")]
        public int MixerId
        {
            get => _mixerId;
            set
            {
                if (value == _mixerId)
                    return;

                _mixerId = value;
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

        [JsonProperty(PropertyName = "isAutoModeOnByDefault")]
        public bool IsAutoModeOnByDefault
        {
            get => _isAutoModeOnByDefault;
            set
            {
                if (value == _isAutoModeOnByDefault)
                    return;

                _isAutoModeOnByDefault = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty(PropertyName = "isShowGraphicsModeOnByDefault")]
        public bool IsShowGraphicsModeOnByDefault
        {
            get => _isShowGraphicsModeOnByDefault;
            set
            {
                if (value == _isShowGraphicsModeOnByDefault)
                    return;

                _isShowGraphicsModeOnByDefault = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty(PropertyName = "isShowLowerThirdModeOnByDefault")]
        public bool IsShowLowerThirdModeOnByDefault
        {
            get => _isShowLowerThirdModeOnByDefault;
            set
            {
                if (value == _isShowLowerThirdModeOnByDefault)
                    return;

                _isShowLowerThirdModeOnByDefault = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "minSwitchViewTime")]
        public int MinSwitchViewTime
        {
            get => _minSwitchViewTime;
            set
            {
                if (value == _minSwitchViewTime)
                    return;

                _minSwitchViewTime = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "detectorActivateDelay")]
        public int DetectorActivateDelay
        {
            get => _detectorActivateDelay;
            set
            {
                if (value == _detectorActivateDelay)
                    return;

                _detectorActivateDelay = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "detectorDeactivateDelay")]
        public int DetectorDeactivateDelay
        {
            get => _detectorDeactivateDelay;
            set
            {
                if (value == _detectorDeactivateDelay)
                    return;

                _detectorDeactivateDelay = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "isWideshotViewRetentionMode")]
        public bool IsWideshotViewRetentionMode
        {
            get => _isWideshotViewRetentionMode;
            set
            {
                if (value == _isWideshotViewRetentionMode)
                    return;

                _isWideshotViewRetentionMode = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty(PropertyName = "wideshotViewRetentionTimes")]
        public IReadOnlyList<int> WideshotViewRetentionTimes
        {
            get => _wideshotViewRetentionTimes;
            set
            {
                // List<int> does not override Equals, so this compares references. Assigning a new
                // list with the same numbers still stores it and raises a notification, while
                // changing the current list in place raises nothing.
                if (Equals(value, _wideshotViewRetentionTimes))
                    return;

                _wideshotViewRetentionTimes = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "isCloseViewRetentionMode")]
        public bool IsCloseViewRetentionMode
        {
            get => _isCloseViewRetentionMode;
            set
            {
                if (value == _isCloseViewRetentionMode)
                    return;

                _isCloseViewRetentionMode = value;
                OnPropertyChanged();
            }
        }
        
        [JsonProperty(PropertyName = "closeViewRetentionTimes")]
        public IReadOnlyList<int> CloseViewRetentionTimes
        {
            get => _closeViewRetentionTimes;
            set
            {
                if (Equals(value, _closeViewRetentionTimes))
                    return;

                _closeViewRetentionTimes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The JSON key carries an "is" prefix that the property name lacks, so a rename must keep
        /// the key exactly as written to go on reading existing JSON.
        /// </summary>
        [JsonProperty(PropertyName = "isSwitchThroughWideshotViewMode")]
        public bool SwitchThroughWideshotViewMode
        {
            get => _switchThroughWideshotViewMode;
            set
            {
                if (value == _switchThroughWideshotViewMode)
                    return;

                _switchThroughWideshotViewMode = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "switchToWideshotIfOneMode")]
        public bool SwitchToWideshotIfOneMode
        {
            get => _switchToWideshotIfOneMode;
            set
            {
                if (value == _switchToWideshotIfOneMode)
                    return;

                _switchToWideshotIfOneMode = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Populate makes the deserializer assign the member's default value when the key is
        /// absent. With no DefaultValue attribute present, that value is 0, the same as the field's
        /// initial value.
        /// </summary>
        [JsonProperty(PropertyName = "switchToWideshotIfOneModeTime", DefaultValueHandling = DefaultValueHandling.Populate)]
        public int SwitchToWideshotIfOneModeTime
        {
            get => _switchToWideshotIfOneModeTime;
            set
            {
                // The static Equals on two boxed ints compares their values, so this behaves like
                // the == checks in the other setters.
                if (Equals(value, _switchToWideshotIfOneModeTime))
                    return;

                _switchToWideshotIfOneModeTime = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "switchToWideshotIfManyMode")]
        public bool SwitchToWideshotIfManyMode
        {
            get => _switchToWideshotIfManyMode;
            set
            {
                if (value == _switchToWideshotIfManyMode)
                    return;

                _switchToWideshotIfManyMode = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "switchToWideshotIfManyModeTime", DefaultValueHandling = DefaultValueHandling.Populate)]
        public int SwitchToWideshotIfManyModeTime
        {
            get => _switchToWideshotIfManyModeTime;
            set
            {
                if (Equals(value, _switchToWideshotIfManyModeTime))
                    return;

                _switchToWideshotIfManyModeTime = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "playLowerThirdShowCount")]
        public int PlayLowerThirdShowCount
        {
            get => _playLowerThirdShowCount;
            set
            {
                if (value == _playLowerThirdShowCount)
                    return;

                _playLowerThirdShowCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raw JSON text handled by a custom converter. It has no setter logic, so assigning it
        /// raises no property change.
        /// </summary>
        [JsonProperty(PropertyName = "config")]
        [JsonConverter(typeof(JsonObjectToStringJsonConverter))]
        public string ConfigJson { get; set; }

        [JsonProperty(PropertyName = "sources")]
        public TrulyObservableCollection<SceneSourceConfig> Sources
        {
            get => _sources;
            set
            {
                // Only a different collection instance leads to rewiring the change handler and
                // raising a notification.
                if (Equals(value, _sources))
                    return;

                // Unsubscribing from the old collection stops it from raising Sources changes on
                // this config once it has been replaced.
                if (_sources != null)
                    _sources.CollectionChanged -= _sourcesOnCollectionChanged;

                _sources = value;

                if (_sources != null)
                    _sources.CollectionChanged += _sourcesOnCollectionChanged;

                OnPropertyChanged();
            }
        }
    }

    public static class SceneConfigExtensions
    {
        /// <summary>
        /// Overwrites the timing values and both retention lists in place, then returns the same
        /// instance so the call can follow a constructor in one expression. Mode flags, transition,
        /// sources and the lower-third count are left unchanged. Each assignment notifies only when
        /// it changes the value, but the two lists are always new instances and so always notify.
        /// </summary>
        public static SceneConfig SetDefaultValues(this SceneConfig config)
        {
            config.MinSwitchViewTime = 1750;
            config.DetectorActivateDelay = 300;
            config.DetectorDeactivateDelay = 1000;
            // Each list gets its own instance, so the two retention settings never share one list
            // object.
            config.WideshotViewRetentionTimes = new List<int> { 3000, 4000, 5000 };
            config.CloseViewRetentionTimes = new List<int> { 3000, 4000, 5000 };

            return config;
        }
    }
}
