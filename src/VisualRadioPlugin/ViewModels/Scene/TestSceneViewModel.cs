/*
 * A scene view model that adds nothing to BaseSceneViewModel and passes the event manager, config
 * repository, scene config, state and UI dispatcher straight to its constructor.
 */
using System.Windows.Threading;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils.EventManagers;

namespace VisualRadioPlugin.ViewModels.Scene
{
	public class TestSceneViewModel : BaseSceneViewModel 
	{
		public TestSceneViewModel( ILocalEventManager event_manager, ConfigRepository config_repository, SceneFullConfig config, SceneState state, Dispatcher ui_dispatcher):
			base(event_manager,config_repository, config ,state, ui_dispatcher)
		{
			
		}
	}
}
