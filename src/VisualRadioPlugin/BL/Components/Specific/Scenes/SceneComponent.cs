/*
 * Rebuilds the scene brain whenever a scene-changed event arrives, and carries the old brain's
 * transient state over to the new one; every other event is ignored.
 */
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Brains;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Brains.Builders;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.Scenes
{
    public class SceneComponent : BaseEventSubscriber
    {
        public BaseSceneBrain SceneBrain { get; private set; }
        private readonly object _initLock = new object();
        public override string LocalSubscriberName => "SceneComponent";

        public SceneComponent(ILocalEventManager event_manager) : base(event_manager)
        {
        }

        public override void OnLocalEvent(ILocalEvent incoming)
        {
            if (incoming is SceneChangedCommonEvent e)
            {
                // the lock stops two scene changes from interleaving their read, dispose, build
                // and restore steps on the shared SceneBrain.
                lock (_initLock)
                {
                    // read before Dispose so the state outlives the old brain; this is null when
                    // no brain exists yet.
                    var transient_state = SceneBrain?.GetTransientSceneState();
                    SceneBrain?.Dispose();
                    SceneBrain = SceneBrainBuilder.Build(EventManager, e.SceneFullConfig, e.SceneState);
                    // if the builder returns null, no state is restored and SceneBrain stays null
                    // until the next scene change.
                    SceneBrain?.SetTransientSceneState(transient_state, e.SceneFullConfig.IsAutoModeOnByDefault,
                        e.SceneFullConfig.IsShowGraphicsModeOnByDefault, e.SceneFullConfig.IsShowLowerThirdModeOnByDefault, e.ForceMixerAction);
                }
            }
        }
    }
}
