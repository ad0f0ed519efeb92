/*
 * Stores a single mode value for mode-setting actions and labels it with the description text of
 * that ModeAction value.
 */
using Solrovan.Helpers;
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SetModeSimpleActionParams : BaseSimpleActionParam
    {
        private ModeAction _mode;

        /// <summary>
        /// This enum has no StringEnumConverter, so Json.NET writes it as a number, unlike
        /// SimpleActionConfig.Type.
        /// </summary>
        [JsonProperty(PropertyName = "mode")]
        public ModeAction Mode
        {
            get { return _mode; }
            set
            {
                if (value == _mode) return;
                _mode = value;
                OnPropertyChanged(nameof(Mode));
            }
        }

        public override string ToString()
        {
            return EnumDescription.GetDescription(Mode);
        }
    }
}
