/*
 * Holds one mixer's settings as a change-notifying model that Newtonsoft.Json reads and writes
 * under camelCase keys, serializing only members marked with JsonProperty. Each setter stores a
 * new value and calls OnPropertyChanged only when the value differs, and change events raised by
 * the sources collection itself are relayed as a change of Sources.
 */
using System.Collections.Specialized;
using CommonUtils.Collections;
using CommonUtils.Helpers.JsonHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs;
using CommonUtils.ModelProviders;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MixerConfig : BaseNamedModel
    {
        /// <summary>
        /// Kept in a field so the Sources setter removes the very delegate it added; a fresh lambda
        /// on each call would never match on removal.
        /// </summary>
        private readonly NotifyCollectionChangedEventHandler _sourcesOnCollectionChanged;

        public MixerConfig()
        {
            // Built before Sources is assigned, because the setter subscribes this handler, and
            // subscribing before it exists would leave the first collection unwatched.
            _sourcesOnCollectionChanged = (sender, args) => OnPropertyChanged(nameof(Sources));
            Sources = new TrulyObservableCollection<VideoSourceConfig>();
        }

        private MixerType _mixerType;

        [JsonProperty(PropertyName = "mixerType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public MixerType MixerType
        {
            get => _mixerType;
            set
            {
                if (value == _mixerType)
                    return;

                _mixerType = value;
                OnPropertyChanged();
            }
        }

        private string _description;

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

        [JsonProperty(PropertyName = "splashScreenConfig")]
        public VmixInputShowConfig SplashScreenConfig { get; set; } = new VmixInputShowConfig();

        [JsonProperty(PropertyName = "config")]
        [JsonConverter(typeof(JsonObjectToStringJsonConverter))]
        public string ConfigJson { get; set; }

        private TrulyObservableCollection<VideoSourceConfig> _sources;

        [JsonProperty(PropertyName = "sources")]
        public TrulyObservableCollection<VideoSourceConfig> Sources
        {
            get => _sources;
            set
            {
                if (Equals(value, _sources))
                    return;

                // Detaching from the replaced collection, such as one swapped in during
                // deserialization, stops its later changes from raising Sources notifications
                // here.
                if (_sources != null)
                    _sources.CollectionChanged -= _sourcesOnCollectionChanged;

                _sources = value;

                if (_sources != null)
                    _sources.CollectionChanged += _sourcesOnCollectionChanged;

                OnPropertyChanged();
            }
        }
    }
}
