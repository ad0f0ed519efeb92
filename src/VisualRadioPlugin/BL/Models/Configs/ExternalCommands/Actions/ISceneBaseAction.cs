/*
 * Exposes the scene id that an action refers to.
 */
namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    public interface ISceneBaseAction
    {
        int SceneId { get; }
    }
}
