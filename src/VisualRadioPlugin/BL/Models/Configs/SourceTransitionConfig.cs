/*
 * Pairs a transition type with a duration. Duration starts at 500 and keeps that value when JSON
 * omits it.
 */
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SourceTransitionConfig
    {
        [JsonProperty(PropertyName = "type")]
        public SourceTransition Type { get; set; }

        [JsonProperty(PropertyName = "duration")]
        public int Duration { get; set; } = 500;
    }
}
