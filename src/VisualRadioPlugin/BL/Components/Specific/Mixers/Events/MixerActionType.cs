/*
 * Kinds of mixer actions; None is the default 0, and CustomCommand stands apart from the fixed
 * operations.
 */
namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Events
{
    public enum MixerActionType
    {
        None,

        GetActiveSource,
        SetActiveSource,
        PlayLowerThird,
        SetSceneGraphics,
        SetStreamMode,
        SetRecMode,
        SetEmergencyMode,

        CustomCommand
    }
}
