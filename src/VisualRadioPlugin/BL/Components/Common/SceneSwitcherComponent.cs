/*
 * Handles scene change requests from the local event bus. It loads the full scene config by id and
 * checks the licenses. It then builds a fresh scene state and hands both to the shared config and
 * state components. Finally it records the active scene id and fires a changed event that carries
 * the request's Guid.
 */
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.BL.Components.Common
{
	public class SceneSwitcherComponent : BaseEventSubscriber
	{
		private readonly ConfigRepository _configRepository;
		private readonly ConfigComponent _configComponent;
		private readonly StateComponent _stateComponent;

		public override string LocalSubscriberName { get; } = nameof( SceneSwitcherComponent );

		public SceneSwitcherComponent( ILocalEventManager event_manager, ConfigRepository config_repository, ConfigComponent config_component, StateComponent state_component ) :
			base( event_manager )
		{
			_configRepository = config_repository;
			_configComponent = config_component;
			_stateComponent = state_component;
		}

		public override void OnLocalEvent( ILocalEvent incoming )
		{
			// Without the scene manager license every event is ignored, change requests included.
			if ( !VisualRadioPluginLicenseChecker.HasSceneManagerLicense )
				return;
			switch ( incoming )
			{
				case ChangeSceneRequestCommonEvent e:
					OnChangeSceneRequestCommonEvent( e );
					return;
			}
		}

		private void OnChangeSceneRequestCommonEvent( ChangeSceneRequestCommonEvent evt )
		{
			// An unknown scene id yields null, and the request is dropped with no reply event.
			var scene_full_config = _configRepository.GetSceneFullConfig( evt.SceneId );
			if ( scene_full_config == null )
				return;

			if ( scene_full_config.MixerConfig.MixerType == MixerType.Vmix && !VisualRadioPluginLicenseChecker.HasVmixDriverLicense )
			{
				PluginLog.LogError( "Vmix Driver: no license found" );
				return;
			}

			var scene_state = new SceneState( scene_full_config );

			// The config is assigned before the state, so config listeners run first; both run
			// before the changed event fires.
			_configComponent.SceneConfig = scene_full_config;
			_stateComponent.SceneState = scene_state;

			_configRepository.SetActiveSceneId( scene_full_config.Id );

			// The request Guid is reused so the requester can match this reply, and
			// ForceMixerAction is passed through unchanged.
			var response = new SceneChangedCommonEvent( this, evt.Guid, scene_full_config, scene_state, evt.ForceMixerAction );
			EventManager.FireEvent( response );
		}
	}
}
