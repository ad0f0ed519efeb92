/*
 * Holds the list of lower-third texts under the texts key, with no id fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SetLowerThirdTextsSimpleActionParams : BaseSimpleActionParam
    {
        private List<string> _texts = new List<string>();

        [JsonProperty(PropertyName = "texts")]
        public List<string> Texts
        {
            get { return _texts; }
            set
            {
                // List equality is by reference, so only assigning another list notifies; editing
                // the current list in place does not.
                if (Equals(value, _texts)) return;
                _texts = value;
                OnPropertyChanged(nameof(Texts));
            }
        }

        public override string ToString()
        {
            return Texts != null ? string.Join("; ", Texts) : string.Empty;
        }
    }
}
