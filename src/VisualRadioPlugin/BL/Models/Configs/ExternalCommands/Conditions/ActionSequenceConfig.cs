/*
 * Describes one entry in a condition's action sequence: which action to run, by numeric id, an
 * offset amount with its kind, how to execute it and how early completion is handled. The three
 * enum settings are stored in JSON by name, the numbers as plain integers, and ActionSequence is
 * kept only in memory.
 */
using CommonUtils.ModelProviders;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions
{
    /// <summary>
    /// The ActionSequence property names Actions.ActionSequenceConfig explicitly because an
    /// unqualified ActionSequenceConfig here would mean this class.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ActionSequenceConfig : BaseModel
    {
        /// <summary>
        /// All five backing fields start at their defaults, so a new entry has ActionId 0,
        /// OffsetValue 0 and the value 0 of each enum.
        /// </summary>
        private int _actionId;
        private int _offsetValue;
        private OffsetType _offsetType;
        private ExecuteType _executeType;
        private EarlyCompletionType _earlyCompletionType;

        [JsonProperty(PropertyName = "actionId")]
        public int ActionId
        {
            get { return _actionId; }
            set
            {
                // Each setter returns early on an unchanged value, so copying identical data
                // through UpdateFrom raises no notifications.
                if (value == _actionId) return;
                _actionId = value;
                OnPropertyChanged(nameof(ActionId));
            }
        }

        [JsonProperty(PropertyName = "offsetValue")]
        public int OffsetValue
        {
            get { return _offsetValue; }
            set
            {
                if (value == _offsetValue) return;
                _offsetValue = value;
                OnPropertyChanged(nameof(OffsetValue));
            }
        }

        [JsonProperty(PropertyName = "offsetType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OffsetType OffsetType
        {
            get { return _offsetType; }
            set
            {
                if (value == _offsetType) return;
                _offsetType = value;
                OnPropertyChanged(nameof(OffsetType));
            }
        }

        [JsonProperty(PropertyName = "executeType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ExecuteType ExecuteType
        {
            get { return _executeType; }
            set
            {
                if (value == _executeType) return;
                _executeType = value;
                OnPropertyChanged(nameof(ExecuteType));
            }
        }

        [JsonProperty(PropertyName = "earlyCompletionType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public EarlyCompletionType EarlyCompletionType
        {
            get { return _earlyCompletionType; }
            set
            {
                if (value == _earlyCompletionType) return;
                _earlyCompletionType = value;
                OnPropertyChanged(nameof(EarlyCompletionType));
            }
        }

        // Для использования в коде
        public Actions.ActionSequenceConfig ActionSequence { get; set; }
    }
}
