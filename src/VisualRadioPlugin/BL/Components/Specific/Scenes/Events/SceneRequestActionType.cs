/*
 * Kinds of scene request actions, with None as the default 0.
 */
namespace VisualRadioPlugin.BL.Components.Specific.Scenes.Events
{
    public enum SceneRequestActionType
    {
        None,
        ChangeActiveSource,
        ChangeDefaultSourceTransitions
    }
}
