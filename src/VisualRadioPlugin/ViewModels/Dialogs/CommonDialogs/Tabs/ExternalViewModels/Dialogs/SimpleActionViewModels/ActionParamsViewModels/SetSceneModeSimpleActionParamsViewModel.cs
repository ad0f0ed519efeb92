/*
 * Scene-mode editor that adds nothing of its own. It only passes the scene-mode params and the
 * plugin config to SetModeSimpleActionParamsViewModel.
 */
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels
{
	public class SetSceneModeSimpleActionParamsViewModel : SetModeSimpleActionParamsViewModel
	{
		public SetSceneModeSimpleActionParamsViewModel(SetSceneModeSimpleActionParams action_params, PluginConfig plugin_config)
			: base(action_params, plugin_config)
		{
		}
	}
}
