/*
 * Per-source transition actions, each labelled by its own SceneSourceTransitionAction_ resource
 * description.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs
{
    public enum SceneSourceTransitionAction
    {
        /// <summary>
        /// Implicit ordinals match the digits in the names: None 0, SetCut 1, then SetTransitions2
        /// is 2 through SetTransitions4 at 4.
        /// </summary>
        [LocalizedDescription(nameof(Resources.SceneSourceTransitionAction_None), typeof(Resources))]
        None,
        [LocalizedDescription(nameof(Resources.SceneSourceTransitionAction_SetCut), typeof(Resources))]
        SetCut,
        [LocalizedDescription(nameof(Resources.SceneSourceTransitionAction_SetTransitions2), typeof(Resources))]
        SetTransitions2,
        [LocalizedDescription(nameof(Resources.SceneSourceTransitionAction_SetTransitions3), typeof(Resources))]
        SetTransitions3,
        [LocalizedDescription(nameof(Resources.SceneSourceTransitionAction_SetTransitions4), typeof(Resources))]
        SetTransitions4
    }
}
