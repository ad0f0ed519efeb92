/*
 * Shared base for a scene screen's view model, wrapping a scene config and its live SceneState and
 * exposing source and fast-action buttons for binding. Clicks never change State directly; they
 * fire request events through the local event manager, and buttons refresh only when State raises
 * PropertyChanged, which StateOnPropertyChanged turns into updates. Fast-action buttons come from
 * the cached plugin config and are rebuilt on the UI dispatcher when a config-update event
 * arrives. Dispose detaches what the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using CommonUtils.ModelProviders;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Events;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using VisualRadioPlugin.ViewModels.ResourceManagers;
using VisualRadioPlugin.ViewModels.Scene.Buttons;
using WpfUtils.Helpers;
using WpfUtils.Windows.BaseViewModels;
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.BL.Components.Specific.ActionSequences.Events;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.ViewModels.Scene
{
    public abstract class BaseSceneViewModel : BaseViewModel, ILocalEventSubscriber
    {
        /// <summary>
        /// Fixed to the base class name, so every derived scene view model reports the same
        /// subscriber name.
        /// </summary>
        public string LocalSubscriberName { get; } = nameof(BaseSceneViewModel);
        protected readonly ILocalEventManager EventManager;
        public SceneFullConfig Config { get; }
        public SceneState State { get; }

        public List<SourceButtonViewModel> Sources { get; }
        public List<ToggleButtonViewModel> TopMenuButtons { get; protected set; }
        /// <summary>
        /// Raises PropertyChanged because the list is replaced whole; object.Equals on two lists
        /// compares references, so every rebuild notifies even when the contents match.
        /// </summary>
        public List<ToggleButtonViewModel> FastActions
        {
            get { return _fastActions; }
            set
            {
                if (object.Equals(value, _fastActions))
                {
                    return;
                }
                _fastActions = value;
                OnPropertyChanged(nameof(FastActions));
            }
        }
        /// <summary>
        /// Starts empty rather than null, so bindings see no buttons when the license or cached
        /// config is absent.
        /// </summary>
        private List<ToggleButtonViewModel> _fastActions = new List<ToggleButtonViewModel>();
        private readonly ConfigRepository _configRepository;
        private readonly Dispatcher _uiDispatcher;

        protected BaseSceneViewModel(ILocalEventManager event_manager,
                                     ConfigRepository config_repository,
                                     SceneFullConfig config, SceneState state,
                                     Dispatcher ui_dispatcher)
        {
            EventManager = event_manager;
            _configRepository = config_repository;
            Config = config;
            State = state;
            // Attached before any button list is built; a derived override reached before its
            // constructor finishes sees those lists still null.
            State.PropertyChanged += StateOnPropertyChanged;
            _uiDispatcher = ui_dispatcher;

            // One button per configured source, given the detector states and the click and
            // can-click callbacks; the image stays null when the image repository is not set.
            Sources = Config.Sources.Select(x => new SourceButtonViewModel(x, state.DetectorStates.Values,
                                                                            OnSourceClicked, CanSourceClick)
            {
                Image = VisualRadioImageRepository.SceneSourceImageRepository?.Get(x.ImageId)
            }).ToList();
            UpdateSourcesActiveFlag(State.ActiveSourceId);
            RebuildFastActionButtons();
            // Subscribed last, so OnLocalEvent cannot run before Sources and FastActions are set
            // up.
            event_manager.Subscribe(this);
        }

        /// <summary>
        /// Only requests the switch, with the source Id; the IsActive flags change once
        /// State.ActiveSourceId is updated and reported.
        /// </summary>
        private void OnSourceClicked(SourceButtonViewModel source)
        {
            EventManager.FireEvent(new SceneActionEvent(this,
                                                        VisualRadioPlugin.Utils.EventManagers.Events.LocalEventType.Request,
                                                        Guid.NewGuid(), SceneRequestActionType.ChangeActiveSource,
                                                        source.Config.Id));
        }

        /// <summary>
        /// Manual source selection is blocked while AutoMode is on, whichever source is asked.
        /// </summary>
        private bool CanSourceClick(SourceButtonViewModel source)
        {
            return State.AutoMode == false;
        }

        /// <summary>
        /// Exactly the source whose Id equals the given one becomes active: for 3, only the source
        /// with Id 3; for null, none, since a null int? equals no Id.
        /// </summary>
        private void UpdateSourcesActiveFlag(int? active_source_id)
        {
            Sources.ForEach(x => x.IsActive = x.Config.Id == active_source_id);
        }

        /// <summary>
        /// Used by derived toggle buttons, which pass the property name and the wanted value, e.g.
        /// the negation of the current flag.
        /// </summary>
        protected void FireStateChangeRequestEvent(string prop_name, object value)
        {
            EventManager.FireEvent(new SceneStateChangeEvent(this,
                                                             VisualRadioPlugin.Utils.EventManagers.Events.LocalEventType.Request,
                                                             Guid.NewGuid(), prop_name, value));
        }

        /// <summary>
        /// Leaves FastActions untouched without the action-manager license or a cached config;
        /// otherwise replaces it with buttons for sequences flagged ShowOnMainScreen, in config
        /// order.
        /// </summary>
        private void RebuildFastActionButtons()
        {
            if (!VisualRadioPluginLicenseChecker.HasActionManagerLicense)
            {
                return;
            }
            var action_sequences = _configRepository.CachedConfig?.ActionSequences;

            if (action_sequences == null)
            {
                return;
            }
            FastActions = action_sequences
                         .Where(x => x.ShowOnMainScreen)
                         .Select(BuildFastActionButton).ToList();
        }

        private ToggleButtonViewModel BuildFastActionButton(ActionSequenceConfig config)
        {
            // The state callback always returns false, so a fast-action button never shows its
            // active brushes; a click only requests execution of the sequence by Id.
            var button = new ToggleButtonViewModel(config.Name,
                                                   o => false,
                                                   () => { EventManager.FireEvent(new ExecuteActionSequenceEvent(this, VisualRadioPlugin.Utils.EventManagers.Events.LocalEventType.Request, config.Id, null)); })
                         {
                             // A ColorRgb of 0 leaves the not-active background null instead of
                             // building a brush.
                             BackgroundNotActiveBrush = config.ColorRgb == 0 ? null : ColorHelper.RgbToSolidBrush(config.ColorRgb),
                             Image = VisualRadioImageRepository.FastActionImageRepository?.Get(config.ImageId)
                         };
            // Needed because the constructor computed the brushes before the initializer set
            // BackgroundNotActiveBrush.
            button.UpdateState();
            return button;
        }

        protected virtual void StateOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(State.ActiveSourceId))
            {
                UpdateSourcesActiveFlag(State.ActiveSourceId);
            }
        }

        /// <summary>
        /// Only config-update events matter; the rebuild is queued at Background priority so
        /// FastActions and its notification are set on the dispatcher's thread.
        /// </summary>
        public void OnLocalEvent(ILocalEvent incoming)
        {
            switch (incoming)
            {
                case PluginConfigUpdaterCommonEvent _:
                    _uiDispatcher.BeginInvoke((Action)RebuildFastActionButtons, DispatcherPriority.Background);
                    break;
            }
            return;
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            State.PropertyChanged -= StateOnPropertyChanged;
            EventManager.Unsubscribe(this);
            Sources.ForEach(x => x.Dispose());
        }
    }
}
