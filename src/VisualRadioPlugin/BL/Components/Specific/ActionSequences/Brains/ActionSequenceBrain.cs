/*
 * Turns requests on the local event bus into running action sequences. A request can name a
 * sequence by config id, pass a config directly, or pick a hotkey fast-action slot. Each resolves
 * to a config that is posted to one ActionBlock queue. The queue handler fills in player state
 * when no params were given, expands the config's simple actions into event sequences and starts a
 * LocalEventSequenceExecutor. Running executors sit in a locked list until their status turns
 * terminal or the brain is disposed; they are then unsubscribed and disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks.Dataflow;

using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.ActionSequences.Events;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer;
using VisualRadioPlugin.BL.Components.Specific.HotKeyActions.Events;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using VisualRadioPlugin.Utils.EventManagers.Sequences;

namespace VisualRadioPlugin.BL.Components.Specific.ActionSequences.Brains
{
    public class ActionSequenceBrain : BaseEventSubscriber
    {
        public override string LocalSubscriberName => nameof(ActionSequenceBrain);

        private readonly ExternalListenerComponent _externalListenerComponent;

        /// <summary>
        /// Built with default options, so queued items reach ExecuteActionSequence one at a time,
        /// in the order they were posted.
        /// </summary>
        private readonly ActionBlock<IncomeQueueItem> _executeEventQueue;

        private readonly ConfigRepository _configRepository;

        /// <summary>
        /// Executors that have started and not yet finished; the status handler and Dispose also
        /// touch this list, so every access takes _eventExecutorsLock.
        /// </summary>
        private readonly List<LocalEventSequenceExecutor> _eventExecutors = new List<LocalEventSequenceExecutor>();
        private readonly object _eventExecutorsLock = new object();

        public ActionSequenceBrain(ILocalEventManager event_manager, ConfigRepository config_repository,
            ExternalListenerComponent external_listener_component) : base(event_manager)
        {
            _externalListenerComponent = external_listener_component;
            _configRepository          = config_repository;
            _executeEventQueue         = new ActionBlock<IncomeQueueItem>(ExecuteActionSequence);
        }

        public override void OnLocalEvent(ILocalEvent incoming)
        {
            // Without the action manager license all three request kinds are ignored.
            if (!VisualRadioPluginLicenseChecker.HasActionManagerLicense)
                return;
            
            if (incoming is ExecuteActionSequenceEvent execute_action_sequence_event)
            {
                if (incoming.Type != LocalEventType.Request)
                    return;

                var action_config_id = execute_action_sequence_event.ActionConfigId;
                // An id not found in the cached config, or a missing cached config, is logged as a
                // warning and nothing is queued.
                var action_config    = _configRepository.CachedConfig?.ActionSequences?.FirstOrDefault(x => x.Id == action_config_id);
                if (action_config == null)
                {
                    PluginLog.LogWarning($"Failed to execute ActionSequence: config not found. Id={action_config_id}");
                    return;
                }

                var action_params = execute_action_sequence_event.ActionParams;
                _executeEventQueue.Post(new IncomeQueueItem(action_config, action_params));
                return;
            }

            if (incoming is ExecuteSpecificActionSequenceEvent execute_specific_action_sequence_event)
            {
                if (incoming.Type != LocalEventType.Request)
                    return;

                var action_config = execute_specific_action_sequence_event.Config;
                var action_params = execute_specific_action_sequence_event.ActionParams;

                _executeEventQueue.Post(new IncomeQueueItem(action_config, action_params));
                return;
            }

            if (incoming is HotKeyFastActionEvent hotkey_fast_action_event)
            {
                if (incoming.Type != LocalEventType.Request)
                    return;

                // FastActionIndex is one-based: index 1 skips 0 items and takes the first
                // main-screen sequence, and index 3 skips 2. An index past the end yields null and
                // the hotkey does nothing.
                var fast_action_index = hotkey_fast_action_event.FastActionIndex - 1;
                var action_sequence_config = _configRepository.CachedConfig?.ActionSequences
                    .Where(x => x.ShowOnMainScreen)
                    .Skip(fast_action_index)
                    .FirstOrDefault();

                if (action_sequence_config == null)
                    return;

                // Null params make the queue handler read the current player state when the item
                // runs.
                _executeEventQueue.Post(new IncomeQueueItem(action_sequence_config, null));
                return;
            }
        }

        private void ExecuteActionSequence(IncomeQueueItem queue_item)
        {
            try
            {
                // Params are filled only when the caller gave none, and they are read at execution
                // time rather than at request time.
                if (queue_item.ActionParams == null)
                {
                    queue_item.ActionParams = TryGetPlayerCurrentStateParams();
                }

                // Each simple action may build zero or more event sequences. They are flattened,
                // in order, into one list for a single executor, using the mixers from the cached
                // config.
                var event_sequences = queue_item.Config.SimpleActions
                    .SelectMany(x =>
                        SimpleActionEventFactory.BuildSimpleAction(x, queue_item.ActionParams,
                            _configRepository.CachedConfig.Mixers))
                    .ToList();

                // If no sequences are built, no executor is started and nothing is logged.
                if (!event_sequences.Any())
                    return;

                // Param carries the config so the status handler can log its name and id when the
                // sequence ends.
                var event_executor =
                    new LocalEventSequenceExecutor(event_sequences, EventManager)
                    {
                        Param = queue_item.Config
                    };

                PluginLog.LogDebug($"ActionSequence '{queue_item.Config.Name}' (id {queue_item.Config.Id}) started");
                // Subscribing before Start ensures a terminal status reached during start still
                // removes and disposes the executor.
                event_executor.PropertyChanged += SequenceExecutorOnStatusChanges;

                lock (_eventExecutorsLock)
                {
                    _eventExecutors.Add(event_executor);
                }
                event_executor.Start();
            }
            catch (Exception e)
            {
                PluginLog.LogException(e);
            }
        }

        /// <summary>
        /// Returns empty params, never null, when no player tracker is reachable. NextElem is
        /// looked up only when an element is playing.
        /// </summary>
        private ActionStateParams TryGetPlayerCurrentStateParams()
        {
            var state_params = new ActionStateParams();
            var player_tracker = _externalListenerComponent?.PlayerActionExecutor?.PlayerQueueTracker;
            if (player_tracker == null)
                return state_params;

            state_params.CurrentElem = player_tracker.GetFirstPlayingElem();
            if (state_params.CurrentElem != null)
            {
                state_params.NextElem = player_tracker.FindNextElem(state_params.CurrentElem);
            }

            return state_params;
        }

        /// <summary>
        /// Acts only on Status changes that reach Done, Failed, Canceled or Timeout; other statuses
        /// leave the executor running and listed.
        /// </summary>
        private void SequenceExecutorOnStatusChanges(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != nameof(LocalEventSequenceExecutor.Status))
                return;

            if (!(sender is LocalEventSequenceExecutor sequence_executor))
                return;

            if (sequence_executor.Status != EventSequenceStatus.Done &&
                sequence_executor.Status != EventSequenceStatus.Failed &&
                sequence_executor.Status != EventSequenceStatus.Canceled &&
                sequence_executor.Status != EventSequenceStatus.Timeout)
            {
                return;
            }

            lock (_eventExecutorsLock)
            {
                _eventExecutors.Remove(sequence_executor);
            }

            if (sequence_executor.Param is ActionSequenceConfig action_sequence_config)
            {
                PluginLog.LogDebug(
                    $"ActionSequence '{action_sequence_config.Name}' (id {action_sequence_config.Id}) ended with status '{sequence_executor.Status}'");
            }

            // Once removed from the list, the executor is released here by detaching this handler
            // and disposing it.
            sequence_executor.PropertyChanged -= SequenceExecutorOnStatusChanges;
            sequence_executor.Dispose();
        }

        /// <summary>
        /// Base disposal always runs first; executor cleanup happens only when disposing is true.
        /// ToList copies the list so entries can be removed while iterating.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
                return;

            lock (_eventExecutorsLock)
            {
                foreach (var executor in _eventExecutors.ToList())
                {
                    _eventExecutors.Remove(executor);
                    executor.PropertyChanged -= SequenceExecutorOnStatusChanges;
                    executor.Dispose();
                }
            }
        }

        /// <summary>
        /// Pairs a config with optional params; ActionParams is settable so the queue handler can
        /// fill it in when null.
        /// </summary>
        private class IncomeQueueItem
        {
            public ActionSequenceConfig Config { get; set; }
            public ActionStateParams ActionParams { get; set; }

            public IncomeQueueItem(ActionSequenceConfig config, ActionStateParams action_params)
            {
                Config = config;
                ActionParams = action_params;
            }
        }
    }
}
