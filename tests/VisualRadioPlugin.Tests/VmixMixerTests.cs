/*
 * Tests VmixMixerBrain by handing request events straight to its private
 * IncomeEventProcessorHandler and awaiting the Task it returns. Each answer is then taken from an
 * EventRecorder on the same LocalEventManager, matched by the request's Guid. The Studio supplies
 * the mixer config, and its VmixStandIn records the calls made and the resulting state, which the
 * tests compare. xUnit builds a new instance per test, so every test gets a fresh Studio, event
 * manager, recorder and brain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Brains;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Drivers;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Events;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Brains;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Events;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using Xunit;

namespace VisualRadioPlugin.Tests
{
    /// <summary>VmixMixerBrain and VmixMixerDriver against the vMix stand-in; requests enter behind the licence gate.</summary>
    public class VmixMixerTests : TestHost
    {
        /// <summary>
        /// Field initializers run before TestHost's constructor, so the Studio and the event
        /// manager exist before SystemPath is set. The recorder and the brain are built in the
        /// constructor body, after SystemPath is set.
        /// </summary>
        private readonly Studio _studio = new Studio();
        private readonly LocalEventManager _eventManager = new LocalEventManager();
        private readonly EventRecorder _recorder;
        private readonly VmixMixerBrain _brain;

        public VmixMixerTests()
        {
            // The recorder subscribes before the brain is created and before any request is handed
            // over.
            _recorder = new EventRecorder(_eventManager);
            _brain = new VmixMixerBrain(_eventManager);
        }

        /// <summary>
        /// The brain is disposed first, then the Studio with its VmixStandIn, and only then is the
        /// temp folder removed.
        /// </summary>
        public override void Dispose()
        {
            _brain.Dispose();
            _studio.Dispose();
            base.Dispose();
        }

        private async Task<MixerActionEvent> Request(MixerActionType action, BaseMixerActionEventParams action_params)
        {
            // A new Guid per request lets the answer be picked out among other events.
            var request = new MixerActionEvent(this, LocalEventType.Request, Guid.NewGuid(), action, action_params);
            // The cast needs the handler to return a Task; awaiting it means the handler has
            // finished before the answer is looked for.
            await (Task)CallPrivate(_brain, "IncomeEventProcessorHandler", request);
            // Matching on Sender == _brain picks the brain's answer rather than any other event
            // carrying the same Guid.
            return _recorder.WaitFor<MixerActionEvent>(x => x.Guid == request.Guid && x.Sender == _brain);
        }

        [Fact]
        public async Task CutMakesTheSourceActiveAndFadeGoesThroughPreview()
        {
            // With no transition given, the request is a plain cut, and input 2 becomes active.
            var cut = await Request(MixerActionType.SetActiveSource, new SetActiveSourceParams(_studio.Mixer, Studio.HOST));
            Assert.Equal(LocalEventType.Done, cut.Type);
            Assert.Equal(Studio.HOST, _studio.Vmix.Active);

            // The call log is cleared so that the next assertion sees only the fade's calls.
            _studio.Vmix.Calls.Clear();
            var fade = await Request(MixerActionType.SetActiveSource,
                new SetActiveSourceParams(_studio.Mixer, Studio.GUEST, null, SourceTransition.Fade, 700));
            Assert.Equal(LocalEventType.Done, fade.Type);
            // The effect and duration are set first, then the guest is put in preview, then
            // Transition1 takes it live.
            Assert.Equal(new[] { "SetTransitionEffect1", "SetTransitionDuration1", "PreviewInput:Guest", "Transition1" }, _studio.Vmix.Calls);
            Assert.Equal(("Fade", 700, Studio.GUEST), (_studio.Vmix.TransitionEffect, _studio.Vmix.TransitionDuration, _studio.Vmix.Active));
        }

        [Fact]
        public async Task SceneModesChangeTheMixer()
        {
            Assert.Equal(LocalEventType.Done, (await Request(MixerActionType.SetStreamMode, new SetModeParams(_studio.Mixer, true))).Type);
            Assert.Equal(LocalEventType.Done, (await Request(MixerActionType.SetRecMode, new SetModeParams(_studio.Mixer, true))).Type);
            Assert.True(_studio.Vmix.Streaming && _studio.Vmix.Recording);
            await Request(MixerActionType.SetStreamMode, new SetModeParams(_studio.Mixer, false));
            await Request(MixerActionType.SetRecMode, new SetModeParams(_studio.Mixer, false));
            Assert.False(_studio.Vmix.Streaming || _studio.Vmix.Recording);

            // Overlay 1 showing the TITLES input is the same pair the Studio scene lists as its
            // graphic.
            var graphics = new List<VmixInputShowConfig> { new VmixInputShowConfig { VideoSourceId = Studio.TITLES, Overlay = 1 } };
            Assert.Equal(LocalEventType.Done, (await Request(MixerActionType.SetSceneGraphics, new SetSceneGraphicsParams(_studio.Mixer, graphics, true))).Type);
            // Overlays is indexed by overlay number, so [1] is overlay 1.
            Assert.Equal(Studio.TITLES, _studio.Vmix.Overlays[1]);
            await Request(MixerActionType.SetSceneGraphics, new SetSceneGraphicsParams(_studio.Mixer, graphics, false));
            Assert.Null(_studio.Vmix.Overlays[1]);

            _studio.Vmix.Calls.Clear();
            // Two texts are passed for overlay 2 with the last flag true.
            var lower_third = await Request(MixerActionType.PlayLowerThird,
                new PlayLowerThirdParams(_studio.Mixer, Studio.TITLES, 2, new[] { "Anna Host", "Q&A #1 + more" }, true));
            Assert.Equal(LocalEventType.Done, lower_third.Type);
            // One settext call is made per text, both on the Titles input, before the input is
            // overlaid on channel 2.
            Assert.Equal(new[] { "settext:Titles", "settext:Titles", "OverlayInput2:Titles" }, _studio.Vmix.Calls);
            // Inputs is zero-based, so TITLES - 1 = 3 is the fourth input, Titles.
            Assert.Equal(new[] { "Anna Host", "Q&A #1 + more" }, _studio.Vmix.Inputs[Studio.TITLES - 1].Texts.Values);
            Assert.Equal(Studio.TITLES, _studio.Vmix.Overlays[2]);

            // The emergency request uses the mixer's splash config, which points at input 5.
            var emergency = await Request(MixerActionType.SetEmergencyMode, new SetEmergencyModeParams(_studio.Mixer, _studio.Mixer.SplashScreenConfig));
            Assert.Equal(LocalEventType.Done, emergency.Type);
            Assert.Equal(Studio.SPLASH, _studio.Vmix.Active);
            // Skip(1) leaves out index 0, so every overlay from 1 upward must be empty.
            Assert.All(_studio.Vmix.Overlays.Skip(1), x => Assert.Null(x));
        }

        [Fact]
        public async Task MixerStateIsReportedAndSetsTheSceneState()
        {
            await Request(MixerActionType.SetRecMode, new SetModeParams(_studio.Mixer, true));
            await Request(MixerActionType.SetActiveSource, new SetActiveSourceParams(_studio.Mixer, Studio.GUEST));
            var request = new GetMixerStateEvent(this, LocalEventType.Request, Guid.NewGuid(), _studio.Mixer);

            await (Task)CallPrivate(_brain, "IncomeEventProcessorHandler", request);
            // The answer is matched on Type Done rather than on Sender.
            var answer = _recorder.WaitFor<GetMixerStateEvent>(x => x.Guid == request.Guid && x.Type == LocalEventType.Done);

            Assert.Equal((true, false, "Guest"), (answer.Result.IsRecording, answer.Result.IsStreaming, answer.Result.ActiveInputName));
            // The scene brain gets its own LocalEventManager, so nothing it fires reaches
            // _recorder.
            var state = new SceneState(_studio.FullConfig());
            using var scene_brain = new VmixSceneBrain(new LocalEventManager(), _studio.FullConfig(), state);
            // The scene brain turns the reported active input name "Guest" into scene source 13,
            // whose video source 3 has that name.
            CallPrivate(scene_brain, "OnGetMixerStateEvent", answer);
            Assert.Equal((true, false, Studio.GUEST_SOURCE), (state.RecordEnabled, state.StreamEnabled, state.ActiveSourceId));
        }

        [Fact]
        public async Task ApiStateListsInputsAndOverlaysForTheImport()
        {
            using var client = new HttpClient();
            // GetApiState is static and is called with a caller-owned HttpClient and the
            // VmixStandIn's address.
            var state = await VmixMixerDriver.GetApiState(client, _studio.Vmix.Uri);

            Assert.Equal(new[] { "Wideshot", "Host", "Guest", "Titles", "EMERGENCY" }, state.SourceConfigs.Select(x => x.Name));
            // Index 3 is the fourth input, Titles, whose type is GT.
            Assert.Equal("GT", state.SourceConfigs[3].Type);
            Assert.Equal(new[] { 1, 2, 3, 4 }, state.Overlays);
        }

        [Fact]
        public async Task UnreachableMixerIsAnsweredFailed()
        {
            // This Studio's mixer config points at the port from FreePort, while its own
            // VmixStandIn keeps its own address.
            var dead_port = Devices.VmixStandIn.FreePort();
            using var studio = new Studio($"http://127.0.0.1:{dead_port}");

            // The request uses this test's studio.Mixer, not _studio.Mixer, so the brain tries the
            // unreachable address.
            var answer = await Request(MixerActionType.SetActiveSource, new SetActiveSourceParams(studio.Mixer, Studio.HOST));
            Assert.Equal(LocalEventType.Failed, answer.Type);

            var request = new GetMixerStateEvent(this, LocalEventType.Request, Guid.NewGuid(), studio.Mixer);
            await (Task)CallPrivate(_brain, "IncomeEventProcessorHandler", request);
            // A state request to the same unreachable mixer must also be answered Failed by the
            // brain.
            Assert.Equal(LocalEventType.Failed, _recorder.WaitFor<GetMixerStateEvent>(x => x.Guid == request.Guid && x.Sender == _brain).Type);
        }
    }
}
