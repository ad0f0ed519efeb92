/*
 * Sets the action used when a scene loads and three numbered source transitions, serialized as
 * transition_1 to transition_3. Built directly, the object has SetCut and three null transitions.
 * BuildDefault fills all three.
 */
using Newtonsoft.Json;
using System;

namespace VisualRadioPlugin.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SceneSourceTransitionConfig
    {
        /// <summary>
        /// The SetCut initializer also applies when JSON omits sceneLoadAction, because Json.NET
        /// keeps the constructed value for members that are missing.
        /// </summary>
        [JsonProperty(PropertyName = "sceneLoadAction")]
        public SceneSourceTransitionAction SceneLoadAction { get; set; } = SceneSourceTransitionAction.SetCut;
        [JsonProperty(PropertyName = "transition_1")]
        public SourceTransitionConfig Transition1 { get; set; }
        [JsonProperty(PropertyName = "transition_2")]
        public SourceTransitionConfig Transition2 { get; set; }
        [JsonProperty(PropertyName = "transition_3")]
        public SourceTransitionConfig Transition3 { get; set; }

        /// <summary>
        /// Returns a new object on each call, so callers can change it freely: SetCut on load, then
        /// Fade, Zoom and Wipe, each with Duration 500.
        /// </summary>
        public static SceneSourceTransitionConfig BuildDefault()
        {
            return new SceneSourceTransitionConfig
            {
                SceneLoadAction = SceneSourceTransitionAction.SetCut,

                Transition1 = new SourceTransitionConfig
                {
                    Type = SourceTransition.Fade,
                    Duration = 500,
                },
                Transition2 = new SourceTransitionConfig
                {
                    Type = SourceTransition.Zoom,
                    Duration = 500
                },
                Transition3 = new SourceTransitionConfig
                {
                    Type = SourceTransition.Wipe,
                    Duration = 500
                }
            };
        }
    }
}
