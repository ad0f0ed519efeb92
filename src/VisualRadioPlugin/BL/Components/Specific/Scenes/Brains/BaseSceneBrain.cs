/*
 * Keeps a scene's shared SceneState in step with a video mixer and camera devices by trading
 * request and reply events over a local event manager. Scene requests and state-change requests
 * are turned into mixer or device requests, and Done replies from the mixer are written back into
 * State and re-announced as scene events carrying the same Guid. At construction an auto-mode
 * switch manager is wired in, and its source choices re-enter the bus as change-active-source
 * requests. A 1500 ms timer polls mixer state, which can overwrite ActiveSourceId except during a
 * 2000 ms window after the brain sets it itself. Emergency mode keeps State changing but holds
 * back source and graphics commands, and replays them when it ends; subclasses supply the
 * mixer-specific parameter objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using VisualRadioPlugin.BL.Components.Specific.Devices.Events;
using VisualRadioPlugin.BL.Components.Specific.HotKeyActions.Events;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Brains.SwitchLogic;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Events;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.DetectorStates;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using VisualRadioPlugin.Utils.Helpers;


using VisualRadioPlugin.BL.Components.Specific.Mixers.Events;



namespace VisualRadioPlugin.BL.Components.Specific.Scenes.Brains
{
    /// <summary>
    /// Handlers below can run on timer threads as well as on the event manager's caller, which is
    /// why the shared flag is volatile and the preset map is concurrent.
    /// </summary>
    public abstract class BaseSceneBrain : IDisposable, ILocalEventSubscriber
    {
        /// <summary>
        /// Subclasses can replace this default name through the protected setter.
        /// </summary>
        public string LocalSubscriberName { get; protected set; } = "BaseSceneBrain";


        /// <summary>
        /// Auto-reset poll; each Elapsed fires a GetMixerStateEvent request, and
        /// System.Timers.Timer raises it on a thread-pool thread.
        /// </summary>
        private readonly System.Timers.Timer _updateStateTimer;
        /// <summary>
        /// One-shot timer that ends the window opened by ForceSetStateActiveSourceId by clearing
        /// _ignoreActiveSourceIdUpdate after 2000 ms.
        /// </summary>
        private readonly System.Timers.Timer _endIgnoreUpdateStateTimer;
        /// <summary>
        /// While true, OnGetMixerStateEvent leaves State.ActiveSourceId alone, so a poll reply
        /// taken before the mixer switched cannot undo a fresh local change.
        /// </summary>
        private volatile bool _ignoreActiveSourceIdUpdate;

        private readonly ILocalEventManager _eventManager;
        private readonly AutoModeSourceSwitchManager _autoModeManager;
        /// <summary>
        /// Keys are scene source Ids, not device Ids, and values are the last preset Id sent for
        /// that source; UpdateSourceDevicePreset uses it to avoid repeating a preset.
        /// </summary>
        private readonly ConcurrentDictionary<int, int> _deviceLastPreset = new ConcurrentDictionary<int, int>();

        protected readonly SceneFullConfig Config;
        


        protected readonly SceneState State;


        /// <summary>
        /// Only UpdateSourceDevicePreset draws from this, to pick one of several matching presets.
        /// </summary>
        private readonly Random _random = new Random(DateTime.Now.Second);
        /// <summary>
        /// Source whose presets were last applied; null until the first ChangeActiveSource that
        /// gets past emergency mode, so the first switch has no outgoing source.
        /// </summary>
        private SceneSourceConfig _oldActiveSceneSource;


        protected BaseSceneBrain(ILocalEventManager event_manager, SceneFullConfig full_config, SceneState state)
        {
            _eventManager = event_manager;
            Config = full_config;
           

            State = state;
            // The detector list handed over is a copy of the dictionary's values taken at this
            // point.
            _autoModeManager = new AutoModeSourceSwitchManager(Config, State, State.DetectorStates.Values.ToList());
            // Auto mode is synced from State before the handlers are attached, so the manager
            // starts in the mode the scene was saved with.
            _autoModeManager.SetAutoModeState(State.AutoMode);
            _autoModeManager.SourceChanged += AutoModeManagerOnSourceChanged;
            _autoModeManager.PlayLowerThird += AutoModeManagerOnPlayLowerThird;


            // Subscribing comes before InitSceneState, so this brain also sees the preset requests
            // it fires there.
            _eventManager.Subscribe(this);

            // The first poll comes 1500 ms after start, well after InitSceneState has run.
            _updateStateTimer = new Timer(1500) { AutoReset = true };
            _updateStateTimer.Elapsed += OnUpdateStateTimedEvent;
            _updateStateTimer.Start();

            _endIgnoreUpdateStateTimer = new Timer(2000) { AutoReset = false };
            _endIgnoreUpdateStateTimer.Elapsed += (sender, args) => _ignoreActiveSourceIdUpdate = false;

            // Runs last, once the manager, subscription and timers are ready.
            InitSceneState();
        }

        /// <summary>
        /// Requests fired here carry the manager as sender, which lets OnSceneActionEvent accept
        /// them even while AutoMode blocks other senders.
        /// </summary>
        private void AutoModeManagerOnSourceChanged(object sender, int scene_source_id)
        {
            // Skipping an already active source avoids a redundant mixer command and a redundant
            // preset change.
            if (State.ActiveSourceId == scene_source_id)
            {
                return;
            }

            _eventManager.FireEvent(new SceneActionEvent(
                _autoModeManager,
                LocalEventType.Request,
                Guid.NewGuid(),
                SceneRequestActionType.ChangeActiveSource,
                scene_source_id));
        }

        /// <summary>
        /// Lower thirds are dropped while lower-third mode is off or emergency mode is on, and also
        /// when the source is unknown, has no texts, or the subclass builder returns null.
        /// </summary>
        private void AutoModeManagerOnPlayLowerThird(object sender, int scene_source_id)
        {
            if (!State.ShowLowerThirdMode || State.EmergencyMode)
            {
                return;
            }

            var scene_source_config = Config.Sources.FirstOrDefault(x => x.Id == scene_source_id);
            if (scene_source_config == null)
            {
                PluginLog.LogWarning($"SceneSourceConfig with ID {scene_source_id} is not found");
                return;
            }

            if (scene_source_config.LowerThirdTexts.Count == 0)
            {
                return;
            }

            var lower_third_params = TryBuildLowerThirdEventParams(scene_source_config.LowerThirdTexts.ToList());
            if (lower_third_params != null)
            {
                _eventManager.FireEvent(
                    new MixerActionEvent(this, LocalEventType.Request, Guid.NewGuid(), MixerActionType.PlayLowerThird, lower_third_params));
            }
        }

        /// <summary>
        /// Sends one default preset per device, then picks the transition used by later source
        /// switches.
        /// </summary>
        private void InitSceneState()
        {
            // Sources without a DeviceId form a group with a null key, and that group is skipped.
            var groups = Config.Sources.GroupBy(x => x.DeviceId);
            foreach (var group in groups)
            {
                if (group.Key != null)
                {
                    // Only sources that carry a default preset count. For a device with a
                    // ClosePlan source on preset 2 and a WideshotPlan source on preset 7, preset 7
                    // is sent; with only the ClosePlan one, preset 2 is sent; other source types
                    // never supply a default.
                    var lookup = group.Where(x => x.DeviceDefaultPresetId != null)
                        .ToLookup(x => x.Type, x => x.DeviceDefaultPresetId);

                    var default_preset_id = lookup[SceneSourceType.WideshotPlan].FirstOrDefault()
                                            ?? lookup[SceneSourceType.ClosePlan].FirstOrDefault();
                    if (default_preset_id != null)
                    {
                        _eventManager.FireEvent(new DeviceSetPresetEvent(
                            this, LocalEventType.Request, Guid.NewGuid(), group.Key.Value, default_preset_id.Value));
                    }
                }
            }

            // The mapping is shifted by one: SetTransitions2 takes Transition1, 3 takes
            // Transition2 and 4 takes Transition3, and any other action falls back to a Cut.
            switch (Config.TransitionConfig.SceneLoadAction)
            {
                case SceneSourceTransitionAction.SetTransitions2:
                    State.DefaultSourceTransition = Config.TransitionConfig.Transition1;
                    break;
                case SceneSourceTransitionAction.SetTransitions3:
                    State.DefaultSourceTransition = Config.TransitionConfig.Transition2;
                    break;
                case SceneSourceTransitionAction.SetTransitions4:
                    State.DefaultSourceTransition = Config.TransitionConfig.Transition3;
                    break;
                default:
                    State.DefaultSourceTransition = new SourceTransitionConfig { Type = SourceTransition.Cut };
                    break;
            }
        }

        /// <summary>
        /// With no mixer config nothing is asked for; Done replies of this event type are handled
        /// in OnGetMixerStateEvent.
        /// </summary>
        private void OnUpdateStateTimedEvent(object sender, ElapsedEventArgs e)
        {
            var config = Config.MixerConfig;
            if (config == null)
            {
                return;
            }
            _eventManager.FireEvent(new GetMixerStateEvent(this, LocalEventType.Request, Guid.NewGuid(), config));
        }

        

        /// <summary>
        /// The flag is raised before the value is written, so a poll reply landing in between
        /// cannot replace the new Id.
        /// </summary>
        private void ForceSetStateActiveSourceId(int active_source_id)
        {
            _ignoreActiveSourceIdUpdate = true;
            _endIgnoreUpdateStateTimer.Start();
            State.ActiveSourceId = active_source_id;
        }

        #region Local Events

        /// <summary>
        /// No event is processed unless the scene manager license flag is set.
        /// </summary>
        public void OnLocalEvent(ILocalEvent incoming)
        {
            if (!VisualRadioPluginLicenseChecker.HasSceneManagerLicense)
            {
                return;
            }

            switch (incoming)
            {
                case SceneActionEvent evt:
                    OnSceneActionEvent(evt);
                    break;
                case SceneStateChangeEvent evt:
                    OnSceneStateChangeEvent(evt);
                    break;
                case MixerActionEvent evt:
                    OnMixerActionEvent(evt);
                    break;
                case GetMixerStateEvent evt:
                    OnGetMixerStateEvent(evt);
                    break;
                case HotKeySourceEvent evt:
                    // Only requests are translated, so replies of this event type are not handled
                    // here.
                    if (incoming.Type != LocalEventType.Request)
                    {
                        break;
                    }

                    
                    // SourceIndex is one-based, so SourceIndex 3 gives idx 2 and selects the third
                    // configured source; an index past the end gives null and nothing is fired.
                    var idx = evt.SourceIndex - 1;

                    var scene_source_id = State?.SceneConfig?.Sources?.Skip(idx)?.FirstOrDefault()?.Id;

                    if (scene_source_id == null)
                    {
                        break;
                    }
                       

                    // The hotkey's sender, type and Guid are kept, so the reply to this request
                    // can be matched to the original hotkey event; in auto mode such a request is
                    // refused because its sender is not the auto-mode manager.
                    var scene_evt = new SceneActionEvent(evt.Sender, evt.Type, evt.Guid, SceneRequestActionType.ChangeActiveSource, scene_source_id.Value);
                    _eventManager.FireEvent(scene_evt);
                    break;
            }
        }

        /// <summary>
        /// Returns false only when mixer parameters can't be built; otherwise it updates State, may
        /// command the mixer, and moves device presets from the old source to the new one.
        /// </summary>
        protected bool ChangeActiveSource(int scene_source_id, Guid? event_guid = null, bool force_mixer_action = true)
        {
            var mixer_params = TryBuildActiveSourceParams(scene_source_id);
            if (mixer_params == null)
            {
                return false;
            }
            
            // State changes before the emergency check, so SetEmergencyMode(false) can later
            // replay this source.
            ForceSetStateActiveSourceId(scene_source_id);
            // In emergency mode the mixer command and the preset changes are both skipped, and
            // _oldActiveSceneSource keeps its previous value.
            if (State.EmergencyMode)
            {
                return true;
            }

            if (force_mixer_action) //Отправка изменения активного источника в микшер
            {
                // The default transition replaces the Cut with duration 0 that
                // TryBuildActiveSourceParams sets; when it is null the switch stays a Cut.
                var transition_config = State.DefaultSourceTransition;
                if (transition_config != null)
                {
                    mixer_params.Transition = transition_config.Type;
                    mixer_params.TransitionDuration = transition_config.Duration;
                }

                _eventManager.FireEvent(new MixerActionEvent(this, LocalEventType.Request, event_guid ?? Guid.NewGuid(),
                    MixerActionType.SetActiveSource, mixer_params));
            }

            // Reselecting the source whose presets were last applied changes no presets, even when
            // the mixer command above was sent again.
            if (_oldActiveSceneSource?.Id == scene_source_id)
            {
                return true;
            }

            // This lookup goes through State.SceneConfig rather than Config, and a miss gives
            // null, which UpdateSourceDevicePreset ignores.
            var new_active_source = State.SceneConfig.Sources.FirstOrDefault(x => x.Id == scene_source_id);
            var old_active_source = _oldActiveSceneSource;
            try
            {
                // Presets marked AfterCurrentSceneSource are applied to the outgoing source and
                // WithCurrentSceneSource ones to the incoming source.
                UpdateSourceDevicePreset(old_active_source, DevicePresetActivateLogicType.AfterCurrentSceneSource);
                UpdateSourceDevicePreset(new_active_source, DevicePresetActivateLogicType.WithCurrentSceneSource);
            }
            finally
            {
                // The finally block advances _oldActiveSceneSource even when a preset update
                // throws, so the next switch treats this source as the outgoing one.
                _oldActiveSceneSource = new_active_source;
            }

            return true;
        }

        /// <summary>
        /// Only stores the transition for later ChangeActiveSource calls; nothing is sent to the
        /// mixer, and null is ignored.
        /// </summary>
        protected void ChangeDefaultSourceTransitions(SourceTransitionConfig transition_config)
        {
            if (transition_config == null)
            {
                return;
            }

            State.DefaultSourceTransition = transition_config;
        }

        /// <summary>
        /// State takes the Mode from the built parameters, not the argument directly. In emergency
        /// mode only State changes, and SetEmergencyMode(false) resends graphics if the mode is on.
        /// </summary>
        protected bool SetShowGraphicsMode(bool mode, Guid? event_guid = null)
        {
            var evt_params = TryBuildSceneGraphicsEventParams(mode);

            if (evt_params == null)
            {
                return false;
            }

            State.ShowGraphicsMode = evt_params.Mode;

            if (State.EmergencyMode)
            {
                return true;
            }

            _eventManager.FireEvent(new MixerActionEvent(this, LocalEventType.Request, event_guid ?? Guid.NewGuid(),
                MixerActionType.SetSceneGraphics, evt_params));

            return true;
        }

        /// <summary>
        /// Only State changes here; AutoModeManagerOnPlayLowerThird reads this flag before playing.
        /// </summary>
        protected bool SetShowLowerThirdMode(bool mode)
        {
            State.ShowLowerThirdMode = mode;
            return true;
        }

        protected bool SetPodCastMode(bool mode)
        {
            State.PodCastEnabled = mode;
            return true;
        }

        /// <summary>
        /// The manager is kept in step with State; while the mode is on, OnSceneActionEvent refuses
        /// source changes from any other sender.
        /// </summary>
        protected bool SetAutoMode(bool mode)
        {
            State.AutoMode = mode;
            _autoModeManager.SetAutoModeState(mode);
            return true;
        }

        /// <summary>
        /// Setting the value it already holds returns true and fires nothing. Every event fired
        /// from one call shares a single Guid.
        /// </summary>
        protected bool SetEmergencyMode(bool mode, Guid? event_guid = null)
        {
            var guid = event_guid ?? Guid.NewGuid();
            if (State.EmergencyMode == mode)
            {
                return true;
            }

            State.EmergencyMode = mode;

            if (mode)
            {
                // Entering emergency mode sends whatever the subclass builds, with no null check.
                var evt_params = TryBuildEmergencyModeEventParams();
                var mixer_evt = new MixerActionEvent(this, LocalEventType.Request, guid, MixerActionType.SetEmergencyMode, evt_params);
                _eventManager.FireEvent(mixer_evt);
            }
            else
            {
                // On leaving, the mixer gets the stored active source as a Cut, because the
                // default transition is not applied here, and graphics are resent only if the mode
                // is on.
                if (State.ActiveSourceId != null)
                {
                    var mixer_param = TryBuildActiveSourceParams(State.ActiveSourceId.Value);
                    if (mixer_param != null)
                    {
                        var mixer_evt = new MixerActionEvent(this, LocalEventType.Request, guid,
                            MixerActionType.SetActiveSource, mixer_param);
                        _eventManager.FireEvent(mixer_evt);
                    }
                }

                if (State.ShowGraphicsMode)
                {
                    var evt_params = TryBuildSceneGraphicsEventParams(true);
                    if (evt_params != null)
                    {
                        var mixer_evt = new MixerActionEvent(this, LocalEventType.Request, guid,
                            MixerActionType.SetSceneGraphics, evt_params);
                        _eventManager.FireEvent(mixer_evt);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Fails when the scene source is unknown or its VideoSourceId is missing from the mixer
        /// config. Example: scene source 5 with VideoSourceId 2 succeeds only if the mixer config
        /// lists a source with Id 2.
        /// </summary>
        protected virtual SetActiveSourceParams TryBuildActiveSourceParams(int scene_source_id)
        {
            var scene_source_config = Config.Sources.FirstOrDefault(x => x.Id == scene_source_id);
            if (scene_source_config == null)
            {
                PluginLog.LogWarning($"SceneSourceConfig with ID {scene_source_id} is not found");
                return null;
            }

            if (Config.MixerConfig.Sources.All(x => x.Id != scene_source_config.VideoSourceId))
            {
                PluginLog.LogWarning($"VideoSourceConfig with ID {scene_source_config.VideoSourceId} is not found (SceneSourceConfig '{scene_source_config.Name}')");
                return null;
            }

            return new SetActiveSourceParams(Config.MixerConfig, scene_source_config.VideoSourceId)
            {
                Transition = SourceTransition.Cut,
                TransitionDuration = 0,
            };
        }

        /// <summary>
        /// The base class treats null from these builders as failure: a null mode parameter makes a
        /// record or stream request Failed, a null graphics parameter makes SetShowGraphicsMode
        /// return false, and a null lower-third parameter plays nothing.
        /// </summary>
        protected abstract SetModeParams TryBuildSetModeParams(bool mode);
        protected abstract SetSceneGraphicsParams TryBuildSceneGraphicsEventParams(bool mode);
        protected abstract PlayLowerThirdParams TryBuildLowerThirdEventParams(IReadOnlyList<string> lower_third_texts);
        protected abstract SetEmergencyModeParams TryBuildEmergencyModeEventParams();

        public abstract object GetTransientSceneState();

        public abstract bool SetTransientSceneState(object state, bool is_auto_mode_on_by_default,
            bool is_show_graphics_mode_on_by_default,
            bool is_show_lower_third_mode_on_by_default, bool force_mixer_action);


        /// <summary>
        /// Only requests are handled; Done and Failed events fired by this brain come back through
        /// here and are ignored by the type check.
        /// </summary>
        private void OnSceneActionEvent(SceneActionEvent evt)
        {
            if (evt.Type != LocalEventType.Request)
            {
                return;
            }

            switch (evt.Action)
            {
                case SceneRequestActionType.ChangeActiveSource:
                    bool res = false;
                    // A non-int parameter, or a manual request while AutoMode is on, leaves res
                    // false, so a Failed reply is sent with the request's Guid.
                    if (evt.Param is int scene_source_id)
                    {
                        if ((!State.AutoMode || evt.Sender is AutoModeSourceSwitchManager))
                        {
                            res = ChangeActiveSource(scene_source_id, evt.Guid, true);
                        }
                    }

                    _eventManager.FireEvent(new SceneActionEvent(this, res.ToEventType(), evt.Guid, evt.Action, evt.Param));
                    break;

                case SceneRequestActionType.ChangeDefaultSourceTransitions:
                {
                    var result = LocalEventType.Failed;
                    if (evt.Param is SourceTransitionConfig transition_config)
                    {
                        ChangeDefaultSourceTransitions(transition_config);
                        result = LocalEventType.Done;
                    }

                    _eventManager.FireEvent(new SceneActionEvent(this, result, evt.Guid, evt.Action, evt.Param));
                    break;
                }
            }
        }

        /// <summary>
        /// Picks a preset of the given logic type for the source's device, preferring one other
        /// than the last preset sent for that source.
        /// </summary>
        private void UpdateSourceDevicePreset(SceneSourceConfig source, DevicePresetActivateLogicType logic_type)
        {
            if (source == null)
            {
                return;
            }

            var source_id = source.Id;
            // A value of -1 means no preset has been sent for this source yet, so every candidate
            // counts as new.
            int last_preset_id =
                _deviceLastPreset.TryGetValue(source_id, out var preset) ? preset : -1;

            var suitable_presets = source.DevicePresets.Where(x => x.ActivateLogicType == logic_type).ToList();
            if (source.DeviceId == null || suitable_presets.Count == 0)
            {
                return;
            }

            // Example: matching presets 3, 5 and 8 with 5 sent last gives a random pick from 3 and
            // 8. With only 5 matching, the filtered list is empty, and if the random pick returns
            // null the fallback resends 5.
            var new_preset =
                suitable_presets.Where(x => x.PresetId != last_preset_id).ToList().GetRandomOrDefault(_random)
                ?? suitable_presets.FirstOrDefault(x => x.PresetId == last_preset_id);
            if (new_preset == null)
            {
                return;
            }

            _eventManager.FireEvent(new DeviceSetPresetEvent(this, LocalEventType.Request, Guid.NewGuid(),
                source.DeviceId.Value, new_preset.PresetId));
            // The sent preset is recorded only after the request is fired, under the source's Id.
            _deviceLastPreset[source_id] = new_preset.PresetId;
        }

        /// <summary>
        /// Wrong value types make the casts throw; the catch logs the exception and answers Failed
        /// with the request's Guid.
        /// </summary>
        private void OnSceneStateChangeEvent(SceneStateChangeEvent evt)
        {
            if (evt.Type != LocalEventType.Request)
            {
                return;
            }

            try
            {
                switch (evt.PropName)
                {
                    // Record and stream requests get no Done reply here; State is updated and the
                    // change is announced in OnSetRecMode and OnSetStreamMode once the mixer
                    // answers Done.
                    case nameof(State.RecordEnabled):
                    {
                        var mode = (bool)evt.Value;
                        var setting_params = TryBuildSetModeParams(mode);
                        if (setting_params == null)
                        {
                            _eventManager.FireEvent(new SceneStateChangeEvent(this, LocalEventType.Failed, evt.Guid, evt.PropName, evt.Value));
                            return;
                        }
                        _eventManager.FireEvent(new MixerActionEvent(this, LocalEventType.Request, evt.Guid,
                            MixerActionType.SetRecMode,
                            setting_params));
                        break;
                    }
                    case nameof(State.StreamEnabled):
                    {
                        var mode = (bool)evt.Value;
                        var setting_params = TryBuildSetModeParams(mode);
                        if (setting_params == null)
                        {
                            _eventManager.FireEvent(new SceneStateChangeEvent(this, LocalEventType.Failed, evt.Guid, evt.PropName, evt.Value));
                            return;
                        }

                        _eventManager.FireEvent(new MixerActionEvent(this, LocalEventType.Request, evt.Guid,
                            MixerActionType.SetStreamMode,
                            setting_params));
                        break;
                    }
                    // The remaining flags reply right away with the setter's result turned into an
                    // event type, while State may already be changed.
                    case nameof(State.ShowGraphicsMode):
                    {
                        var result = evt.Value is bool mode
                            ? SetShowGraphicsMode(mode, evt.Guid)
                            : false;
                        _eventManager.FireEvent(new SceneStateChangeEvent(this, result.ToEventType(), evt.Guid, evt.PropName,
                            evt.Value));
                        break;
                    }
                    case nameof(State.ShowLowerThirdMode):
                    {
                        var result = evt.Value is bool mode
                            ? SetShowLowerThirdMode(mode)
                            : false;
                        _eventManager.FireEvent(new SceneStateChangeEvent(this, result.ToEventType(), evt.Guid, evt.PropName,
                            evt.Value));
                        break;
                    }
                    case nameof(State.AutoMode):
                    {
                        var result = evt.Value is bool mode
                            ? SetAutoMode(mode)
                            : false;
                        _eventManager.FireEvent(new SceneStateChangeEvent(this, result.ToEventType(), evt.Guid, evt.PropName,
                            evt.Value));
                        break;
                    }
                    case nameof(State.EmergencyMode):
                    {
                        var result = evt.Value is bool mode
                            ? SetEmergencyMode(mode)
                            : false;
                        _eventManager.FireEvent(new SceneStateChangeEvent(this, result.ToEventType(), evt.Guid, evt.PropName,
                            evt.Value));
                        break;
                    }
                    case nameof(State.PodCastEnabled):
                    {
                        var result = evt.Value is bool mode
                            ? SetPodCastMode(mode)
                            : false;
                        _eventManager.FireEvent(new SceneStateChangeEvent(this, result.ToEventType(), evt.Guid, evt.PropName,
                            evt.Value));
                        break;
                    }
                    // Unknown property names are answered with Failed.
                    default:
                        _eventManager.FireEvent(new SceneStateChangeEvent(this, LocalEventType.Failed, evt.Guid, evt.PropName,
                            evt.Value));
                        break;
                }
            }
            catch (Exception e)
            {
                PluginLog.LogException(e);
                _eventManager.FireEvent(new SceneStateChangeEvent(this, LocalEventType.Failed, evt.Guid, evt.PropName, evt.Value));
            }
        }

        /// <summary>
        /// Only Done replies get through, and the parameter casts assume each action carries its
        /// matching parameter type.
        /// </summary>
        private void OnMixerActionEvent(MixerActionEvent action_evt)
        {
            if (action_evt.Type != LocalEventType.Done)
            {
                return;
            }

            switch (action_evt.Action)
            {
                case MixerActionType.SetActiveSource:
                    SetActiveSource(action_evt, (SetActiveSourceParams)action_evt.EventParams);
                    break;
                case MixerActionType.GetActiveSource:
                    OnGetActiveSource(action_evt, (GetActiveSourceParams)action_evt.EventParams);
                    break;
                case MixerActionType.SetSceneGraphics:
                    OnSetSceneGraphics(action_evt, (SetSceneGraphicsParams)action_evt.EventParams);
                    break;
                case MixerActionType.SetStreamMode:
                    OnSetStreamMode(action_evt, (SetModeParams)action_evt.EventParams);
                    break;
                case MixerActionType.SetRecMode:
                    OnSetRecMode(action_evt, (SetModeParams)action_evt.EventParams);
                    break;
                case MixerActionType.PlayLowerThird:
                default:
                    return;
            }

            // Maps the mixer source back to the first scene source using it and announces that
            // source as active under the mixer reply's Guid.
            void SetActiveSource(MixerActionEvent evt, SetActiveSourceParams evt_params)
            {
                if (action_evt.Type != LocalEventType.Done)
                {
                    return;
                }

                var source = Config.Sources.FirstOrDefault(x => x.VideoSourceId == evt_params.MixerSourceId);
                if (source == null)
                {
                    return;
                }

                var scene_event = new SceneActionEvent(this, LocalEventType.Done, evt.Guid, SceneRequestActionType.ChangeActiveSource,
                    source.Id);
                _eventManager.FireEvent(scene_event);
            }

            // Ignored in emergency mode. Otherwise it adopts the mixer's source as active and
            // opens the 2000 ms window in which poll replies can't overwrite it.
            void OnGetActiveSource(MixerActionEvent evt, GetActiveSourceParams evt_params)
            {
                if (evt.Type != LocalEventType.Done)
                {
                    return;
                }
                if (State.EmergencyMode)
                {
                    return;
                }
                var source = Config.Sources.FirstOrDefault(x => x.VideoSourceId == evt_params.Result);
                if (source == null)
                {
                    return;
                }

                ForceSetStateActiveSourceId(source.Id);

                var scene_event = new SceneActionEvent(this, LocalEventType.Done, evt.Guid, SceneRequestActionType.ChangeActiveSource, State.ActiveSourceId);
                _eventManager.FireEvent(scene_event);
            }

            // State is updated from the mixer's reply, and the change is announced under the same
            // Guid that started it.
            void OnSetSceneGraphics(MixerActionEvent evt, SetSceneGraphicsParams evt_params)
            {
                if (evt.Type == LocalEventType.Done)
                {
                    State.ShowGraphicsMode = evt_params.Mode;
                }

                _eventManager.FireEvent(new SceneStateChangeEvent(this, evt.Type, evt.Guid, nameof(State.ShowGraphicsMode), evt_params.Mode));
            }


            void OnSetStreamMode(MixerActionEvent evt, SetModeParams evt_params)
            {
                if (evt.Type == LocalEventType.Done)
                {
                    State.StreamEnabled = evt_params.Mode;
                }

                _eventManager.FireEvent(new SceneStateChangeEvent(this, evt.Type, evt.Guid, nameof(State.StreamEnabled), evt_params.Mode));
            }

            void OnSetRecMode(MixerActionEvent evt, SetModeParams evt_params)
            {
                if (evt.Type == LocalEventType.Done)
                {
                    State.RecordEnabled = evt_params.Mode;
                }

                _eventManager.FireEvent(new SceneStateChangeEvent(this, evt.Type, evt.Guid, nameof(State.RecordEnabled), evt_params.Mode));
            }
        }

        /// <summary>
        /// Record and stream flags are taken only when the mixer reports them; in emergency mode
        /// the active source is left unchanged.
        /// </summary>
        private void OnGetMixerStateEvent(GetMixerStateEvent evt)
        {
            if (evt.Type != LocalEventType.Done || evt.Result == null)
            {
                return;
            }

            if (evt.Result.IsRecording.HasValue)
            {
                State.RecordEnabled = evt.Result.IsRecording.Value;
            }

            if (evt.Result.IsStreaming.HasValue)
            {
                State.StreamEnabled = evt.Result.IsStreaming.Value;
            }
            if (State.EmergencyMode)
            {
                return;
            }
            // The mixer reports its active input by name, so the match is by name. Example: name
            // "Cam2" matching mixer source Id 4, used by scene source 9, stores 9.
            var scene_sources = Config.MixerConfig.Sources.Where(x => x.Name == evt.Result.ActiveInputName).ToList();
            
            var video_source_id = -1;
            if (scene_sources.Count == 1)
            {
                video_source_id = scene_sources[0].Id;
            }
            else if (scene_sources.Count > 1)
            {
                PluginLog.LogWarning($"Not unique mixer source Name='{evt.Result.ActiveInputName}'! The first available option will be used!");
                video_source_id = scene_sources[0].Id;
            }

            // No name match, or no scene source on that mixer source, stores -1 rather than null.
            var active_source_id = Config.Sources.FirstOrDefault(x => x.VideoSourceId == video_source_id)?.Id ?? -1;

            // Skipped during the 2000 ms window after a local change, so a reply from before the
            // switch can't undo it.
            if (!_ignoreActiveSourceIdUpdate)
            {
                State.ActiveSourceId = active_source_id;
            }
        }

        #endregion


        #region IDisposable

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Free up managed and unmanaged resources
        /// </summary>
        /// <param name="disposing">True if we also free up managed resources, false if only unmanaged resources</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            
            // The timers are disposed first so no further poll or window-closing callback starts
            // after teardown.
            _updateStateTimer.Dispose();
            _endIgnoreUpdateStateTimer.Dispose();

            _eventManager.Unsubscribe(this);

            // Handlers are detached before the manager is disposed, so it can no longer call back
            // into this brain.
            _autoModeManager.SourceChanged -= AutoModeManagerOnSourceChanged;
            _autoModeManager.PlayLowerThird -= AutoModeManagerOnPlayLowerThird;
            _autoModeManager.Dispose();
        }

        #endregion
    }
}
