/*
 * Adds a list of texts, serialized under the texts key, to the mixer-source action parameters.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayMixerSourceWithTextsSimpleActionParams : PlayMixerSourceSimpleActionParams
    {
        private List<string> _texts = new List<string>();

        [JsonProperty(PropertyName = "texts")]
        public List<string> Texts
        {
            get { return _texts; }
            set
            {
                if (Equals(value, _texts)) return;
                _texts = value;
                OnPropertyChanged(nameof(Texts));
            }
        }

        public override string ToString()
        {
            // Appends the texts in parentheses when there are any: source "Intro" with texts "A"
            // and "B" gives "Intro (A, B)", and an empty list gives just "Intro".
            return Texts.Any() ? $"{MixerSourceName} ({string.Join(", ", Texts)})" : MixerSourceName;
        }
    }
}
