/*
 * Runs the scene chain on one local bus: SceneSwitcherComponent, DetectorComponent and
 * SceneComponent share a StateComponent and the studio's configured scene. LoadScene fires
 * SceneChangedCommonEvent itself and waits until SceneComponent has built SceneBrain. The tests
 * then enter the brain's and mixer brain's private handlers directly with requests and replies.
 * Results are checked through the recorded events, the shared scene state and the studio's mixer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solrovan.Plugins;
using VisualRadioPlugin.BL.Components;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.BL.Components.Specific.Detectors;
using VisualRadioPlugin.BL.Components.Specific.Detectors.Events;
using VisualRadioPlugin.BL.Components.Specific.Devices.Events;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Brains;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Events;
using VisualRadioPlugin.BL.Components.Specific.Scenes;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Brains;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Brains.SwitchLogic;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Events;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using Xunit;

namespace VisualRadioPlugin.Tests
{
    /// <summary>The scene chain on one bus, as VisualRadioComponent subscribes it; gated handlers are entered directly.</summary>
    public class SceneTests : TestHost
    {
        private readonly Studio _studio = new Studio();
        private readonly LocalEventManager _eventManager = new LocalEventManager();
        private readonly EventRecorder _recorder;
        private readonly ConfigRepository _repository;
        /// <summary>
        /// Shared state object: LoadScene sets SceneState on it and the tests read the state from
        /// it. It stays null until a scene is loaded.
        /// </summary>
        private readonly StateComponent _stateComponent = new StateComponent();
        private readonly SceneSwitcherComponent _switcher;
        private readonly SceneComponent _sceneComponent;
        private readonly DetectorComponent _detectorComponent;

        public SceneTests()
        {
            _recorder = new EventRecorder(_eventManager);
            _repository = new ConfigRepository(_eventManager);
            // The studio's config is stored before the switcher is created, so GetSceneFullConfig
            // can find Studio.SCENE_ID.
            _repository.StorePluginConfig(_studio.Config);
            _switcher = new SceneSwitcherComponent(_eventManager, _repository, new ConfigComponent(), _stateComponent);
            _detectorComponent = new DetectorComponent(_eventManager);
            // SceneBrain stays null until a SceneChangedCommonEvent has been handled, which
            // LoadScene waits for.
            _sceneComponent = new SceneComponent(_eventManager);
        }

        public override void Dispose()
        {
            // SceneBrain is null when no scene was loaded, as in the unknown-scene and podcast
            // tests, hence the ?.
            _sceneComponent.SceneBrain?.Dispose();
            _studio.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// What SceneSwitcherComponent does for a configured scene once its vMix licence check passes (inline in its
        /// handler, so the stand-in's refusal stops it there): the full config, a new state and SceneChangedCommonEvent.
        /// </summary>
        private SceneChangedCommonEvent LoadScene(bool auto_mode = false)
        {
            // Auto mode is set on the cached scene before GetSceneFullConfig runs, so the full
            // config and the new state reflect it.
            _repository.CachedConfig.Scenes.Single().IsAutoModeOnByDefault = auto_mode;
            var full_config = _repository.GetSceneFullConfig(Studio.SCENE_ID);
            _stateComponent.SceneState = new SceneState(full_config);
            var changed = new SceneChangedCommonEvent(_switcher, Guid.NewGuid(), full_config, _stateComponent.SceneState, true);
            _eventManager.FireEvent(changed);
            // SceneBrain is built in response to the event, so the test polls for it before
            // returning.
            Assert.True(Eventually(() => _sceneComponent.SceneBrain != null));
            return changed;
        }

        private BaseSceneBrain Brain => _sceneComponent.SceneBrain;

        [Fact]
        public void LoadedSceneMovesCamerasAndSetsTheTransition()
        {
            var changed = LoadScene();

            // Loading the scene sends one preset request per camera: device 7 to preset 71 and
            // device 8 to preset 81.
            var wide_camera = _recorder.WaitFor<DeviceSetPresetEvent>(x => x.DeviceId == 7);
            var guest_camera = _recorder.WaitFor<DeviceSetPresetEvent>(x => x.DeviceId == 8);
            Assert.Equal((71, 81), (wide_camera.PresetId, guest_camera.PresetId));
            Assert.IsType<VmixSceneBrain>(Brain);
            // The default transition comes from the scene config: Fade with a duration of 700.
            Assert.Equal((SourceTransition.Fade, 700), (changed.SceneState.DefaultSourceTransition.Type, changed.SceneState.DefaultSourceTransition.Duration));
        }

        [Fact]
        public void UnknownSceneChangesNothing()
        {
            var request = new ChangeSceneRequestCommonEvent(this, Guid.NewGuid(), 999, true);
            // Scene id 999 is not configured, so the switcher fires no SceneChangedCommonEvent and
            // SceneState stays null.
            CallPrivate(_switcher, "OnChangeSceneRequestCommonEvent", request);

            Assert.False(_recorder.Saw<SceneChangedCommonEvent>());
            Assert.Null(_stateComponent.SceneState);
        }

        [Fact]
        public void ManualSourceSwitchCutsTheMixerAndMovesTheCamera()
        {
            LoadScene();
            var brain = Brain;
            var request = new SceneActionEvent(this, LocalEventType.Request, Guid.NewGuid(), SceneRequestActionType.ChangeActiveSource, Studio.GUEST_SOURCE);
            CallPrivate(brain, "OnSceneActionEvent", request);
            var host = new SceneActionEvent(this, LocalEventType.Request, Guid.NewGuid(), SceneRequestActionType.ChangeActiveSource, Studio.HOST_SOURCE);
            // Two requests are sent in order; only the second, to the host source, is checked by
            // its Guid.
            CallPrivate(brain, "OnSceneActionEvent", host);

            var mixer = _recorder.WaitFor<MixerActionEvent>(x => x.Guid == host.Guid);
            var mixer_params = (SetActiveSourceParams)mixer.EventParams;
            Assert.Equal((MixerActionType.SetActiveSource, Studio.HOST, SourceTransition.Fade), (mixer.Action, mixer_params.MixerSourceId, mixer_params.Transition));
            // Switching to the host moves camera 7 to preset 72, not the 71 it got on load.
            Assert.Equal(72, _recorder.WaitFor<DeviceSetPresetEvent>(x => x.DeviceId == 7 && x.PresetId == 72).PresetId);
            // The brain answers with a SceneActionEvent that carries the request's Guid and has
            // itself as Sender. Done means the switch was applied.
            Assert.Equal(LocalEventType.Done, _recorder.WaitFor<SceneActionEvent>(x => x.Guid == host.Guid && x.Sender == brain).Type);
            Assert.Equal(Studio.HOST_SOURCE, _stateComponent.SceneState.ActiveSourceId);
        }

        [Fact]
        public void InAutoModeAManualSwitchIsRefused()
        {
            LoadScene(auto_mode: true);
            var brain = Brain;
            var request = new SceneActionEvent(this, LocalEventType.Request, Guid.NewGuid(), SceneRequestActionType.ChangeActiveSource, Studio.GUEST_SOURCE);
            CallPrivate(brain, "OnSceneActionEvent", request);

            // In auto mode the same request is answered Failed, and no mixer action is sent under
            // its Guid.
            Assert.Equal(LocalEventType.Failed, _recorder.WaitFor<SceneActionEvent>(x => x.Guid == request.Guid && x.Sender == brain).Type);
            Assert.False(_recorder.Saw<MixerActionEvent>(x => x.Guid == request.Guid));
        }

        [Fact]
        public void MicrophonesSwitchTheSourceInAutoMode()
        {
            // the wideshot hears the host's microphone too, and ranks higher: still the host is the close plan
            var wide = _repository.CachedConfig.Scenes.Single().Sources.Single(x => x.Id == Studio.WIDE_SOURCE);
            wide.Priority = SceneSourcePriority.High;
            wide.DetectorIds.Add(Studio.HOST_MIC);
            LoadScene(auto_mode: true);
            var brain = Brain;
            var state = _stateComponent.SceneState;
            var host_mic = state.DetectorStates[Studio.HOST_MIC];

            // The channel id "mic-host" is what reaches state.DetectorStates[HOST_MIC], as the
            // polling on host_mic shows.
            _eventManager.FireEvent(new ExternalDetectorsStateChangedEvent(this, new Dictionary<string, bool> { ["mic-host"] = true }));
            Assert.True(Eventually(() => host_mic.IsActive));
            // AutoModeSourceSwitchManager only sends a request; the brain's handler is called here
            // to carry it out, and the mixer action keeps the same Guid.
            var to_host = _recorder.WaitFor<SceneActionEvent>(x => x.Sender is AutoModeSourceSwitchManager && (int)x.Param == Studio.HOST_SOURCE);
            CallPrivate(brain, "OnSceneActionEvent", to_host);
            Assert.Equal(Studio.HOST, ((SetActiveSourceParams)_recorder.WaitFor<MixerActionEvent>(x => x.Guid == to_host.Guid).EventParams).MixerSourceId);

            _eventManager.FireEvent(new ExternalDetectorsStateChangedEvent(this, new Dictionary<string, bool> { ["mic-host"] = false }));
            Assert.True(Eventually(() => !host_mic.IsActive));
            // Once the host microphone goes quiet, the manager switches back to the wideshot
            // source.
            var to_wide = _recorder.WaitFor<SceneActionEvent>(x => x.Sender is AutoModeSourceSwitchManager && (int)x.Param == Studio.WIDE_SOURCE);
            CallPrivate(brain, "OnSceneActionEvent", to_wide);
            Assert.Equal(Studio.WIDESHOT, ((SetActiveSourceParams)_recorder.WaitFor<MixerActionEvent>(x => x.Guid == to_wide.Guid).EventParams).MixerSourceId);
        }

        [Fact]
        public async Task SceneModesDriveTheMixerAndItsRepliesSetTheState()
        {
            LoadScene();
            var brain = Brain;
            _recorder.WaitFor<MixerActionEvent>(x => x.Action == MixerActionType.SetSceneGraphics);   // the scene's own start-up request
            using var mixer = new VmixMixerBrain(_eventManager);
            var state = _stateComponent.SceneState;

            // Each change travels from request to brain, to mixer request, to mixer brain, then
            // back as a Done reply to the brain. The scene state is therefore set from the mixer's
            // reply.
            async Task Change(string mode, bool value)
            {
                var request = new SceneStateChangeEvent(this, LocalEventType.Request, Guid.NewGuid(), mode, value);
                CallPrivate(brain, "OnSceneStateChangeEvent", request);
                var mixer_request = _recorder.WaitFor<MixerActionEvent>(x => x.Type == LocalEventType.Request);
                await (Task)CallPrivate(mixer, "IncomeEventProcessorHandler", mixer_request);
                var reply = _recorder.WaitFor<MixerActionEvent>(x => x.Guid == mixer_request.Guid && x.Type == LocalEventType.Done);
                CallPrivate(brain, "OnMixerActionEvent", reply);
            }

            await Change(nameof(SceneState.StreamEnabled), true);
            await Change(nameof(SceneState.RecordEnabled), true);
            await Change(nameof(SceneState.ShowGraphicsMode), true);
            Assert.True(state.StreamEnabled && state.RecordEnabled && state.ShowGraphicsMode);
            Assert.True(_studio.Vmix.Streaming && _studio.Vmix.Recording);
            // Turning graphics on puts TITLES on overlay 1.
            Assert.Equal(Studio.TITLES, _studio.Vmix.Overlays[1]);

            await Change(nameof(SceneState.StreamEnabled), false);
            Assert.False(state.StreamEnabled || _studio.Vmix.Streaming);

            // Lower-third mode has no mixer round trip: the brain sets it straight from the
            // request.
            CallPrivate(brain, "OnSceneStateChangeEvent", new SceneStateChangeEvent(this, LocalEventType.Request, Guid.NewGuid(), nameof(SceneState.ShowLowerThirdMode), true));
            Assert.True(state.ShowLowerThirdMode);

            await Change(nameof(SceneState.EmergencyMode), true);
            Assert.True(state.EmergencyMode);
            // Emergency mode makes SPLASH the active input and clears overlay 1, even though
            // graphics mode was on.
            Assert.Equal(Studio.SPLASH, _studio.Vmix.Active);
            Assert.Null(_studio.Vmix.Overlays[1]);
        }

        [Fact]
        public void PodcastStartAndStopSetTheSceneState()
        {
            var component = new VisualRadioComponent(new PluginSite());
            // No scene is loaded here, so the scene state is set by hand.
            component.StateComponent.SceneState = new SceneState(_studio.FullConfig());

            component.PodCastService.Value.Show();
            Assert.True(component.StateComponent.SceneState.PodCastEnabled);

            // Disposing the component ends the podcast and clears PodCastEnabled.
            component.Dispose();
            Assert.False(component.StateComponent.SceneState.PodCastEnabled);
        }
    }
}
