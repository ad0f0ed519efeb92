/*
 * Edits the plugin's list of mixer configurations in a settings tab. It can add a mixer of a
 * licensed type, clone or delete the selected one, and refresh a vMix mixer's video sources from
 * its live API. Items is taken from the plugin config's Mixers. Selecting an item first writes the
 * outgoing type-specific view model back into its config, then builds a new one through
 * SpecificMixerConfigsBuilder, and any property change in that view model sets HasChanges. The
 * reload command is disabled while a reload runs, and it is handed to each specific config so the
 * reload can be started from that view too.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Drivers;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerSourceConfigs;
using VisualRadioPlugin.BL.Models.Types;
using VisualRadioPlugin.Properties;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Common;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Common.MergeViews;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.Specific;
using VisualRadioPlugin.ViewModels.Dialogs.Configs;
using WpfUtils.Notifiers;
using WpfUtils.Windows.Helpers;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs
{
    public class MixersSettingTabViewModel : BaseNamedModelTabEditorDialogViewModel<MixerConfig>,
                                             IModelCollectionViewModel<MixerConfig>
    {
        /// <summary>
        /// Name of the vMix input that becomes the splash screen source after a reload, but only if
        /// no splash source is set yet.
        /// </summary>
        private const string EMERGENCY_INPUT_NAME = "EMERGENCY";

        private readonly ModelIdProvider _idProvider;
        private readonly PluginConfig _pluginConfig;

        private MixerConfig _selectedItem;
        private BaseSpecificMixerConfig _specificMixerConfig;

        /// <summary>
        /// True while a reload is running. The reload command's can-execute reads it, so a second
        /// reload can't start until the finally block clears it.
        /// </summary>
        private bool _reloadingMixerConfig;

        public MixersSettingTabViewModel(string tab_header, PluginConfig plugin_config, ModelIdProvider id_provider) :
            base(tab_header)
        {
            _pluginConfig = plugin_config;
            _idProvider = id_provider;
            Items = _pluginConfig.Mixers;

            AddItemClickCommand = new RelayCommand(AddItemClick);
            // Clone and delete are enabled only while an item is selected.
            CloneItemClickCommand = new RelayCommand(CloneItemClick, () => SelectedItem != null);
            DeleteItemClickCommand = new RelayCommand(DeleteItemClick, () => SelectedItem != null);
            ReloadMixerConfigClickCommand = new RelayCommandAsync(ReloadMixerConfigClick, () => !_reloadingMixerConfig);
        }

        public ICommand ReloadMixerConfigClickCommand { get; }

        public override MixerConfig SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Re-selecting the current item keeps the existing specific view model instead of
                // serializing and rebuilding it.
                if (Equals(value, _selectedItem))
                {
                    return;
                }

                // Saves the outgoing specific view model's edits into its MixerConfig before it is
                // replaced; without this, edits made in the type-specific view would be lost on
                // selection change.
                SpecificMixerConfig?.SerializeDataToConfig();

                _selectedItem = value;

                SpecificMixerConfig = SpecificMixerConfigsBuilder.BuildConfig(value);
                OnPropertyChanged();
            }
        }

        public BaseSpecificMixerConfig SpecificMixerConfig
        {
            get => _specificMixerConfig;
            set
            {
                if (Equals(value, _specificMixerConfig))
                {
                    return;
                }

                // Unhooks the old instance so a view model that is no longer shown can't set
                // HasChanges.
                if (_specificMixerConfig != null)
                {
                    _specificMixerConfig.PropertyChanged -= SpecificMixerConfigOnPropertyChanged;
                }

                _specificMixerConfig = value;

                if (_specificMixerConfig != null)
                {
                    _specificMixerConfig.PropertyChanged += SpecificMixerConfigOnPropertyChanged;
                    // Shares this tab's reload command, so the specific view triggers the same
                    // reload and sees the same enabled state.
                    _specificMixerConfig.ReloadMixerConfigClickCommand = ReloadMixerConfigClickCommand;
                }

                OnPropertyChanged();
            }
        }

        private void SpecificMixerConfigOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HasChanges = true;
        }

        private void AddItemClick()
        {
            // Maps MixerType values, stored as ints, to display names. vMix is the only entry, and
            // it is added only with its driver license.
            Dictionary<int, string> mixer_types = new Dictionary<int, string>();

            if (VisualRadioPluginLicenseChecker.HasVmixDriverLicense)
            {
                mixer_types.Add((int) MixerType.Vmix, "vMix");
            }

            // With no licensed driver there is nothing to choose, so the type dialog is not shown.
            if (mixer_types.Count == 0)
            {
                MessageBox.Show(Resources.NoLicenseForAnyDriversAvailable, Resources.Warning, MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                return;
            }

            StringSelectorDialogViewModel vm = new StringSelectorDialogViewModel(mixer_types,
                                                                                 Resources.SelectMixerTypeDD,
                                                                                 Resources.MixerType);

            if (VisualRadioDialogManager.ShowDialog(vm, CurrentWindow) != true)
            {
                return;
            }

            MixerType mixer_type = (MixerType) vm.SelectedItem.Key;

            MixerConfig item = new MixerConfig
            {
                Name = Resources.NewMixer,
                MixerType = mixer_type
            };

            // The Id is generated after construction because the generator is passed the item
            // itself.
            item.Id = _idProvider.GenerateId(item);

            Items.Add(item);
            SelectedItem = item;

            HasChanges = true;
        }

        private void CloneItemClick()
        {
            MixerConfig selected_item = SelectedItem;

            if (selected_item == null)
            {
                return;
            }

            // A JSON round trip copies the whole object graph, so the clone's sources are separate
            // objects from the original's.
            MixerConfig cloned_item = JsonConvert.DeserializeObject<MixerConfig>(JsonConvert.SerializeObject(
                                                                                     selected_item));
            cloned_item.Id = _idProvider.GenerateId(cloned_item);
            cloned_item.Name += " " + Resources.TheCopy;

            // Every copied source gets a fresh Id so none of the clone's sources shares an id with
            // the original's.
            foreach (VideoSourceConfig source in cloned_item.Sources)
            {
                source.Id = _idProvider.GenerateId(source);
            }

            Items.Add(cloned_item);
            SelectedItem = cloned_item;

            HasChanges = true;
        }

        private void DeleteItemClick()
        {
            MixerConfig config = SelectedItem;

            if (config == null || !Items.Contains(config))
            {
                return;
            }

            // If this returns true for scenes that use the mixer, deletion stops here; references
            // from external actions instead ask the user whether to continue.
            if (MessageBoxHelper.ShowMessageIfErrors(Resources.ThisMixerIsUsedInScenesDD,
                                                     _pluginConfig.GetRelationScenes(config)))
            {
                return;
            }

            if (!MessageBoxHelper.AskToContinueIfErrors(Resources.ThisMixerIsUsedInExternalActionsDD,
                                                        _pluginConfig.GetRelationExternalActions(config)))
            {
                return;
            }

            // Removal, reselection and HasChanges happen only inside the confirmed action.
            MessageBoxHelper.AskToExecuteAction(Resources.DeleteMixerQuestion, () =>
                                                {
                                                    Items.Remove(config);
                                                    SelectedFirstItem();
                                                    HasChanges = true;
                                                });
        }

        private async Task ReloadMixerConfigClick()
        {
            try
            {
                _reloadingMixerConfig = true;

                MixerConfig selected_item = SelectedItem;

                // Any type other than vMix throws, and the catch below logs it.
                switch (selected_item.MixerType)
                {
                    case MixerType.Vmix:
                    {
                        if (!(SpecificMixerConfig is VmixMixerConfig vmix_config))
                        {
                            return;
                        }

                        VmixApiState state;

                        using (HttpClient http_client = new HttpClient())
                        {
                            // A one-second timeout makes an unreachable vMix fail quickly instead
                            // of keeping the command disabled for long.
                            http_client.Timeout = TimeSpan.FromSeconds(1.0);

                            state = await VmixMixerDriver.GetApiState(http_client,
                                                                      vmix_config.SpecificConfig.VmixUri);
                        }

                        // A null state is treated as a failed connection.
                        if (state == null)
                        {
                            MessageBox.Show(Resources.FailedToConnectToVMix, Resources.Error, MessageBoxButton.OK,
                                            MessageBoxImage.Error);
                            return;
                        }

                        // The user may select another mixer during the await. The results are then
                        // dropped rather than applied to a different mixer's view model.
                        if (SelectedItem != selected_item)
                        {
                            return;
                        }

                        List<VmixVideoSourceConfig> old_sources = selected_item.Sources
                            .Select(x => new VmixVideoSourceConfig(x)).ToList();

                        // Each API source is numbered by its position starting at 1, so the third
                        // input is built with 3. Each merge row sees all old sources as
                        // candidates.
                        List<MergeItemViewModel<VmixVideoSourceConfig>> merge_items = state.SourceConfigs
                            .Select((x, i) => new VmixVideoSourceConfig(i + 1, x)).ToList()
                            .Select(x => new MergeItemViewModel<VmixVideoSourceConfig>(x, old_sources))
                            .ToList();

                        // Pre-pairs each old source with the first new row of the same name. If
                        // two old sources share a name, the later one overwrites the pairing.
                        foreach (VmixVideoSourceConfig old_source in old_sources)
                        {
                            MergeItemViewModel<VmixVideoSourceConfig> find_item =
                                merge_items.FirstOrDefault(x => x.NewModel.Name == old_source.Name);

                            if (find_item != null)
                            {
                                find_item.SelectedOldModel = old_source;
                            }
                        }

                        VmixVideoSourceConfigMergeItemsDialogViewModel merge_vm =
                            new VmixVideoSourceConfigMergeItemsDialogViewModel(merge_items, old_sources);

                        // The merge dialog appears only when old sources exist. With none, the
                        // rows are used as built, so every source gets a new id. Cancelling leaves
                        // the config unchanged.
                        if (old_sources.Any() && VisualRadioDialogManager.ShowDialog(merge_vm, CurrentWindow) != true)
                        {
                            return;
                        }

                        List<VmixVideoSourceConfig> result_sources = merge_vm.MergeModels.Select(x =>
                        {
                            // A paired source keeps its old Id, so anything holding that id still
                            // points at it. An unpaired source gets a newly generated id.
                            x.NewModel.Config.Id = x.SelectedOldModel?.Config.Id ?? _idProvider.GenerateId(x.NewModel.Config);

                            return x.NewModel;
                        }).ToList();

                        // The source list and overlays are replaced wholesale with the merged
                        // result and the API state.
                        vmix_config.SourceConfigs = new ObservableCollection<VmixVideoSourceConfig>(result_sources);
                        vmix_config.SpecificConfig.Overlays = state.Overlays;

                        // An existing splash screen source is never overwritten; the EMERGENCY
                        // input is used only to fill an empty one.
                        if (!vmix_config.Config.SplashScreenConfig.VideoSourceId.HasValue)
                        {
                            VmixVideoSourceConfig input = result_sources.FirstOrDefault(x => x.Name == EMERGENCY_INPUT_NAME);

                            if (input != null)
                            {
                                vmix_config.Config.SplashScreenConfig.VideoSourceId = input.Id;
                            }
                        }

                        HasChanges = true;

                        break;
                    }

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. The user sees no message except the connection failure
                // above.
                PluginLog.LogException(ex);
            }
            finally
            {
                // Runs on every exit path, including the early returns and thrown exceptions, so
                // the command becomes available again.
                _reloadingMixerConfig = false;
            }
        }
    }
}
