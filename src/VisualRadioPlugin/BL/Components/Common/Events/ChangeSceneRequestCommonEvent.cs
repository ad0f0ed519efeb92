/*
 * Request event asking to switch to a scene, carrying the scene id, the force-mixer-action flag
 * and a caller-supplied guid.
 */
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Common.Events
{
    public class ChangeSceneRequestCommonEvent : BaseLocalEvent
    {
        public int SceneId { get; }
        public bool ForceMixerAction { get; }

        public ChangeSceneRequestCommonEvent(object sender, System.Guid guid, int scene_id, bool force_mixer_action) 
            : base(sender, LocalEventType.Request, guid)
        {
            SceneId = scene_id;
            ForceMixerAction = force_mixer_action;
        }

        /// <summary>
        /// Example: scene 4 with the flag set gives "ChangeSceneRequestCommonEvent - 4, force mixer
        /// action: True".
        /// </summary>
        public override string GetDescription()
        {
            return $"{nameof(ChangeSceneRequestCommonEvent)} - {SceneId}, force mixer action: {ForceMixerAction}";
        }
    }
}
