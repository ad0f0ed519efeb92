/*
 * Queues batches of player action configs from callers, and a background loop started in the
 * constructor drains them every 500 ms into a pending list that only that loop touches. On each
 * tick it fires an ExecuteActionSequenceEvent for pending actions whose remaining trigger time is
 * below the interval. It then drops pending actions whose current element is not in the latest
 * playing snapshot, firing them first when their early completion type is Execute. Dispose cancels
 * the loop and waits up to a second for it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VisualRadioPlugin.BL.Components.Specific.ActionSequences.Events;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.PlayerActions
{
    public class PlayerActionExecutor : IDisposable
    {
        private class InboxItem
        {
            public IReadOnlyCollection<PlayerActionConfig> NewActions { get; }
            public IReadOnlyList<PlayerElem> PlayingElems { get; }

            public InboxItem(IReadOnlyCollection<PlayerActionConfig> new_actions, IReadOnlyList<PlayerElem> playing_elems)
            {
                NewActions = new_actions;
                PlayingElems = playing_elems;
            }
        }

        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly ILocalEventManager _eventManager;
        private const int PROCESS_INTERVAL_DELAY = 500;

        /// <summary>
        /// Lets caller threads hand batches to the processing loop without locking; the list and
        /// snapshot below belong to the loop alone.
        /// </summary>
        private readonly ConcurrentQueue<InboxItem> _inboxQueue = new ConcurrentQueue<InboxItem>();

        private readonly List<PlayerActionConfig> _waitingToStartActions = new List<PlayerActionConfig>();
        private IReadOnlyList<PlayerElem> _currentPlayingElems = new List<PlayerElem>();

        private bool _isDisposed;

        private readonly Task _processTask;

        public PlayerActionExecutor(ILocalEventManager event_manager)
        {
            _eventManager = event_manager;
            // Passing the token as well means the task never starts if cancellation comes before
            // it is scheduled.
            _processTask = Task.Run(
                function: () => Process(_cts.Token),
                cancellationToken: _cts.Token
            );
        }

        public void AddActions(IReadOnlyCollection<PlayerActionConfig> action_configs, IReadOnlyList<PlayerElem> current_playing_elems)
        {
            _inboxQueue.Enqueue(new InboxItem(action_configs, current_playing_elems));
        }

        /// <summary>
        /// Cancellation leaves as an OperationCanceledException from the check or from Delay,
        /// ending the task as canceled; any other exception in a tick is logged and the loop goes
        /// on.
        /// </summary>
        private async Task Process(CancellationToken token)
        {
            while (true)
            {
                if (token.IsCancellationRequested)
                    throw new OperationCanceledException(token);

                await Task.Delay(PROCESS_INTERVAL_DELAY, token);

                try
                {
                    // Triggered actions are handled before early completion, so an action due this
                    // tick still fires even if its element has stopped playing.
                    ProcessInboxQueue();
                    ProcessTriggeredAction();
                    ProcessEarlyCompletionActions();
                }
                catch (Exception ex)
                {
                    PluginLog.LogException(ex);
                }
            }
        }

        private void ProcessInboxQueue()
        {
            while (_inboxQueue.TryDequeue(out var item))
            {
                _waitingToStartActions.AddRange(item.NewActions);
                // Each item replaces the snapshot, so after draining only the newest batch's
                // playing elements remain while every batch's actions accumulate; a null snapshot
                // becomes empty, making all pending actions count as not playing.
                _currentPlayingElems = item.PlayingElems ?? new List<PlayerElem>();
            }
        }

        private void ProcessTriggeredAction()
        {
            // ToList fixes the selection before the loop removes from the source list. Actions
            // sharing a Config.Id fire once, using the first in list order; two pending for Id 7
            // with 100 and 300 ms left give one event and both are removed.
            var groups = _waitingToStartActions
                .Where(x => x.GetRemainedTimeToTrigger() < PROCESS_INTERVAL_DELAY)
                .ToList()
                .GroupBy(x => x.Config.Id);

            foreach (var group in groups)
            {
                FireExecuteActionSequenceEvent(group.First());

                foreach (var action in group)
                    _waitingToStartActions.Remove(action);
            }
        }

        private void ProcessEarlyCompletionActions()
        {
            // Iterates a copy because matching actions are removed from the list inside the loop.
            foreach (var action in _waitingToStartActions.ToList())
            {
                bool element_is_playing = _currentPlayingElems.Any(player_elem => PlayerElem.Comparer.Equals(player_elem, action.CurrentElem));
                
                if (!element_is_playing)
                {
                    if (action.Config.EarlyCompletionType == EarlyCompletionType.Execute) {
                        FireExecuteActionSequenceEvent(action);
                    }
                    _waitingToStartActions.Remove(action);
                }
            }
        }

        private void FireExecuteActionSequenceEvent(PlayerActionConfig action)
        {
            _eventManager.FireEvent(new ExecuteActionSequenceEvent(
                this,
                LocalEventType.Request,
                action.Config.ActionId,
                new ActionStateParams(action.CurrentElem, action.NextElem)
            ));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            if (disposing)
            {
                try
                {
                    _cts.Cancel();
                    // Waiting on a canceled task throws AggregateException, which is caught; the
                    // wait gives up after 1000 ms.
                    _processTask.Wait(1000);
                }
                catch (AggregateException) { }
                catch (OperationCanceledException) { }

                _cts.Dispose();
                _processTask.Dispose();
            }

            _isDisposed = true;
        }
    }
}
