/*
 * Creates the scene brain that matches the mixer type in a scene's full config, passing the event
 * manager, config and state to it; a mixer type with no case here yields null.
 */
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.BL.Components.Specific.Scenes.Brains.Builders
{
    public static class SceneBrainBuilder
    {
        public static BaseSceneBrain Build(ILocalEventManager event_manager, SceneFullConfig config, SceneState state)
        {
            switch (config.MixerConfig.MixerType)
            {
                case MixerType.Vmix:
                    return new VmixSceneBrain(event_manager, config, state);

                default:
                    // Any mixer type other than Vmix ends here, so callers must be ready for a
                    // null brain.
                    return null;
            }
        }
    }
}
