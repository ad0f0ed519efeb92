/*
 * Describes a condition: its type, element and block attributes and media types, a group, a
 * priority, and an observable list of action sequence entries. The element attribute and element
 * media type read as null unless Type holds its default value. Each CollectionChanged event of the
 * list, and swapping the list itself, raises a change notice for SequenceConfigs.
 */
using System.Collections.Specialized;
using CommonUtils.Collections;
using CommonUtils.ModelProviders;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ExternalConditionConfig : BaseModel
    {
        /// <summary>
        /// Kept in a field so the setter can detach the exact delegate it attached; a new lambda
        /// passed to -= would not match and would remove nothing.
        /// </summary>
        private readonly NotifyCollectionChangedEventHandler _sequenceConfigsOnCollectionChanged;
        private string _elementAttribute;
        private string _blockAttribute;
        private MediaType? _elementMediaType;
        private BlockMediaType? _blockMediaType;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _group = string.Empty;
        private int _priority;
        private ExternalConditionType _type;
        private TrulyObservableCollection<ActionSequenceConfig> _sequenceConfigs;

        public ExternalConditionConfig()
        {
            _sequenceConfigsOnCollectionChanged = (sender, args) => OnPropertyChanged(nameof(SequenceConfigs));
            // Must come after the handler is built, because the setter subscribes
            // _sequenceConfigsOnCollectionChanged, and subscribing a null handler would leave the
            // list unwatched.
            SequenceConfigs = new TrulyObservableCollection<ActionSequenceConfig>();
        }

        /// <summary>
        /// This enum has no converter, so Json.NET writes it as a number, while the two media types
        /// are written by name.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public ExternalConditionType Type
        {
            get { return _type; }
            set
            {
                if (value == _type) return;
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        [JsonProperty(PropertyName = "elementAttribute")]
        public string ElementAttribute
        {
            // Returns null whenever Type is not its default, though the field keeps its value.
            // Switching Type back brings the value back, while serialization and UpdateFrom see
            // null. The setter compares against the field, not the getter.
            get { return Type != default(ExternalConditionType) ? null : _elementAttribute; }
            set
            {
                if (value == _elementAttribute) return;
                _elementAttribute = value;
                OnPropertyChanged(nameof(ElementAttribute));
            }
        }

        [JsonProperty(PropertyName = "blockAttribute")]
        public string BlockAttribute
        {
            get { return _blockAttribute; }
            set
            {
                if (value == _blockAttribute) return;
                _blockAttribute = value;
                OnPropertyChanged(nameof(BlockAttribute));
            }
        }

        [JsonProperty(PropertyName = "elementMediaType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public MediaType? ElementMediaType
        {
            get { return Type != default(ExternalConditionType) ? null : _elementMediaType; }
            set
            {
                if (value == _elementMediaType) return;
                _elementMediaType = value;
                OnPropertyChanged(nameof(ElementMediaType));
            }
        }

        [JsonProperty(PropertyName = "blockMediaType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public BlockMediaType? BlockMediaType
        {
            get { return _blockMediaType; }
            set
            {
                if (value == _blockMediaType) return;
                _blockMediaType = value;
                OnPropertyChanged(nameof(BlockMediaType));
            }
        }

        [JsonProperty(PropertyName = "group")]
        public string Group
        {
            get { return _group; }
            set
            {
                if (value == _group) return;
                _group = value;
                OnPropertyChanged(nameof(Group));
            }
        }

        [JsonProperty(PropertyName = "priority")]
        public int Priority
        {
            get { return _priority; }
            set
            {
                if (value == _priority) return;
                _priority = value;
                OnPropertyChanged(nameof(Priority));
            }
        }

        [JsonProperty(PropertyName = "sequenceConfigs")]
        public TrulyObservableCollection<ActionSequenceConfig> SequenceConfigs
        {
            get { return _sequenceConfigs; }
            set
            {
                // On a new list the handler moves from the old list to the new one, so events from
                // a replaced list no longer reach this object.
                if (Equals(value, _sequenceConfigs)) return;
                if (_sequenceConfigs != null)
                {
                    _sequenceConfigs.CollectionChanged -= _sequenceConfigsOnCollectionChanged;
                }
                _sequenceConfigs = value;
                if (_sequenceConfigs != null)
                {
                    _sequenceConfigs.CollectionChanged += _sequenceConfigsOnCollectionChanged;
                }
                OnPropertyChanged(nameof(SequenceConfigs));
            }
        }
    }
}
