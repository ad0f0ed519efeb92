/*
 * Base for runtime scene-source states. It binds a source's config for the object's lifetime and
 * gives derived states BaseNotifier change notification.
 */
using CommonUtils;
using VisualRadioPlugin.BL.Models.Configs;

namespace VisualRadioPlugin.BL.Models.States.SceneStates.SceneSourceState
{
    public class BaseSceneSourceState : BaseNotifier
    {
        public SceneSourceConfig Config { get; }

        public BaseSceneSourceState(SceneSourceConfig config)
        {
            Config = config;
        }
    }
}
