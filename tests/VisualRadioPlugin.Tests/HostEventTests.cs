/*
 * Drives ExternalListenerComponent and ActionSequenceBrain with host events and a schedule
 * registered in ScheduleManager.Folders, and records what appears on the local bus. The
 * constructor stores a config with one emulated camera and preset, a three-step sequence, and a
 * first-element-of-News-block condition that points at it. Work that runs behind licence checks is
 * reproduced by reaching private fields, methods and a nested type through reflection, so the
 * tests depend on those names. Within a sequence, a step's request must get a Done reply before
 * the next step is sent. A Failed reply or no reply at all ends the sequence.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Solrovan;
using Solrovan.AirSchedule;
using Solrovan.Events;
using Solrovan.SolrovanEnvironment;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.ActionSequences.Brains;
using VisualRadioPlugin.BL.Components.Specific.ActionSequences.Events;
using VisualRadioPlugin.BL.Components.Specific.Detectors.Events;
using VisualRadioPlugin.BL.Components.Specific.Devices;
using VisualRadioPlugin.BL.Components.Specific.Devices.Events;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.PlayerActions;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Brains;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Events;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Events;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.Drivers.Visca;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using Xunit;
using Actions = VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.Tests
{
    /// <summary>The host bus, the host's schedules and the action sequences, through ExternalListenerComponent and ActionSequenceBrain.</summary>
    public class HostEventTests : TestHost
    {
        /// <summary>
        /// PLAYER is both the Sender of the playback events built here and the name of the end
        /// point that must receive ASK_NOTIFY.
        /// </summary>
        private const string PLAYER = "NotifyPlayer";
        private const string FOLDER = "/air/main";
        /// <summary>
        /// NEWS_BLOCK lies under FOLDER and is what PlayerEvent reports as BLK_FILE_NAME. Played
        /// elements therefore refer to the block registered in the constructor.
        /// </summary>
        private const string NEWS_BLOCK = FOLDER + "/20261210/news.blk";
        /// <summary>
        /// One id links the stored sequence, the condition's ActionId and the ActionConfigId
        /// expected in ExecuteActionSequenceEvent.
        /// </summary>
        private const int SEQUENCE_ID = 31;

        private readonly Studio _studio = new Studio();
        private readonly LocalEventManager _eventManager = new LocalEventManager();
        private readonly EventRecorder _recorder;
        private readonly ConfigRepository _repository;
        private readonly ExternalListenerComponent _listener;
        private readonly ActionSequenceBrain _sequenceBrain;

        /// <summary>An end point of the host bus, as another plug-in of the host would be.</summary>
        private class HostEndPoint : IEventEndPoint
        {
            /// <summary>
            /// Events the host delivers to this end point. Tests take from it with a timeout, so a
            /// missing event fails the test instead of blocking it.
            /// </summary>
            public readonly BlockingCollection<IEvent> Received = new BlockingCollection<IEvent>();

            public string EventEndPointName { get; }

            public HostEndPoint(string name)
            {
                EventEndPointName = name;
            }

            /// <summary>
            /// Accepting every event leaves the filtering to the subscription made on the
            /// connection.
            /// </summary>
            public bool OnAcceptEvent(IEvent evt) => true;

            public IEvent OnEvent(IEvent evt)
            {
                Received.Add(evt);
                return null;
            }
        }

        public HostEventTests()
        {
            var config = _studio.Config;
            config.Devices.Add(new DeviceConfig { Id = 7, Name = "Camera", ProtocolType = CameraProtocolType.Emulation });
            // Device 7 with preset 71 is what the sequence's second step activates.
            config.Devices[0].Presets.Add(new DevicePresetConfig { Id = 71, Preset = new ViscaCameraPreset { Id = "71", Name = "Wide" } });
            // Steps in order: graphics on, camera 7 to preset 71, then a custom mixer command. The
            // command's %C.Title% is filled from the current element's Title attribute, which the
            // block test checks.
            config.ActionSequences.Add(Sequence(SEQUENCE_ID,
                Step(SimpleActionType.SetGraphicsMode, new SetSceneModeSimpleActionParams { Mode = ModeAction.On }),
                Step(SimpleActionType.ActivateDevicePreset, new ActivateDevicePresetSimpleActionParams { DeviceId = 7, PresetId = 71 }),
                Step(SimpleActionType.SendCustomVmixCommand, new SendCustomVmixCommandSimpleActionParams { MixerId = 1, CommandUri = "SetText&input=Titles&selectedindex=0&value=%C.Title%" })));
            // The condition triggers on the first element of a News block. Its single sequence
            // entry names SEQUENCE_ID, which FindAndBuildTriggeredActions matches in the block
            // test.
            var condition = new ExternalConditionConfig { Id = 41, Type = ExternalConditionType.FirstElementOfBlock, BlockMediaType = BlockMediaType.News, Group = "news" };
            condition.SequenceConfigs.Add(new BL.Models.Configs.ExternalCommands.Conditions.ActionSequenceConfig
                { Id = 51, ActionId = SEQUENCE_ID, OffsetValue = 1, OffsetType = OffsetType.Seconds, ExecuteType = ExecuteType.Begin });
            config.ExternalConditions.Add(condition);

            // BlockType holds the enum as an int, matching the BlockMediaType.News checked on the
            // player state. Ids 501 and 502 are the ids PlayerEvent reports, and their Title
            // attributes feed %C.Title%.
            var block = new ScheduleBlock { FileName = NEWS_BLOCK, BlockType = (int)BlockMediaType.News };
            block.MediaElems.Add(new MediaElem { IdInScheduleBlock = 501, Attributes = { ["Title"] = "News at Nine" } });
            block.MediaElems.Add(new MediaElem { IdInScheduleBlock = 502, Attributes = { ["Title"] = "Weather" } });
            var folder = new ScheduleFolder();
            // Dispose clears these folders, so no other test sees this block.
            folder.Schedules[new DateTime(2026, 12, 10)] = new Schedule { ScheduleBlocks = { block } };
            ScheduleManager.Folders[FOLDER] = folder;

            // The recorder is attached before the repository and components are built, so it
            // captures their events from construction on.
            _recorder = new EventRecorder(_eventManager);
            _repository = new ConfigRepository(_eventManager);
            // The config is stored before the listener and brain are created, so both are built on
            // a repository that already holds it.
            _repository.StorePluginConfig(config);
            _listener = new ExternalListenerComponent(_eventManager, _repository);
            _sequenceBrain = new ActionSequenceBrain(_eventManager, _repository, _listener);
        }

        public override void Dispose()
        {
            // Teardown runs in reverse order of construction: the brain that was given the
            // listener, then the listener, the schedule folders, the studio and finally the base
            // host.
            _sequenceBrain.Dispose();
            _listener.Dispose();
            ScheduleManager.Folders.Clear();
            _studio.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Steps keep their array order in SimpleActions.
        /// </summary>
        private static Actions.ActionSequenceConfig Sequence(int id, params SimpleActionConfig[] steps) =>
            new Actions.ActionSequenceConfig { Id = id, Name = "Sequence " + id, SimpleActions = new CommonUtils.Collections.TrulyObservableCollection<SimpleActionConfig>(steps) };

        /// <summary>
        /// Parameters are kept as JSON text in ActionParamsJson, the same form in which the stored
        /// config carries them.
        /// </summary>
        private static SimpleActionConfig Step(SimpleActionType type, BaseSimpleActionParam action_params) =>
            new SimpleActionConfig { Type = type, ActionParamsJson = JsonConvert.SerializeObject(action_params) };

        /// <summary>
        /// Builds the host's playback-status event. HRES_MODE carries the hot-reserve mode,
        /// PROGRESS/ELEMS the element count, and each ELEM_i node one element of the news block.
        /// </summary>
        private static IEvent PlayerEvent(HotResMode mode, params (long Id, string Name, int PosS10)[] elems)
        {
            var evt = (DigiEvent)EventManager.CreateDigiEvent();
            (evt.Type, evt.Channel, evt.Sender) = ("PLAYER_PLAYBACK_STATUS", "NOTIFY", PLAYER);
            evt.CreateNode("PARAMS", "PARAMS").SetValue("HRES_MODE", (int)mode);
            var progress = evt.CreateNode("PROGRESS", "PROGRESS");
            progress.SetValue("ELEMS", elems.Length);
            for (var i = 0; i < elems.Length; i++)
            {
                var elem = progress.CreateNode($"ELEM_{i}", $"ELEM_{i}");
                // Every element reports BLOCK_ID 1 and the same block file; only ID, NAME and
                // POS_S10 vary. For example, (501, "News at Nine", 10) is followed by (502,
                // "Weather", 0).
                foreach (var (name, value) in new (string, object)[] { ("BLOCK_ID", 1), ("BLK_FILE_NAME", NEWS_BLOCK), ("ID", elems[i].Id), ("ELEM_TYPE", 1),
                                                                      ("NAME", elems[i].Name), ("ARTIST", "Desk"), ("POS_S10", elems[i].PosS10), ("SIZE_S10", 1200) })
                    elem.SetValue(name, value);
            }
            return evt;
        }

        /// <summary>The player states the notify subscriber hands on to PlayerActionManager.</summary>
        private BlockingCollection<PlayerState> WatchPlayerStates()
        {
            var states = new BlockingCollection<PlayerState>();
            // The subscriber list is the listener's private _djinSubscribers. Single throws unless
            // there is exactly one NotifyPlayerDjinSubscriber, so a change in that set shows up as
            // a test error.
            var subscribers = (IEnumerable<IDjinSubscriber>)typeof(ExternalListenerComponent).GetField("_djinSubscribers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_listener);
            // The handler is attached now, so only states from events fired afterwards are
            // collected. The BlockingCollection lets tests wait for them with a timeout.
            subscribers.OfType<NotifyPlayerDjinSubscriber>().Single().PlayerDataChanged += (sender, args) => states.Add(args.PlayerState);
            return states;
        }

        /// <summary>Runs a sequence as ActionSequenceBrain does once its licence check passes (its ExecuteActionSequence).</summary>
        private void Execute(Actions.ActionSequenceConfig config, ActionStateParams action_params)
        {
            // IncomeQueueItem is a private nested type, so Activator builds it from the config and
            // parameters, in that constructor order.
            var item_type = typeof(ActionSequenceBrain).GetNestedType("IncomeQueueItem", BindingFlags.NonPublic);
            CallPrivate(_sequenceBrain, "ExecuteActionSequence", Activator.CreateInstance(item_type, config, action_params));
        }

        private int RunningSequences()
        {
            var executors = (ICollection)typeof(ActionSequenceBrain).GetField("_eventExecutors", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_sequenceBrain);
            // Count is read while holding the lock on the collection, so the read cannot overlap a
            // change made under the same lock.
            lock (executors) return executors.Count;
        }

        [Fact]
        public void DetectorStatusFromTheHostReachesTheBus()
        {
            // A status event in the form the signal detector plug-in sends it: repeated channel
            // nodes, each with an id and a status of 1 or 0.
            var evt = (DigiEvent)EventManager.CreateDigiEvent();
            (evt.Type, evt.Sender) = ("status", "SignalDetectorManagerPlugin");
            var host_mic = evt.CreateNode("channel", "channel");
            host_mic.SetValue("id", "mic-host");
            host_mic.SetValue("status", 1);
            var guest_mic = evt.CreateNode("channel", "channel");
            guest_mic.SetValue("id", "mic-guest");
            guest_mic.SetValue("status", 0);

            EventManager.FireEvent(evt);

            var states = _recorder.WaitFor<ExternalDetectorsStateChangedEvent>().DetectorStates;
            // Status 1 becomes true and 0 becomes false, keyed by channel id.
            Assert.Equal(new Dictionary<string, bool> { ["mic-host"] = true, ["mic-guest"] = false }, states);
        }

        [Fact]
        public void PlayersAreAskedToNotify()
        {
            var player = new HostEndPoint(PLAYER);
            // Subscribing the end point to ASK_NOTIFY through a main-thread connection is what
            // lets it receive the listener's requests.
            var connection = EventManager.Connect(player, "MAIN_THREAD");
            connection.Subscribe("ASK_NOTIFY", null, null);
            try
            {
                CallPrivate(_listener, "OnPlayerNotifyTimerTick", null, EventArgs.Empty);   // the 10 s timer's tick

                // Delivery through the host is asynchronous, so the test waits up to two seconds
                // for the request.
                Assert.True(player.Received.TryTake(out var ask, 2000));
                Assert.Equal(("ASK_NOTIFY", ExternalListenerComponent.EVENT_END_POINT_NAME, PLAYER), (ask.Type, ask.Sender, ask.Receiver));
                Assert.Equal(("*", 20000, 1), ((string)ask.GetValue("NOTIFY_NAME"), (int)ask.GetValue("NOTIFY_MS"), (int)ask.GetValue("NOTIFY_DIRECT")));

                // The timer is fetched before Dispose so its state can still be checked
                // afterwards.
                var timer = (System.Timers.Timer)typeof(ExternalListenerComponent).GetField("_playerNotifyTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_listener);
                _listener.Dispose();
                Assert.False(timer.Enabled);   // no more asking once the plug-in is gone
            }
            finally
            {
                // Disconnecting in finally stops the end point from receiving events after the
                // test, even when an assertion fails.
                connection.Disconnect();
            }
        }

        [Fact]
        public async Task StartedBlockRunsItsSequenceStepByStep()
        {
            var states = WatchPlayerStates();
            EventManager.FireEvent(PlayerEvent(HotResMode.Off, (501, "News at Nine", 10), (502, "Weather", 0)));
            Assert.True(states.TryTake(out var player_state, 3000));
            // Single checks that exactly one element is playing, and that its schedule info
            // carries the News block type.
            Assert.Equal(BlockMediaType.News, player_state.PlayingElems.Single().ScheduleElemInfo.BlockType);

            // PlayerActionManager's work once its licence check passes
            var manager = _listener.PlayerActionExecutor;
            // UpdateStateWith turns the player state into changes, which are matched against the
            // stored conditions. Each triggered action gets the element after its current one and
            // a running Stopwatch before it is queued on the manager's private executor.
            var changes = manager.PlayerQueueTracker.UpdateStateWith(player_state);
            var actions = PlayerActionConfigFactory.FindAndBuildTriggeredActions(changes, _repository.CachedConfig.ExternalConditions).ToList();
            actions.ForEach(x => x.Init(manager.PlayerQueueTracker.FindNextElem(x.CurrentElem), Stopwatch.StartNew()));
            var executor = (PlayerActionExecutor)typeof(PlayerActionManager).GetField("_actionExecutor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
            executor.AddActions(actions, player_state.PlayingElems);

            var execute = _recorder.WaitFor<ExecuteActionSequenceEvent>();
            // CurrentElem is the playing element and NextElem the one after it. The mixer step
            // later takes %C.Title% from CurrentElem.
            Assert.Equal((SEQUENCE_ID, "News at Nine", "Weather"), (execute.ActionConfigId, execute.ActionParams.CurrentElem.Name, execute.ActionParams.NextElem.Name));

            // The device and mixer components are created only now, just before the sequence runs,
            // so they are present to handle its preset step and mixer command.
            using var devices = new DevicesComponent(_eventManager, _repository);
            using var mixer = new VmixMixerBrain(_eventManager);
            Execute(_repository.CachedConfig.ActionSequences.Single(), execute.ActionParams);

            var graphics = _recorder.WaitFor<SceneStateChangeEvent>(x => x.Type == LocalEventType.Request);
            Assert.Equal(("ShowGraphicsMode", true), (graphics.PropName, graphics.Value));
            Assert.False(_recorder.Saw<DeviceSetPresetEvent>(timeout_ms: 300));   // the next step waits for the reply
            // The Done reply reuses the request's Guid, PropName and Value, and it is what
            // releases the preset step.
            _eventManager.FireEvent(new SceneStateChangeEvent(this, LocalEventType.Done, graphics.Guid, graphics.PropName, graphics.Value));

            _recorder.WaitFor<DeviceSetPresetEvent>(x => x.Type == LocalEventType.Done && (x.DeviceId, x.PresetId) == (7, 71));
            var command = _recorder.WaitFor<MixerActionEvent>(x => x.Action == MixerActionType.CustomCommand);
            // The mixer brain's handler is awaited directly with the recorded command, so the
            // input text is set before the assertions run.
            await (Task)CallPrivate(mixer, "IncomeEventProcessorHandler", command);
            Assert.True(Eventually(() => RunningSequences() == 0));
            // TITLES counts from one, hence the -1 for the list index. The placeholder was
            // replaced by the current element's Title.
            Assert.Equal("News at Nine", _studio.Vmix.Inputs[Studio.TITLES - 1].Texts[0]);
        }

        [Fact]
        public async Task CustomCommandRunsForAnElementInNoSchedule()
        {
            var config = Sequence(32, Step(SimpleActionType.SendCustomVmixCommand,
                new SendCustomVmixCommandSimpleActionParams { MixerId = 1, CommandUri = "SetText&input=Titles&selectedindex=0&value=%C.Title%" }));
            using var mixer = new VmixMixerBrain(_eventManager);
            // This element's id is not in the registered schedule, and there is no next element.
            Execute(config, new ActionStateParams(new PlayerElem(0, "", 701, MediaType.Undefined, "Jingle", "Station", 10, 50), null));

            var command = _recorder.WaitFor<MixerActionEvent>(x => x.Action == MixerActionType.CustomCommand);
            await (Task)CallPrivate(mixer, "IncomeEventProcessorHandler", command);
            Assert.Equal("%C.Title%", _studio.Vmix.Inputs[Studio.TITLES - 1].Texts[0]);   // no schedule attributes to replace it with
        }

        [Fact]
        public void FailedStepStopsTheSequence()
        {
            Execute(_repository.CachedConfig.ActionSequences.Single(), new ActionStateParams());

            var graphics = _recorder.WaitFor<SceneStateChangeEvent>(x => x.Type == LocalEventType.Request);
            // A Failed reply to the first step ends the sequence, so the preset step is never
            // requested.
            _eventManager.FireEvent(new SceneStateChangeEvent(this, LocalEventType.Failed, graphics.Guid, graphics.PropName, graphics.Value));

            Assert.True(Eventually(() => RunningSequences() == 0));
            // The 300 ms wait gives a wrongly sent preset request time to appear.
            Assert.False(_recorder.Saw<DeviceSetPresetEvent>(timeout_ms: 300));
        }

        [Fact]
        public void UnansweredStepTimesTheSequenceOut()
        {
            Execute(_repository.CachedConfig.ActionSequences.Single(), new ActionStateParams());
            _recorder.WaitFor<SceneStateChangeEvent>(x => x.Type == LocalEventType.Request);
            // Exactly one executor is live while the first step waits for its reply.
            Assert.Equal(1, RunningSequences());

            Assert.True(Eventually(() => RunningSequences() == 0, 7000));   // 5 s without a reply
            Assert.False(_recorder.Saw<DeviceSetPresetEvent>(timeout_ms: 100));
        }

        [Fact]
        public void HotReserveSlaveIsIgnored()
        {
            var states = WatchPlayerStates();
            EventManager.FireEvent(PlayerEvent(HotResMode.Slave, (501, "News at Nine", 10)));

            // In Slave mode no player state is handed on within 500 ms, while the same event in
            // Off mode is handed on in the block test.
            Assert.False(states.TryTake(out _, 500));
        }
    }
}
