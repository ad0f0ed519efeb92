/*
 * Backs the top action bar: it lists the scenes from the cached plugin config, keeps the selected
 * entry in step with the active scene, and turns user actions into ChangeSceneRequestCommonEvent
 * raised on the local event manager. The user actions are picking from the list, reload, change
 * via dialog and the settings dialog. The view model subscribes in the constructor and
 * unsubscribes in Dispose. SceneChangedCommonEvent moves the selection and stores the scene state,
 * while PluginConfigUpdaterCommonEvent rebuilds the list. Selection changes made by code clear
 * _sendChangeSceneEventOnChangeEnabled around the setter, so mirroring current state never raises
 * a new request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Helpers;
using VisualRadioPlugin.Properties;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using VisualRadioPlugin.ViewModels.Dialogs;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs;
using VisualRadioPlugin.ViewModels.Dialogs.Scenes;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels;

namespace VisualRadioPlugin.ViewModels.ActionBars
{
    public class TopActionBarViewModel : BaseViewModel, ILocalEventSubscriber
    {
        #region Private Parameters
        private readonly ILocalEventManager _eventManager;
        private readonly StateComponent _stateComponent;
        /// <summary>
        /// Captured in the constructor, so list rebuilds are posted to the thread that created this
        /// view model, even when the triggering event arrives on another thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        #endregion Private Parameters

        #region Public Parameters

        public string LocalSubscriberName { get; } = "TopActionBarViewModel";

        public ConfigRepository ConfigRepository { get; }
        public ConfigComponent ConfigComponent { get; }

        public List<SceneInfoModel> SceneInfos
        {
            get
            {
                return _sceneInfos;
            }
            set
            {
                // List equality here is by reference, so every rebuild, which always creates a new
                // list, raises PropertyChanged even when the contents are unchanged.
                if (Equals(value, _sceneInfos))
                {
                    return;
                }
                _sceneInfos = value;
                OnPropertyChanged();
            }
        }
        private List<SceneInfoModel> _sceneInfos;


        /// <summary>
        /// Null until the first SceneChangedCommonEvent, so SceneInAutoMode reads false and the
        /// settings path treats the active source as missing.
        /// </summary>
        private SceneState _sceneState;

        public SceneInfoModel SelectedSceneInfo
        {
            get { return _selectedSceneInfo; }
            set
            {
                // The license check runs before the equality check, so an unlicensed pick always
                // resets the field to null and notifies, letting a bound list snap back; no
                // request is fired for it.
                if (value != null && !LicenseHelper.CanLoadScene(value.Id, ConfigRepository))
                {
                    PluginLog.LogError("Vmix Driver: no license found");
                    _selectedSceneInfo = null;
                    OnPropertyChanged();
                    return;
                }

                if (Equals(value, _selectedSceneInfo))
                {
                    return;
                }
                _selectedSceneInfo = value;

                // The third argument is the flag the settings path computes as
                // force_reload_scene_content; a user pick always forces it. A null selection, or a
                // change made while the flag is cleared, fires nothing.
                if (_selectedSceneInfo != null && _sendChangeSceneEventOnChangeEnabled)
                {
                    _eventManager.FireEvent(new ChangeSceneRequestCommonEvent(this, Guid.NewGuid(), _selectedSceneInfo.Id, true));
                }
                OnPropertyChanged();
            }
        }
        private SceneInfoModel _selectedSceneInfo;
        /// <summary>
        /// True except inside the brief windows where code syncs the selection to state that
        /// already exists.
        /// </summary>
        private bool _sendChangeSceneEventOnChangeEnabled = true;

        public ICommand ReloadSceneClickCommand { get; }
        public ICommand ChangeSceneClickCommand { get; }
        public ICommand ShowSettingsClickCommand { get; }

        public bool SceneInAutoMode => _sceneState?.AutoMode ?? false;
        public bool HasSceneManagerLicense => VisualRadioPluginLicenseChecker.HasSceneManagerLicense;

        #endregion Public Parameters


        #region Constructors & Destructors

        public TopActionBarViewModel(ILocalEventManager event_manager, ConfigRepository config_repository, ConfigComponent config_component, StateComponent state_component)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;

            _eventManager = event_manager;
            _stateComponent = state_component;

            ConfigRepository = config_repository;
            ConfigComponent = config_component;

            ReloadSceneClickCommand = new RelayCommand(OnReloadSceneClick, CanReloadSceneClick);
            ChangeSceneClickCommand = new RelayCommand(OnChangeSceneClick, CanChangeSceneClick);
            ShowSettingsClickCommand = new RelayCommand(OnShowSettingsClick);

            // The list is filled before subscribing, so the first config update cannot race an
            // empty list.
            UpdateSceneInfos();
            _eventManager.Subscribe(this);
        }

        #endregion Constructors & Destructors


        #region ActionBar Functions

        private void OnReloadSceneClick()
        {
            // Reload uses the scene from ConfigComponent, not the list selection, so it works even
            // when the selection was cleared for licensing.
            int? active_scene_id = ConfigComponent?.SceneConfig?.Id;
            if (active_scene_id == null)
            {
                return;
            }

            // The confirmation is only asked in auto mode; otherwise reload goes through at once,
            // and answering No or closing the box aborts it.
            if (SceneInAutoMode && MessageBox.Show(Resources.SceneInAutoDoYouWantToReloadSceneNowQ, Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            _eventManager.FireEvent(new ChangeSceneRequestCommonEvent(this, Guid.NewGuid(), active_scene_id.Value, true));
        }

        private bool CanReloadSceneClick()
        {
            return HasSceneManagerLicense && ConfigComponent?.SceneConfig?.Id != null;
        }

        private void OnChangeSceneClick()
        {
            ObservableCollection<SceneConfig> scenes = ConfigRepository.CachedConfig?.Scenes;
            if (scenes == null)
            {
                return;
            }

            SceneConfig active_scene_config = ConfigComponent.SceneConfig;
            // With no active scene, or one no longer in the config, nothing is preselected in the
            // dialog.
            SceneConfig selected_scene_config = scenes.FirstOrDefault(x => x.Id == active_scene_config?.Id);

            SceneSelectorDialogViewModel vm = new SceneSelectorDialogViewModel(Resources.SelectSceneDialogTitle, scenes, selected_scene_config);
            bool? ret = VisualRadioDialogManager.ShowDialog(vm, ParentWindow);
            // A cancelled dialog, or confirming without a choice, leaves the scene untouched.
            if (ret != true || vm.SelectedItem == null)
            {
                return;
            }

            _eventManager.FireEvent(new ChangeSceneRequestCommonEvent(this, Guid.NewGuid(), vm.SelectedItem.Id, true));
        }

        private bool CanChangeSceneClick()
        {
            return HasSceneManagerLicense;
        }

        private void OnShowSettingsClick()
        {
            // A fresh load is edited rather than the cached copy, so cancelling the dialog leaves
            // the cached config as it was.
            PluginConfig plugin_config = ConfigRepository.ForceLoadPluginConfig();
            if (plugin_config == null)
            {
                PluginLog.LogError("Failed to load plugin config");
                return;
            }

            MainSettingsDialogViewModel vm = new MainSettingsDialogViewModel(Resources.VisualRadioSettings, plugin_config, _stateComponent, _eventManager);
            bool? ret = VisualRadioDialogManager.ShowDialog(vm, ParentWindow);
            if (ret == true)
            {
                // Read before storing, because the stored config may name a different active scene
                // and the two ids are compared below.
                int? old_active_scene_id = ConfigComponent?.SceneConfig?.Id;

                ConfigRepository.StorePluginConfig(vm.Model);

                int? new_active_scene_id = ConfigRepository.GetActiveSceneId();
                // If the new config has no active scene, no request is fired at all.
                if (new_active_scene_id == null)
                {
                    vm.Dispose();
                    return;
                }

                // Example: old and new id both 3 and the active source 7 is still among the
                // scene's sources gives false. If source 7 was removed, the id changed, or no
                // scene state has arrived yet (the comparison then is with null), it gives true.
                bool force_reload_scene_content = new_active_scene_id != old_active_scene_id || !ConfigComponent.SceneConfig.Sources.Any(x => x.Id == _sceneState?.ActiveSourceId);
                
                _eventManager.FireEvent(new ChangeSceneRequestCommonEvent(this, Guid.NewGuid(), new_active_scene_id.Value, force_reload_scene_content));
            }

            // The dialog view model is disposed on every path after it is shown, including the
            // early return above.
            vm.Dispose();
        }

        #endregion ActionBar Functions

        public void OnLocalEvent(ILocalEvent incoming)
        {
            // Any other event type is ignored.
            switch (incoming)
            {
                case SceneChangedCommonEvent evt:
                    OnSceneChangedCommonEvent(evt);
                    break;
                case PluginConfigUpdaterCommonEvent _:
                    UpdateSceneInfos();
                    break;
            }
        }

        private void UpdateSceneInfos()
        {
            List<SceneInfoModel> scene_info_models = ConfigRepository.CachedConfig.Scenes.Select(x => new SceneInfoModel(x.Id, x.Name)).ToList();
            int? active_scene_id = ConfigRepository.GetActiveSceneId();
            // An active scene that fails the license check is shown as no selection rather than
            // being removed from the list.
            if (active_scene_id != null && !LicenseHelper.CanLoadScene(active_scene_id.Value, ConfigRepository))
            {
                active_scene_id = null;
            }
            SceneInfoModel active_scene_info_model = scene_info_models.FirstOrDefault(x => x.Id == active_scene_id);

            // Both assignments run in one queued delegate with the flag cleared, so the selection
            // mirrors the repository without the setter requesting a scene change.
            _dispatcher.BeginInvoke((Action) (()=>
            {
                _sendChangeSceneEventOnChangeEnabled = false;
                SceneInfos = scene_info_models;
                SelectedSceneInfo = active_scene_info_model;
                _sendChangeSceneEventOnChangeEnabled = true;
            }), DispatcherPriority.Background);
        }

        private void OnSceneChangedCommonEvent(SceneChangedCommonEvent evt)
        {
            int? active_scene_id = ConfigRepository.GetActiveSceneId();
            // The id comes from the repository, not from the event; if that id is not in the
            // current list, the selection is left as it was.
            SceneInfoModel active_scene_info_model = SceneInfos?.FirstOrDefault(x => x.Id == active_scene_id);
            if (active_scene_info_model != null)
            {
                _sendChangeSceneEventOnChangeEnabled = false;
                SelectedSceneInfo = active_scene_info_model;
                _sendChangeSceneEventOnChangeEnabled = true;
            }

            _sceneState = evt.SceneState;
        }

        protected override void Dispose(bool disposing)
        {
            _eventManager.Unsubscribe(this);
        }


        #region Inner Models

        /// <summary>
        /// No Equals override, so the setters compare by reference: a rebuilt instance with the
        /// same Id still counts as a new selection.
        /// </summary>
        public class SceneInfoModel
        {
            public int Id { get; }
            public string Name { get; }

            public SceneInfoModel(int id, string name)
            {
                Id = id;
                Name = name;
            }
        }

        #endregion Inner Models
    }
}
