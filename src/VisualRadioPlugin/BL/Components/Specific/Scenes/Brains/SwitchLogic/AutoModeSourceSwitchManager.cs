/*
 * Runs an automatic camera-switching loop for one scene: a background task polls detector activity
 * about every 10 ms and walks a small state machine that alternates between close-plan sources
 * (tied to active detectors) and wideshot-plan sources. Each pass rebuilds the map of active
 * sources per detector, runs the handler for the current step, and raises SourceChanged when the
 * chosen output source id differs from the previous pass. A lower-third event is raised on a
 * per-source show count. Auto mode is toggled from outside through SetAutoModeState, and Dispose
 * cancels and waits for the loop.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.DetectorStates;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.Helpers;

namespace VisualRadioPlugin.BL.Components.Specific.Scenes.Brains.SwitchLogic
{
    public sealed class AutoModeSourceSwitchManager : IDisposable
    {
        private readonly ProcessConfig _processConfig;
        private readonly ProcessState _processState;
        private readonly Task _processTask;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Per-source countdown for lower thirds, keyed by scene source id; cleared whenever auto
        /// mode is off.
        /// </summary>
        private readonly Dictionary<int, int> _sourceShowLowerThirdCounters = new Dictionary<int, int>();
        /// <summary>
        /// Id of the source that last went through the lower-third check. Repeat changes to the
        /// same id are ignored.
        /// </summary>
        private int _lastLowerThirdSceneSourceId;

        /// <summary>
        /// Raised on the loop's thread-pool thread with the new output source id, only when the id
        /// differs from the previous pass and is not null.
        /// </summary>
        public event EventHandler<int>? SourceChanged;
        /// <summary>
        /// Raised on the loop's thread with the source id whenever that source's show counter
        /// reaches PlayLowerThirdShowCount.
        /// </summary>
        public event EventHandler<int>? PlayLowerThird;

        public AutoModeSourceSwitchManager(
            SceneConfig scene_config,
            SceneState scene_state,
            List<DetectorState> detector_states)
        {
            _processConfig = new ProcessConfig(scene_config, scene_state, detector_states);
            _processState = new ProcessState();
            // The loop starts right away, but it stays in Off and does nothing until
            // SetAutoModeState(true) is called.
            _processTask = Task.Run(ProcessAsync, _cts.Token);
        }

        /// <summary>
        /// Only stores the flag. The loop reads it on its next pass, at most about 500 ms later
        /// while off or 10 ms while running.
        /// </summary>
        public void SetAutoModeState(bool mode)
        {
            _processState.AutoMode = mode;
        }

        private async Task ProcessAsync()
        {
            // Output id seen on the previous pass. A value of 0 stands for no output, so a change
            // from null back to a real id is still detected.
            var output_source_id = 0;

            while (!_cts.IsCancellationRequested)
            {
                // Leaving Off here, before the Off branch below, means a step set to Off by the
                // catch block restarts at plan choice on the next pass if auto mode is still on.
                if (_processState.AutoMode && _processState.CurrentStep == StateMachineSteps.Off)
                {
                    _processState.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
                }

                if (!_processState.AutoMode)
                {
                    _processState.CurrentStep = StateMachineSteps.Off;
                }

                // While off, all selection state and lower-third counters are cleared, so turning
                // auto mode back on starts fresh. The cancellable delay throws on Dispose, which
                // ends the task.
                if (_processState.CurrentStep == StateMachineSteps.Off)
                {
                    output_source_id = 0;
                    _processState.LastClosePlanSource = null;
                    _processState.LastWideshotPlanSource = null;
                    _processState.ResetCurrentOutputSourceId();
                    _sourceShowLowerThirdCounters.Clear();
                    await Task.Delay(500, _cts.Token).ConfigureAwait(false);
                    continue;
                }

                try
                {
                    // Active sources and the one/many stopwatches must be refreshed before the
                    // step runs, because every step decides from them.
                    _processState.SetActiveSources(_processConfig);
                    _actions[_processState.CurrentStep](_processConfig, _processState);

                    // Example: the previous pass output 4 and this step chose 7, so
                    // SourceChanged(7) fires. On later passes still on 7, nothing fires, even if
                    // the step re-selected 7 and restarted its stopwatch.
                    if (output_source_id != _processState.CurrentOutputSourceId)
                    {
                        if (_processState.CurrentOutputSourceId.HasValue)
                        {
                            SourceChanged?.Invoke(this, _processState.CurrentOutputSourceId.Value);
                            PlayLowerThirdIfNeeded(_processState.CurrentOutputSourceId.Value);
                        }
                    }

                    output_source_id = _processState.CurrentOutputSourceId ?? 0;
                }
                catch (Exception ex)
                {
                    // Any failure in a step is logged and drops the machine to Off instead of
                    // ending the loop.
                    PluginLog.LogException(ex);
                    _processState.CurrentStep = StateMachineSteps.Off;
                }

                // Sets the polling rate. Stopwatch thresholds are therefore checked with about 10
                // ms resolution.
                await Task.Delay(10, _cts.Token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Maps each step to its handler. The two Prepare steps pick a source once and move on to
        /// the matching Showing step, which waits until a leave condition holds.
        /// </summary>
        private static readonly IReadOnlyDictionary<StateMachineSteps, Action<ProcessConfig, ProcessState>> _actions = new Dictionary<StateMachineSteps, Action<ProcessConfig, ProcessState>>
        {
            { StateMachineSteps.Off, AutoModeOffStep },
            { StateMachineSteps.ChooseNextPlanTypeStep, ChooseNextPlanTypeStep },
            { StateMachineSteps.PrepareToShowWideshotPlanStep, ShowWideshotPlanStep },
            { StateMachineSteps.ShowingWideshotPlanStep, ShowingWideshotPlanStep },
            { StateMachineSteps.PrepareToShowClosePlanStep, ShowClosePlanStep },
            { StateMachineSteps.ShowingClosePlanStep, ShowingClosePlanStep }
        };

        /// <summary>
        /// Clears the last picks and the output, and moves on to plan choice when auto mode is on.
        /// </summary>
        private static void AutoModeOffStep(ProcessConfig config, ProcessState state)
        {
            if (state.AutoMode)
            {
                state.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
            }

            state.LastClosePlanSource = null;
            state.LastWideshotPlanSource = null;
            state.ResetCurrentOutputSourceId();
        }

        /// <summary>
        /// Close plans win whenever any active source is a close plan. Otherwise wideshots rotate
        /// if any are configured. The flag is cleared on the first call, so the fallback branch can
        /// run only once per instance.
        /// </summary>
        private static void ChooseNextPlanTypeStep(ProcessConfig config, ProcessState state)
        {
            var first_time_next_plan = state.FirstTimeChooseNextPlanTypeStep;
            state.FirstTimeChooseNextPlanTypeStep = false;

            if (state.AllActiveSources.Any(x => x.Type == SceneSourceType.ClosePlan))
            {
                state.CurrentStep = StateMachineSteps.PrepareToShowClosePlanStep;
            }
            else if (config.WideshotPlanSources.Any())
            {
                state.WideshotMode = ShowWideshotMode.WideshotRotation;
                state.CurrentStep = StateMachineSteps.PrepareToShowWideshotPlanStep;
            }
            else if (first_time_next_plan && config.SceneConfig.Sources.Any())
            {
                var source = config.SceneConfig.Sources.First();
                state.LastClosePlanSource = source;
                state.SetCurrentOutputSourceId(source.Id);
            }
        }

        /// <summary>
        /// Empty wideshot list sends control back to plan choice, so FindNextWideshotSource is
        /// never called with an empty list from here.
        /// </summary>
        private static void ShowWideshotPlanStep(ProcessConfig config, ProcessState state)
        {
            if (config.WideshotPlanSources.Count == 0)
            {
                state.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
                return;
            }

            var source = FindNextWideshotSource(config.Detectors, config.WideshotPlanSources, config.SceneState.ActiveSourceId, state.LastWideshotPlanSource?.Id);
            state.LastWideshotPlanSource = source;
            // A retention time is drawn from the configured set for each wideshot shown, so dwell
            // times vary between shows.
            state.WideshotPlanRetentionTime = config.SceneConfig.WideshotViewRetentionTimes.GetRandomOrDefault();

            state.SetCurrentOutputSourceId(source.Id);
            state.CurrentStep = StateMachineSteps.ShowingWideshotPlanStep;
        }

        /// <summary>
        /// Nothing can leave a wideshot before MinSwitchViewTime has passed since it went on
        /// output. After that, the exit rule depends on why the wideshot was chosen.
        /// </summary>
        private static void ShowingWideshotPlanStep(ProcessConfig config, ProcessState state)
        {
            if (NeedWaitForMinSourceTime(config, state))
            {
                return;
            }

            switch (state.WideshotMode)
            {
                case ShowWideshotMode.SwitchThroughWideshot:
                    if (IsWideshotPlanRetentionTimeElapsed(config, state))
                    {
                        state.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
                    }
                    break;
                // Here the wideshot timeout applies even when wideshot retention mode is off,
                // unlike the SwitchThroughWideshot case.
                case ShowWideshotMode.WideshotOnOneActive:
                    if (state.CurrentOutputSourceSw.ElapsedMilliseconds >= state.WideshotPlanRetentionTime)
                    {
                        state.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
                    }
                    break;
                // Stays on the wideshot while two or more detector groups are active, and leaves
                // once at most one remains.
                case ShowWideshotMode.WideshotOnManyActive:
                    if (state.ActiveGroupByDetectorIdSources.Count <= 1)
                    {
                        state.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
                    }
                    break;
                // WideshotRotation has no case of its own. It ends as soon as any detector group
                // becomes active, or when the retention time runs out in retention mode.
                default:
                    if (state.ActiveGroupByDetectorIdSources.Any() || IsWideshotPlanRetentionTimeElapsed(config, state))
                    {
                        state.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
                    }
                    break;
            }
        }

        /// <summary>
        /// Close-plan activity may have ended between plan choice and this step, so it is checked
        /// again.
        /// </summary>
        private static void ShowClosePlanStep(ProcessConfig config, ProcessState state)
        {
            if (state.AllActiveSources.All(x => x.Type != SceneSourceType.ClosePlan))
            {
                state.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
                return;
            }

            // The scene's currently active source id is passed so that the close plan already on
            // air is preferred when it is eligible.
            var source = FindNextClosePlanSource(state, config.SceneState.ActiveSourceId);
            state.LastClosePlanSource = source;
            state.ClosePlanRetentionTime = config.SceneConfig.CloseViewRetentionTimes.GetRandomOrDefault();

            state.SetCurrentOutputSourceId(source.Id);
            state.CurrentStep = StateMachineSteps.ShowingClosePlanStep;
        }

        /// <summary>
        /// Exit checks run in order: minimum on-air time, then loss of the shown source, then
        /// close-plan retention, and only then the wideshot rules for one or many active groups.
        /// </summary>
        private static void ShowingClosePlanStep(ProcessConfig config, ProcessState state)
        {
            if (NeedWaitForMinSourceTime(config, state))
            {
                return;
            }

            // Leaves at once if the detector behind the shown close plan went inactive, even
            // before its retention time.
            if (!state.AllActiveSources.Contains(state.LastClosePlanSource))
            {
                state.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
                return;
            }

            // When close-view retention mode is off this is always false, so the close plan stays
            // until its source goes inactive.
            if (!IsClosePlanRetentionTimeElapsed(config, state))
            {
                return;
            }

            if (state.ActiveGroupByDetectorIdSources.Count == 1)
            {
                // With a single active group, switching to a wideshot needs the if-one mode on and
                // the switch-through mode off. Otherwise the close plan simply holds.
                if (config.SceneConfig.SwitchThroughWideshotViewMode || !config.SceneConfig.SwitchToWideshotIfOneMode)
                {
                    return;
                }

                // Both the single group's activity and the current shot must have lasted
                // SwitchToWideshotIfOneModeTime. For example, with 5000 ms, a group active 6 s but
                // on air only 3 s still waits.
                if (state.OneActiveSw.ElapsedMilliseconds < config.SceneConfig.SwitchToWideshotIfOneModeTime ||
                    state.CurrentOutputSourceSw.ElapsedMilliseconds < config.SceneConfig.SwitchToWideshotIfOneModeTime)
                {
                    return;
                }

                state.WideshotMode = ShowWideshotMode.WideshotOnOneActive;
                state.CurrentStep = StateMachineSteps.PrepareToShowWideshotPlanStep;
            }
            else if (config.SceneConfig.SwitchThroughWideshotViewMode)
            {
                // With several groups, switch-through mode always cuts to a wideshot before
                // choosing the next close plan.
                state.WideshotMode = ShowWideshotMode.SwitchThroughWideshot;
                state.CurrentStep = StateMachineSteps.PrepareToShowWideshotPlanStep;
            }
            else if (config.SceneConfig.SwitchToWideshotIfManyMode && state.ActiveGroupByDetectorIdSources.Count > 1)
            {
                // Until many groups have been active for SwitchToWideshotIfManyModeTime, close
                // plans keep rotating on their retention time. After that, a wideshot is shown.
                if (state.ManyActiveSw.ElapsedMilliseconds < config.SceneConfig.SwitchToWideshotIfManyModeTime)
                {
                    if (state.CurrentOutputSourceSw.ElapsedMilliseconds > state.ClosePlanRetentionTime)
                    {
                        state.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
                    }

                    return;
                }

                state.WideshotMode = ShowWideshotMode.WideshotOnManyActive;
                state.CurrentStep = StateMachineSteps.PrepareToShowWideshotPlanStep;
            }
            else
            {
                // No wideshot rule applies, so after retention the machine goes back to plan
                // choice, which picks another close plan.
                if (state.CurrentOutputSourceSw.ElapsedMilliseconds > state.ClosePlanRetentionTime)
                {
                    state.CurrentStep = StateMachineSteps.ChooseNextPlanTypeStep;
                }
            }
        }

        /// <summary>
        /// Always false when wideshot retention mode is off.
        /// </summary>
        private static bool IsWideshotPlanRetentionTimeElapsed(ProcessConfig config, ProcessState state)
        {
            return config.SceneConfig.IsWideshotViewRetentionMode &&
                   state.CurrentOutputSourceSw.ElapsedMilliseconds >= state.WideshotPlanRetentionTime;
        }

        private static bool IsClosePlanRetentionTimeElapsed(ProcessConfig config, ProcessState state)
        {
            return config.SceneConfig.IsCloseViewRetentionMode &&
                   state.CurrentOutputSourceSw.ElapsedMilliseconds >= state.ClosePlanRetentionTime;
        }

        /// <summary>
        /// Stopwatch in milliseconds against the configured minimum, so a freshly switched source
        /// is held at least that long.
        /// </summary>
        private static bool NeedWaitForMinSourceTime(ProcessConfig config, ProcessState state)
        {
            return state.CurrentOutputSourceSw.ElapsedMilliseconds < config.SceneConfig.MinSwitchViewTime;
        }

        /// <summary>
        /// Filters active close plans to the highest priority. A single winner is returned even if
        /// it was just shown. Otherwise the last shown is excluded, and the on-air source is
        /// preferred over a random pick.
        /// </summary>
        private static SceneSourceConfig FindNextClosePlanSource(ProcessState state, int? active_source_id)
        {
            var close_plan_sources = state.AllActiveSources.Where(x => x.Type == SceneSourceType.ClosePlan).ToList();
            // Max throws on an empty sequence. Callers reach here only after checking that a close
            // plan is active.
            var max_priority = close_plan_sources.Max(x => x.Priority);
            var sources = close_plan_sources.Where(x => x.Priority == max_priority).ToList();

            if (sources.Count == 1)
            {
                return sources.First();
            }

            sources = sources.Where(x => x.Id != state.LastClosePlanSource?.Id).ToList();

            return sources.FirstOrDefault(x => x.Id == active_source_id) ??
                   sources.GetRandomOrDefault();
        }

        /// <summary>
        /// Prefers wideshots covering at least one active detector, and falls back to all wideshots
        /// when none do. It then applies the same priority, last-shown and on-air rules as the
        /// close-plan picker.
        /// </summary>
        private static SceneSourceConfig FindNextWideshotSource(
            IEnumerable<DetectorState> detectors,
            List<SceneSourceConfig> wideshot_sources,
            int? active_source_id,
            int? last_wideshot_source_id)
        {
            var active_detector_ids = detectors.Where(x => x.IsActive).Select(x => x.Config.Id).ToList();
            // Example: active detectors {2}, wideshot A covers [1,2] and B covers [3], so only A
            // remains. With detectors {4}, neither matches and both stay candidates.
            var sources = wideshot_sources.Where(x => x.DetectorIds.Intersect(active_detector_ids).Any()).ToList();
            if (sources.Count == 0)
            {
                sources = wideshot_sources;
            }

            var max_priority = sources.Max(x => x.Priority);
            sources = sources.Where(x => x.Priority == max_priority).ToList();

            if (sources.Count == 1)
            {
                return sources.First();
            }

            sources = sources.Where(x => x.Id != last_wideshot_source_id).ToList();

            return sources.FirstOrDefault(x => x.Id == active_source_id) ??
                   sources.GetRandomOrDefault();
        }

        /// <summary>
        /// Counters start at PlayLowerThirdShowCount so the first show of a source triggers at
        /// once. With a count of 3, the counter then goes 0, 1, 2, and the third later show
        /// triggers again.
        /// </summary>
        private void PlayLowerThirdIfNeeded(int scene_source_id)
        {
            if (!_processConfig.SceneState.ShowLowerThirdMode)
            {
                return;
            }

            // Skips a source that was the last one checked, so returning to the same id without
            // another source in between adds no count.
            if (_lastLowerThirdSceneSourceId == scene_source_id)
            {
                return;
            }

            _lastLowerThirdSceneSourceId = scene_source_id;

            if (!_sourceShowLowerThirdCounters.ContainsKey(scene_source_id))
            {
                _sourceShowLowerThirdCounters.Add(scene_source_id, _processConfig.SceneConfig.PlayLowerThirdShowCount);
            }

            var counter = _sourceShowLowerThirdCounters[scene_source_id] + 1;
            if (counter >= _processConfig.SceneConfig.PlayLowerThirdShowCount)
            {
                _sourceShowLowerThirdCounters[scene_source_id] = 0;
                PlayLowerThird?.Invoke(this, scene_source_id);
            }
            else
            {
                _sourceShowLowerThirdCounters[scene_source_id] = counter;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cancels the loop, waits up to one second, and disposes the task only if it finished in
        /// time. A task ended by cancellation makes Wait throw AggregateException, which is caught
        /// here.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            try
            {
                _cts.Cancel();
                if (_processTask?.Wait(1000) == true)
                    _processTask.Dispose();
            }
            catch (AggregateException)
            {
                // Task was cancelled
            }
            catch (OperationCanceledException)
            {
                // Task was cancelled
            }

            _cts?.Dispose();

        }

        /// <summary>
        /// Fixed inputs for the loop. The detector list is kept by reference, so IsActive changes
        /// made elsewhere are seen each pass, while the wideshot list is filtered once at
        /// construction.
        /// </summary>
        private class ProcessConfig
        {
            public SceneConfig SceneConfig { get; }
            public SceneState SceneState { get; }
            public List<DetectorState> Detectors { get; }
            public List<SceneSourceConfig> WideshotPlanSources { get; }

            public ProcessConfig(
                SceneConfig scene_config,
                SceneState scene_state,
                List<DetectorState> detectors)
            {
                SceneConfig = scene_config;
                SceneState = scene_state;
                Detectors = detectors;

                WideshotPlanSources = scene_config.Sources
                    .Where(x => x.Type == SceneSourceType.WideshotPlan)
                    .ToList();
            }
        }

        /// <summary>
        /// Mutable state owned by the loop thread. Only AutoMode is volatile, because it is written
        /// from outside.
        /// </summary>
        private class ProcessState
        {
            public IReadOnlyDictionary<int, List<SceneSourceConfig>> ActiveGroupByDetectorIdSources { get; private set; } = new Dictionary<int, List<SceneSourceConfig>>();
            /// <summary>
            /// Recomputed on each access from the per-detector map. Each source appears at most
            /// once, because GetActiveSources files it under a single detector.
            /// </summary>
            public IEnumerable<SceneSourceConfig> AllActiveSources => ActiveGroupByDetectorIdSources.SelectMany(x => x.Value);

            public int? CurrentOutputSourceId { get; private set; }
            /// <summary>
            /// Measures how long the current output has been on air. Restarted on every selection,
            /// even when the same id is picked again.
            /// </summary>
            public readonly Stopwatch CurrentOutputSourceSw = new Stopwatch();

            /// <summary>
            /// OneActiveSw measures time with exactly one active detector group, and ManyActiveSw
            /// measures time with two or more. Both are maintained in SetActiveSources.
            /// </summary>
            public readonly Stopwatch OneActiveSw = new Stopwatch();
            public readonly Stopwatch ManyActiveSw = new Stopwatch();

            public volatile bool AutoMode;
            public StateMachineSteps CurrentStep;
            public bool FirstTimeChooseNextPlanTypeStep = true;
            public ShowWideshotMode WideshotMode;
            public SceneSourceConfig? LastWideshotPlanSource;
            public SceneSourceConfig? LastClosePlanSource;
            public int WideshotPlanRetentionTime;
            public int ClosePlanRetentionTime;

            public void SetCurrentOutputSourceId(int source_id)
            {
                CurrentOutputSourceId = source_id;
                CurrentOutputSourceSw.Restart();
            }

            public void ResetCurrentOutputSourceId()
            {
                CurrentOutputSourceId = null;
                CurrentOutputSourceSw.Reset();
            }

            /// <summary>
            /// Replaces the active map on each pass and updates the stopwatches from the group
            /// count. Start on a running stopwatch keeps accumulating, and Reset stops it and zeros
            /// it.
            /// </summary>
            public void SetActiveSources(ProcessConfig process_config)
            {
                var last_active = ActiveGroupByDetectorIdSources;
                ActiveGroupByDetectorIdSources = GetActiveSources(process_config.Detectors, process_config.SceneConfig.Sources)
                                                 ?? new Dictionary<int, List<SceneSourceConfig>>();

                switch (ActiveGroupByDetectorIdSources.Count)
                {
                    case 0:
                        OneActiveSw.Reset();
                        ManyActiveSw.Reset();
                        break;
                    case 1:
                        // If the single active group moved to a different detector since the last
                        // pass, one-active timing begins again from zero.
                        if (last_active.Count == 1 &&
                            last_active.Keys.First() != ActiveGroupByDetectorIdSources.Keys.First())
                        {
                            OneActiveSw.Restart();
                        }
                        else
                        {
                            OneActiveSw.Start();
                        }
                        ManyActiveSw.Reset();
                        break;
                    default:
                        OneActiveSw.Reset();
                        ManyActiveSw.Start();
                        break;
                }
            }

            /// <summary>
            /// Builds a map from active detector id to the sources linked to it. Detectors that are
            /// active but have no sources get no entry, so Count is the number of groups with
            /// sources.
            /// </summary>
            private static IReadOnlyDictionary<int, List<SceneSourceConfig>> GetActiveSources(
                IEnumerable<DetectorState> detectors,
                IEnumerable<SceneSourceConfig> sources)
            {
                var result = new Dictionary<int, List<SceneSourceConfig>>();
                var active_detectors = new HashSet<int>(detectors.Where(x => x.IsActive).Select(x => x.Config.Id));

                foreach (var source in sources)
                {
                    // A source is filed under the first of its DetectorIds that is active, in list
                    // order. For example, with detectors [3,5] both active, the source goes under
                    // 3 only.
                    foreach (var detector_id in source.DetectorIds)
                    {
                        if (active_detectors.Contains(detector_id))
                        {
                            if (!result.TryGetValue(detector_id, out var source_list))
                            {
                                source_list = new List<SceneSourceConfig>();
                                result.Add(detector_id, source_list);
                            }

                            source_list.Add(source);

                            break;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Steps of the switching loop. The Prepare steps last a single pass, and the Showing steps
        /// repeat until an exit rule fires.
        /// </summary>
        private enum StateMachineSteps
        {
            Off,
            ChooseNextPlanTypeStep,
            PrepareToShowWideshotPlanStep,
            ShowingWideshotPlanStep,
            PrepareToShowClosePlanStep,
            ShowingClosePlanStep
        }

        /// <summary>
        /// Режим показа группового плана.
        /// </summary>
        private enum ShowWideshotMode
        {
            /// <summary> Ротация по группе. </summary>
            WideshotRotation,

            /// <summary>Переключаемся через группсорца и возвращаемся обратно на активный</summary>
            SwitchThroughWideshot,

            /// <summary>
            /// Показывать группсорц, если активен только один
            /// </summary>
            WideshotOnOneActive,

            /// <summary>
            /// Показывать группсорц, если активны все и не появился новый
            /// </summary>
            WideshotOnManyActive,
        }
    }
}
