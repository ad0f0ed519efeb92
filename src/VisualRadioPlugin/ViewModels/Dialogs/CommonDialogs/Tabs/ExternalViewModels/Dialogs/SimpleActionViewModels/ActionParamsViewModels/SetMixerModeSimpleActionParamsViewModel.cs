/*
 * Adds a mixer choice to the mode editor. Selecting a mixer stores its Id in the mixer-mode params
 * right away.
 */
using System.Linq;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels
{
	public class SetMixerModeSimpleActionParamsViewModel : SetModeSimpleActionParamsViewModel
	{
		private readonly SetMixerModeSimpleActionParams _mixerActionParams;

		private MixerConfig _selectedMixerConfig;
		public MixerConfig SelectedMixerConfig
		{
			get => _selectedMixerConfig;
			set
			{
				if (Equals(value, _selectedMixerConfig))
				{
					return;
				}

				_selectedMixerConfig = value;
				// -1 marks that no mixer is selected.
				_mixerActionParams.MixerId = value?.Id ?? -1;
				OnPropertyChanged(nameof(SelectedMixerConfig));
			}
		}

		public SetMixerModeSimpleActionParamsViewModel(SetMixerModeSimpleActionParams action_params, PluginConfig plugin_config)
			: base(action_params, plugin_config)
		{
			_mixerActionParams = action_params;

			// If no mixer matches, null equals the unset field, so the setter returns and the
			// loaded MixerId is kept.
			SelectedMixerConfig = plugin_config.Mixers.FirstOrDefault(x => x.Id == action_params.MixerId);
		}
	}
}
