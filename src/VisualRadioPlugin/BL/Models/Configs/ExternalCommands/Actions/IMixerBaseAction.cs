/*
 * Exposes the mixer id that an action refers to.
 */
namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    public interface IMixerBaseAction
    {
        int MixerId { get; }
    }
}
