/*
 * Delivers local events to subscribers in the background. FireEvent queues each event on a
 * dataflow ActionBlock, which hands it to ProcessEvent together with the subscriber list that is
 * current when the event is dequeued. Subscribe and Unsubscribe replace that list with a new copy
 * under a lock, so each delivery pass iterates an unchanging snapshot. Dispose only stops new
 * events from being queued; events already posted are still delivered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks.Dataflow;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.Utils.EventManagers
{
    public class LocalEventManager : ILocalEventManager, IDisposable
    {
        private bool _disposed = false;
        
        /// <summary>
        /// Время в мс, в течении которого будут подписчики будут обрабатывать событие и после будут получен warning
        /// </summary>
        private const int MAX_EVENT_PROCESS_TIME_MS = 200;
        
        /// <summary>
        /// The list is copy-on-write: it is never modified in place, only swapped. Readers
        /// therefore need no lock, and the lock only keeps two concurrent edits from overwriting
        /// one another.
        /// </summary>
        private IReadOnlyList<ILocalEventSubscriber> _subscribers = new List<ILocalEventSubscriber> {};
        private readonly object _subscribersEditLock = new object();

        private readonly ActionBlock<ILocalEvent> _eventBuilderProcessQueue;

        public LocalEventManager()
        {
            // With the block's default options, events are handled one at a time in posting order.
            // _subscribers is read when each event is handled, not when it is posted.
            _eventBuilderProcessQueue = new ActionBlock<ILocalEvent>(evt => ProcessEvent(evt, _subscribers));
        }

        /// <inheritdoc cref="ILocalEventManager.Subscribe"/>
        public void Subscribe(ILocalEventSubscriber subscriber)
        {
            lock (_subscribersEditLock)
            {
                _subscribers = new List<ILocalEventSubscriber>(_subscribers) { subscriber };
            }
        }

        /// <inheritdoc cref="ILocalEventManager.Unsubscribe"/>
        public void Unsubscribe(ILocalEventSubscriber subscriber)
        {
            lock (_subscribersEditLock)
            {
                // Removes every entry equal to the subscriber, so one registered twice through
                // Subscribe is removed completely.
                _subscribers = _subscribers.Where(s => s != subscriber).ToList();
            }
        }

        public void FireEvent(ILocalEvent evt)
        {
            if (_disposed) return;
            
            _eventBuilderProcessQueue.Post(evt);
        }

        private static void ProcessEvent(ILocalEvent evt, IEnumerable<ILocalEventSubscriber> subscribers)
        {
            foreach (var subscriber in subscribers)
            {
                var stopwatch = Stopwatch.StartNew();
                
                // A throwing subscriber is logged and the loop goes on to the next one. Its time
                // still counts toward the slow-handler warning.
                try
                {
                    subscriber.OnLocalEvent(evt);
                }
                catch (Exception exc)
                {
                    PluginLog.LogException(exc);
                }

                if (stopwatch.ElapsedMilliseconds > MAX_EVENT_PROCESS_TIME_MS)
                {
                    PluginLog.LogWarning($"LocalEventManager process event timeout ({stopwatch.ElapsedMilliseconds}ms)" +
                                         $" - event: {evt.GetType().Name}, subscriber: {subscriber.LocalSubscriberName}");
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;

            _disposed = true;
        }
    }
}
