/*
 * Backs a settings tab that lists the configured devices, lets the user add, edit and delete them
 * in the plugin config, and keeps a live camera driver view model for the selected device.
 * Changing the selection rebuilds that driver view model through a factory. The driver view
 * model's setter disposes the previous one and moves the config-change and queue-overflow
 * subscriptions onto the new one. Scene action requests from the local event manager are handled
 * on a background task that recomputes which devices are in the current scene and which one is
 * active. The event subscription made in the constructor is removed in Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.ViewModels.Dialogs.Configs;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using WpfUtils.Windows.Helpers;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Events;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Drivers;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.SpecificDevicesSettings;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using Resources = VisualRadioPlugin.Properties.Resources;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs
{
    public class DeviceSettingTabViewModel : BaseTabEditorDialogViewModel, ILocalEventSubscriber
    {
        /// <summary>
        /// Set when the first overflow warning box is shown, so later overflow recoveries only log
        /// for the life of this view model; volatile so reads and writes are not cached across
        /// threads.
        /// </summary>
        private volatile bool _cameraCommandQueueOverflowMessageReleased;
        private readonly PluginConfig _pluginConfig;
        private readonly ModelIdProvider _idProvider;
        private readonly ILocalEventManager _eventManager;
        private DeviceConfigViewModel _selectedItem;
        private readonly SceneState _sceneState;

        public override string WindowTitle { get; set; }

        public ICommand AddItemClickCommand { get; }

        public ICommand DeleteItemClickCommand { get; }

        public ICommand ShowConnectionSettingsCommand { get; }

        public ObservableCollection<DeviceConfigViewModel> Items { get; }

        public DeviceConfigViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                // Every selection change replaces the driver view model; clearing the selection
                // passes a null config to the factory.
                CameraDriverViewModel = BuildBasePtzCameraDriverViewModel(_selectedItem?.DeviceConfig);
                OnPropertyChanged();
            }
        }

        private BaseCameraDriverViewModel _cameraDriverViewModel;
        private readonly object _cameraDriverViewModelSetterLock = new object();
        public BaseCameraDriverViewModel CameraDriverViewModel
        {
            get => _cameraDriverViewModel;
            set
            {
                // Double-checked: the first comparison skips the lock when nothing changes, and
                // the second repeats it under the lock in case another caller swapped the value
                // meanwhile. PropertyChanged is raised outside the lock.
                if (Equals(value, _cameraDriverViewModel) == true)
                    return;
                lock (_cameraDriverViewModelSetterLock)
                {
                    if (Equals(value, _cameraDriverViewModel) == true)
                        return;
                    if (_cameraDriverViewModel != null)
                    {
                        // Handlers are detached before Dispose so the old driver cannot raise
                        // events into this tab after it is replaced.
                        _cameraDriverViewModel.DeviceConfig.PropertyChanged -= SelectedItemOnPropertyChanged;
                        if (_cameraDriverViewModel.CameraDriver != null)
                            _cameraDriverViewModel.CameraDriver.CameraCommandQueueOverflow -= CameraDriverQueueOverflowHandler;
                        _cameraDriverViewModel.Dispose();
                    }
                    _cameraDriverViewModel = value;
                    if (_cameraDriverViewModel != null)
                    {
                        _cameraDriverViewModel.DeviceConfig.PropertyChanged += SelectedItemOnPropertyChanged;
                        if (_cameraDriverViewModel.CameraDriver != null)
                            _cameraDriverViewModel.CameraDriver.CameraCommandQueueOverflow += CameraDriverQueueOverflowHandler;
                    }
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Overflows from a driver that is no longer current are ignored. Setting null disposes the
        /// overflowing driver through the setter, then a fresh one is built from the still-selected
        /// config. For example, the first overflow shows the warning and reconnects, and a second
        /// overflow only logs and reconnects.
        /// </summary>
        private void CameraDriverQueueOverflowHandler(object sender, CameraCommand command)
        {
            if (sender != CameraDriverViewModel?.CameraDriver)
                return;
            CameraDriverViewModel = null;
            if(_cameraCommandQueueOverflowMessageReleased == false)
            {
                _cameraCommandQueueOverflowMessageReleased = true;
                MessageBox.Show(Resources.RestoreConnectionMessageAfterCameraCommandOverflow, Resources.Warning);
            }
            PluginLog.LogWarning("Restoring connection to Camera after Command Queue overflow");
            CameraDriverViewModel = BuildBasePtzCameraDriverViewModel(_selectedItem?.DeviceConfig);
        }

        private void SelectedItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the selected device's config marks the tab as modified.
            HasChanges = true;
        }

        public string LocalSubscriberName => $"DeviceSettingTabViewModel";

        public void OnLocalEvent(ILocalEvent incoming)
        {
            switch (incoming)
            {
                case SceneActionEvent evt:
                    // The scene update runs on a thread-pool task, not on the thread that raised
                    // the event.
                    Task.Run(() => OnSceneAction(evt));
                    break;
            }
        }

        private void OnSceneAction(SceneActionEvent evt)
        {
            // Only requests to change the active source trigger a refresh; responses and other
            // actions are ignored.
            if (evt.Action != SceneRequestActionType.ChangeActiveSource || evt.Type != LocalEventType.Request) return;
            UpdateItemsFromSceneState();
        }

        private void UpdateItemsFromSceneState()
        {
            var sceneConfigSources = _sceneState?.SceneConfig?.Sources;
            // With no scene or an empty source list, every item is cleared of both flags.
            if (sceneConfigSources == null || sceneConfigSources.Count == 0)
            {
                foreach (var deviceConfigViewModel in Items)
                {
                    deviceConfigViewModel.ContainsInScene = false;
                    deviceConfigViewModel.IsActive = false;
                }
                return;
            }

            // Sources without a device id model are skipped, so they never mark a device as
            // in-scene.
            var idsInScene = sceneConfigSources.Select(x => x.DeviceIdModel).Where(x => x != null).Select(x => x.Id).ToList();
            // If no source matches ActiveSourceId, or that source has no device, activeId falls
            // back to the default value of the id type.
            var activeId = sceneConfigSources.FirstOrDefault(x => x.Id == _sceneState.ActiveSourceId)?.DeviceIdModel?.Id ?? default;
            foreach (var deviceConfigViewModel in Items)
            {
                var id = deviceConfigViewModel.DeviceConfig.Id;
                deviceConfigViewModel.ContainsInScene = idsInScene.Contains(id);
                deviceConfigViewModel.IsActive = activeId == id;
            }
        }

        public DeviceSettingTabViewModel(string tab_header, PluginConfig plugin_config, ModelIdProvider id_provider, 
            StateComponent state_component, ILocalEventManager event_manager)
            : base(tab_header)
        {
            _pluginConfig = plugin_config;
            _idProvider = id_provider;
            _eventManager = event_manager;
            _sceneState = state_component.SceneState;
            // Each configured device is wrapped in its own item; selecting the first one builds
            // its driver before the scene flags are set and before the event subscription starts.
            Items = new ObservableCollection<DeviceConfigViewModel>(_pluginConfig.Devices.Select(x => new DeviceConfigViewModel(x)));
            SelectedFirstItem();
            UpdateItemsFromSceneState();

            AddItemClickCommand = new RelayCommand(AddItem);
            // Delete and edit stay disabled while nothing is selected.
            DeleteItemClickCommand = new RelayCommand(DeleteItem, () => SelectedItem != null);
            ShowConnectionSettingsCommand = new RelayCommand(ShowEditItemDialog, () => SelectedItem != null);

            _eventManager.Subscribe(this);
        }

        private void AddItem()
        {
            var vm = new DeviceConnectionEditDialogViewModel(_pluginConfig.Devices);
            // Nothing is created unless the dialog returns true; the id is generated only after
            // confirmation.
            if (VisualRadioDialogManager.ShowDialog(vm,CurrentWindow) != true) return;
            var model = vm.DeviceConfigModel;
            model.Id = _idProvider.GenerateId(model);
            _pluginConfig.Devices.Add(model);
            var itemVm = new DeviceConfigViewModel(model);
            Items.Add(itemVm);
            // Selecting the new item also builds its camera driver view model.
            SelectedItem = itemVm;
            HasChanges = true;
        }

        private BaseCameraDriverViewModel BuildBasePtzCameraDriverViewModel(DeviceConfig config)
        {
            return PtzCameraDriverViewModelFactory.Build(_pluginConfig, config, _idProvider, () => CurrentWindow);
        }

        private void DeleteItem()
        {
            var config = SelectedItem?.DeviceConfig;
            // Returns when nothing is selected or the config is no longer in the plugin's device
            // list.
            if (config == null || _pluginConfig.Devices.Contains(config) == false) return;

            // Each prompt lists the scenes or external actions that use this device; declining
            // either one aborts before the final delete question.
            if (MessageBoxHelper.AskToContinueIfErrors(Resources.ThisDeviceIsUsedInScenesDD, _pluginConfig.GetRelationScenes(config)) == false) return;
            if (MessageBoxHelper.AskToContinueIfErrors(Resources.ThisDeviceIsUsedInExternalActionsDD, _pluginConfig.GetRelationExternalActions(config)) == false) return;

            MessageBoxHelper.AskToExecuteAction(Resources.DeleteDeviceQuestion, () =>
            {
                _pluginConfig.Devices.Remove(config);

                Items.Remove(SelectedItem);
                // After removal the selection moves to the first device by name, or to null when
                // the list is empty.
                SelectedFirstItem();

                HasChanges = true;
            });
        }

        private void ShowEditItemDialog()
        {
            var deviceConfig = SelectedItem.DeviceConfig;
            // Editing works on a clone without presets, so a cancelled or unchanged dialog leaves
            // the original untouched.
            var clone = deviceConfig.CloneConfigWithoutPresets();
            var vm = new DeviceConnectionEditDialogViewModel(_pluginConfig.Devices, clone);
            if (VisualRadioDialogManager.ShowDialog(vm, CurrentWindow) != true) return;
            if (deviceConfig.EqualConfigWithoutPresets(clone)) return;
            // The clone's values are copied onto the existing config object, so other references
            // to it keep pointing at the updated settings.
            clone.MapCloneConfigWithoutPresets(deviceConfig);
            // The item is replaced rather than updated so that selecting the new item builds a
            // fresh driver view model for the new connection settings; it is re-added at the end
            // of the list.
            Items.Remove(SelectedItem);
            var itemVm = new DeviceConfigViewModel(deviceConfig);
            Items.Add(itemVm);
            SelectedItem = itemVm;
            // The new item's scene flags are recomputed from the current scene state.
            UpdateItemsFromSceneState();
            HasChanges = true;
        }

        protected override void ModelToViewModel()
        {
            // Reloading only resets the selection; the item list is not rebuilt from the config.
            SelectedFirstItem();
        }

        protected override bool CheckViewModel() => true;

        /// <summary>
        /// Both return true because every add, edit and delete already writes straight into
        /// _pluginConfig.
        /// </summary>
        protected override bool ViewModelToModel() => true;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing) return;
            _eventManager.Unsubscribe(this);
            // Applies the same teardown as the setter, without raising PropertyChanged; the field
            // still references the disposed object afterwards.
            if (_cameraDriverViewModel != null)
            {
                _cameraDriverViewModel.DeviceConfig.PropertyChanged -= SelectedItemOnPropertyChanged;
                if(_cameraDriverViewModel.CameraDriver != null)
                    _cameraDriverViewModel.CameraDriver.CameraCommandQueueOverflow -= CameraDriverQueueOverflowHandler;
                _cameraDriverViewModel.Dispose();
            }
        }

        private void SelectedFirstItem()
        {
            // Picks the item whose device name sorts first; an empty list yields a null selection.
            SelectedItem = Items.OrderBy(x => x.DeviceConfig.Name).FirstOrDefault();
        }
    }
}
