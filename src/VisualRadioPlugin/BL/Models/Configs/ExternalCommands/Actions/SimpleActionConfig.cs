/*
 * Pairs an action type with its parameters, which exist in two forms. ActionParamsJson is the
 * persisted text under the params key, and ActionParams is the typed object, which is not
 * serialized itself. Setting the JSON rebuilds the typed object, SerializeActionParams writes it
 * back, and any change the typed object reports refreshes the display text.
 */
using CommonUtils.Helpers.JsonHelpers;
using CommonUtils.ModelProviders;
using Solrovan.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SimpleActionConfig : BaseNamedModel
    {
        private SimpleActionType _type;
        private BaseSimpleActionParam _actionParams;
        private string _actionParamsJson;

        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SimpleActionType Type
        {
            get { return _type; }
            set
            {
                if (value == _type) return;
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        [JsonProperty(PropertyName = "params")]
        [JsonConverter(typeof(JsonObjectToStringJsonConverter))]
        public string ActionParamsJson
        {
            get { return _actionParamsJson; }
            set
            {
                if (value == _actionParamsJson) return;
                _actionParamsJson = value;
                // Deserialization reads the current Type, so Type must be set before this
                // property; otherwise the params are built for the old type.
                this.DeserializeActionParams();
                OnPropertyChanged(nameof(ActionParamsJson));
            }
        }

        public virtual BaseSimpleActionParam ActionParams
        {
            get { return _actionParams; }
            set
            {
                if (Equals(value, _actionParams)) return;
                // Moves the change subscription to the new object so that only the current params
                // refresh ActionParamsDescription.
                if (_actionParams != null)
                    _actionParams.PropertyChanged -= ActionParamsOnPropertyChanged;
                _actionParams = value;
                if (_actionParams != null)
                    _actionParams.PropertyChanged += ActionParamsOnPropertyChanged;
                OnPropertyChanged(nameof(ActionParams));
            }
        }

        private void ActionParamsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ActionParamsDescription));
        }

        public string ActionParamsDescription
        {
            get
            {
                if (ActionParams == null)
                {
                    // Builds the params on first use when none exist. For a type the factory maps
                    // to null they stay null, and the result is null.
                    this.DeserializeActionParams();
                }
                return ActionParams?.ToString();
            }
        }

        public override string ToString()
        {
            var typeName = EnumDescription.GetDescription(Type);
            var paramsDescription = ActionParamsDescription;

            // Newlines are stripped so the label stays on one line. With no description, only the
            // type text is returned.
            return !string.IsNullOrEmpty(paramsDescription)
                ? $"{typeName} - {paramsDescription.Replace(System.Environment.NewLine, "")}"
                : typeName;
        }
    }
}
