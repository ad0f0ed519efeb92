/*
 * Done-type event announcing a scene change, carrying the scene's full config and state, the
 * force-mixer-action flag and a caller-supplied guid, as ChangeSceneRequestCommonEvent also takes.
 */
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Common.Events
{
	public class SceneChangedCommonEvent : BaseLocalEvent
	{
		public SceneFullConfig SceneFullConfig { get; }
		public SceneState SceneState { get; }
		public bool ForceMixerAction { get; }

		public SceneChangedCommonEvent(object sender, System.Guid guid, SceneFullConfig scene_full_config, SceneState scene_state, bool force_mixer_action)
			: base(sender, LocalEventType.Done, guid)
		{
			SceneFullConfig = scene_full_config;
			SceneState = scene_state;
			ForceMixerAction = force_mixer_action;
		}
	}
}
