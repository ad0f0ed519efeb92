/*
 * Fires a queue of local events one at a time through the event manager, moving on only after a
 * matching reply arrives. A one-shot 5-second timer marks the sequence as timed out if a reply is
 * late. Replies come in through OnLocalEvent, which matches them by Guid and type. The handoff
 * then runs on the thread pool under a lock, so each awaited event is consumed at most once.
 * Status changes raise PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Timers;
using System;
using System.Threading.Tasks;
using CommonUtils.Annotations;
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.Utils.EventManagers.Events;
using Timer = System.Timers.Timer;

namespace VisualRadioPlugin.Utils.EventManagers.Sequences
{
	public class LocalEventSequenceExecutor : BaseEventSubscriber, INotifyPropertyChanged
	{
        /// <summary>
        /// Maps a request type to the reply type that completes it, for requests not answered by
        /// their own type.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, Type> _requestEventCustomTypeMap = new Dictionary<Type, Type>
        {
            { typeof(ChangeSceneRequestCommonEvent), typeof(SceneChangedCommonEvent) },
        };

        private const int TIMEOUT_MS = 5000;

		public override string LocalSubscriberName { get; } = $"EventSequence_{Guid.NewGuid()}";

		private readonly Queue<ILocalEvent> _sequence;

		/// <summary>
		/// The field is volatile because OnLocalEvent reads it without the lock on the publisher's
		/// thread.
		/// </summary>
		private volatile ILocalEvent _waitingEvent;

		private EventSequenceStatus _status;

		/// <summary>
		/// The timer is one-shot (AutoReset is false) and is restarted for each fired event.
		/// </summary>
		private readonly Timer _timeoutTimer = new Timer(TIMEOUT_MS);

		public EventSequenceStatus Status
		{
			get => _status;
			private set
			{
				if(_status == value)
				{
					return;
				}

				_status = value;
				OnPropertyChanged();
			}
		}

		public object Param { get; set; }

		private readonly object _processIncomeLocalEventLock = new();

		public LocalEventSequenceExecutor(IEnumerable<ILocalEvent> sequence, ILocalEventManager event_manager) : base(event_manager)
		{
			_sequence = new Queue<ILocalEvent>(sequence);
			_timeoutTimer.AutoReset = false;
			_timeoutTimer.Elapsed += OnTimeoutTimerElapsed;
		}

		/// <summary>
		/// This runs on a timer thread. The Timeout status makes the next incoming event
		/// unsubscribe the executor.
		/// </summary>
		private void OnTimeoutTimerElapsed(object sender, ElapsedEventArgs e)
		{
			Status = EventSequenceStatus.Timeout;
			PluginLog.LogWarning($"Event Sequence ended by timeout. Waiting event type: {_waitingEvent?.Type}");
		}

		public void Start()
		{
			if(Status != EventSequenceStatus.Waiting)
			{
				return;
			}

			// The status is checked again under the lock so that two concurrent Start calls cannot
			// both launch ProcessQueue. Writing the field directly raises no PropertyChanged for
			// InProgress.
			lock(_processIncomeLocalEventLock)
			{
				if(Status != EventSequenceStatus.Waiting)
				{
					return;
				}

				_status = EventSequenceStatus.InProgress;
				Task.Run(ProcessQueue);
            }
		}

		public void Cancel()
		{
			// Cancelling does not interrupt a pending step. The executor leaves the manager lazily
			// on the next event it receives.
			Status = EventSequenceStatus.Canceled;
		}

		public override void OnLocalEvent(ILocalEvent incoming_event)
		{
			if(Status != EventSequenceStatus.InProgress)
			{
				EventManager.Unsubscribe(this);
				return;
			}

			// Skips echoes of its own fired events, and skips every request.
			if(incoming_event.Sender == this || incoming_event.Type == LocalEventType.Request)
			{
				return;
			}

			// Takes a snapshot so that the check and the handoff both use the same awaited event.
			var waiting_event = _waitingEvent;

			if(waiting_event == null)
			{
				return;
			}

			if(!CheckEvent(incoming_event, waiting_event))
			{
				return;
			}

			_ = Task.Run(() => ProcessIncomeLocalEvent(incoming_event, waiting_event));
		}

		private static bool CheckEvent(ILocalEvent incoming_event, ILocalEvent waiting_event)
		{
			// For example, a waiting ChangeSceneRequestCommonEvent with Guid G accepts only a
			// SceneChangedCommonEvent with Guid G. Other types need an exactly equal runtime type.
			if(incoming_event.Guid != waiting_event.Guid)
			{
				return false;
			}

			var waiting_event_type = waiting_event.GetType();

			if(!_requestEventCustomTypeMap.ContainsKey(waiting_event_type))
			{
				return incoming_event.GetType() == waiting_event_type;
			}

			var required_event_type = _requestEventCustomTypeMap[waiting_event_type];
			return incoming_event.GetType() == required_event_type;
		}

		private void ProcessIncomeLocalEvent(ILocalEvent incoming_event, ILocalEvent waiting_event)
		{
            lock (_processIncomeLocalEventLock)
            {
                // Two matching replies can both pass OnLocalEvent. The first one clears
                // _waitingEvent, so the second returns here.
                if (waiting_event != _waitingEvent || !CheckEvent(incoming_event, waiting_event))
                {
                    return;
                }

                _waitingEvent = null;
                _timeoutTimer.Stop();

                // A Failed reply ends the sequence, and the remaining queued events are never
                // fired.
                if (incoming_event.Type == LocalEventType.Failed)
                {
                    Status = EventSequenceStatus.Failed;
                    return;
                }

                _ = Task.Run(ProcessQueue);
			}
		}

		private void ProcessQueue()
		{
			// An empty queue, including an empty initial sequence, ends as Done.
			if(_sequence.Count == 0)
			{
				Status = EventSequenceStatus.Done;
				_timeoutTimer.Stop();
				return;
			}

			var command = _sequence.Dequeue();
			// Sender lets OnLocalEvent ignore this event's echo. _waitingEvent is set before
			// FireEvent so that a reply delivered synchronously can still match.
			command.Sender = this;

			var description = command.GetDescription();

			if(!string.IsNullOrEmpty(description))
			{
				PluginLog.LogDebug(description);
			}

			_waitingEvent = command;
			EventManager.FireEvent(command);
			_timeoutTimer.Start();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if(!disposing)
			{
				return;
			}

			// The field is written directly, so Disposed raises no PropertyChanged.
			_status = EventSequenceStatus.Disposed;
			_timeoutTimer.Dispose();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string property_name = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
		}
	}
}
