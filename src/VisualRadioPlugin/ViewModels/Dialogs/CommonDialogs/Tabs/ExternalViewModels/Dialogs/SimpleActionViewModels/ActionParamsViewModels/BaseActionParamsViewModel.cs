/*
 * Abstract base for the action parameter editors. It holds the plugin config that subclasses read
 * mixers and devices from, and declares UpdateParamsFromViewModel for copying edits back.
 */
using CommonUtils;
using VisualRadioPlugin.BL.Models;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels
{
	public abstract class BaseActionParamsViewModel : BaseNotifier
	{
		public abstract void UpdateParamsFromViewModel();

		//Свойства
		public PluginConfig PluginConfig { get; }

		protected BaseActionParamsViewModel(PluginConfig plugin_config)
		{
			PluginConfig = plugin_config;
		}
	}
}
