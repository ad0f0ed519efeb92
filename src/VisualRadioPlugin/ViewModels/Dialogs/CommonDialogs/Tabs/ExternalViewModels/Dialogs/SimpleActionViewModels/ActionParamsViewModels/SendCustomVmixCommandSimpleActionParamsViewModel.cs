/*
 * Lets the user pick a vMix mixer and type a custom function call for a send-custom-vMix-command
 * action, and previews the resulting HTTP GET request. The mixer selection and the function-call
 * text write straight into ActionParams, so the action's settings change as soon as either is
 * edited. Each of those two setters also raises a change for the preview, which is rebuilt from
 * both values every time it is read.
 */
using System.Collections.Generic;
using System.Linq;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Drivers;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels
{
	public class SendCustomVmixCommandSimpleActionParamsViewModel : BaseActionParamsViewModel
	{
		public SendCustomVmixCommandSimpleActionParams ActionParams { get; }

		public List<MixerConfig> MixerConfigs { get; }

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
				// With no mixer selected, MixerId is stored as -1.
				ActionParams.MixerId = _selectedMixerConfig?.Id ?? -1;
				OnPropertyChanged(nameof(SelectedMixerConfig));
				OnPropertyChanged(nameof(ResultHttpGetRequestUri));
			}
		}

		public string CustomVmixFunctionCall
		{
			get => ActionParams.CommandUri;
			set
			{
				if (value == ActionParams.CommandUri)
				{
					return;
				}

				ActionParams.CommandUri = value;
				OnPropertyChanged(nameof(CustomVmixFunctionCall));
				OnPropertyChanged(nameof(ResultHttpGetRequestUri));
			}
		}

		public string ResultHttpGetRequestUri
		{
			get
			{
				try
				{
					// Only a selected mixer of vMix type gives a preview; otherwise the preview is
					// empty.
					if (SelectedMixerConfig == null || SelectedMixerConfig.MixerType != MixerType.Vmix)
					{
						return string.Empty;
					}

					VmixMixerConfig specific_mixer_config = new VmixMixerConfig(SelectedMixerConfig);

					return VmixMixerDriver.BuildGetRequestString(specific_mixer_config.SpecificConfig.VmixUri, CustomVmixFunctionCall);
				}
				catch
				{
					// Any exception while building the request also gives an empty preview instead
					// of propagating.
					return string.Empty;
				}
			}
			// Assigned values are discarded; the preview is always derived from the selection and
			// the function call.
			set { }
		}

		public SendCustomVmixCommandSimpleActionParamsViewModel(SendCustomVmixCommandSimpleActionParams action_params, PluginConfig plugin_config)
			: base(plugin_config)
		{
			ActionParams = action_params;
			// Only vMix-type mixers are offered for selection.
			MixerConfigs = plugin_config.Mixers.Where(x => x.MixerType == VisualRadioPlugin.BL.Models.Types.MixerType.Vmix).ToList();
			// If no vMix mixer matches the stored MixerId, the selection stays null and the setter
			// returns early, so the stored MixerId is left unchanged.
			SelectedMixerConfig = MixerConfigs.FirstOrDefault(x => x.Id == action_params.MixerId);
		}

		public override void UpdateParamsFromViewModel()
		{

		}
	}
}
