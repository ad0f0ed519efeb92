/*
 * Adds no state or behaviour. It only passes the source config to its base.
 */
using VisualRadioPlugin.BL.Models.Configs;

namespace VisualRadioPlugin.BL.Models.States.SceneStates.SceneSourceState.Vmix
{
    public class VmixSceneSourceState : BaseSceneSourceState
    {
        public VmixSceneSourceState(SceneSourceConfig config) : base(config)
        {
        }
    }
}
