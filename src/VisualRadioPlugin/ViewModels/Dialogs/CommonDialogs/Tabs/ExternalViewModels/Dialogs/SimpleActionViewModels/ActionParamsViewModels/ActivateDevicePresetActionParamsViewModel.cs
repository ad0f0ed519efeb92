/*
 * Edits an ActivateDevicePresetSimpleActionParams by picking a device from the plugin config and
 * then one of that device's presets. Picking a device swaps the preset list and picks its first
 * preset. The device and preset setters write ids and names into ActionParams as soon as they
 * change. The constructor fills the backing fields directly, so loading saved params never writes
 * them back. UpdateParamsFromViewModel therefore has nothing left to copy.
 */
using System.Collections.ObjectModel;
using System.Linq;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels
{
	public class ActivateDevicePresetActionParamsViewModel : BaseActionParamsViewModel
	{
		public ActivateDevicePresetSimpleActionParams ActionParams { get; }

		public ObservableCollection<DeviceConfig> DeviceConfigs { get; }

		private DeviceConfig _selectedDeviceConfig;
		public DeviceConfig SelectedDeviceConfig
		{
			get => _selectedDeviceConfig;
			set
			{
				// The Equals guard stops repeated change notifications and stops the cascade to
				// the preset list.
				if (Equals(value, _selectedDeviceConfig))
				{
					return;
				}

				_selectedDeviceConfig = value;
				// Presets depend on the device, so they are reloaded here. The first preset is
				// then selected, and its setter writes PresetId and PresetName. If that first
				// preset equals the current one (for example both null), the setter returns early
				// and the preset fields keep their old values.
				PresetConfigs = _selectedDeviceConfig?.Presets;
				SelectedPresetConfig = PresetConfigs?.FirstOrDefault();
				// This check matters because ActionParams is only assigned at the end of the
				// constructor.
				if (ActionParams != null)
				{
					// -1 marks that no device is selected.
					ActionParams.DeviceId = _selectedDeviceConfig?.Id ?? -1;
					ActionParams.DeviceName = _selectedDeviceConfig?.Name;
				}
				OnPropertyChanged(nameof(SelectedDeviceConfig));
			}
		}

		private ObservableCollection<DevicePresetConfig> _presetConfigs;
		public ObservableCollection<DevicePresetConfig> PresetConfigs
		{
			get => _presetConfigs;
			set
			{
				if (Equals(value, _presetConfigs))
				{
					return;
				}

				_presetConfigs = value;
				OnPropertyChanged(nameof(PresetConfigs));
			}
		}

		private DevicePresetConfig _selectedPresetConfig;
		public DevicePresetConfig SelectedPresetConfig
		{
			get => _selectedPresetConfig;
			set
			{
				if (Equals(value, _selectedPresetConfig))
				{
					return;
				}

				_selectedPresetConfig = value;
				if (ActionParams != null)
				{
					ActionParams.PresetId = _selectedPresetConfig?.Id ?? -1;
					ActionParams.PresetName = _selectedPresetConfig?.Preset?.Name;
				}
				OnPropertyChanged(nameof(SelectedPresetConfig));
			}
		}

		public ActivateDevicePresetActionParamsViewModel(ActivateDevicePresetSimpleActionParams action_params, PluginConfig plugin_config)
			: base(plugin_config)
		{
			DeviceConfigs = plugin_config.Devices;
			// If no device matches the saved DeviceId, this is null, and so are the preset list
			// and the selected preset.
			_selectedDeviceConfig = DeviceConfigs.FirstOrDefault(x => x.Id == action_params.DeviceId);

			_presetConfigs = SelectedDeviceConfig?.Presets;
			_selectedPresetConfig = PresetConfigs?.FirstOrDefault(x => x.Id == action_params.PresetId);

			ActionParams = action_params;
		}

		public override void UpdateParamsFromViewModel()
		{
		}
	}
}
