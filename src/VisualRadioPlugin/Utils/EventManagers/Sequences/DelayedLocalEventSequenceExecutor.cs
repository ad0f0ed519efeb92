/*
 * Starts a LocalEventSequenceExecutor on a background task after an optional delay.
 * StopByEarlyCompletion cuts only the delay short, and the EarlyCompletionType then decides
 * whether the sequence starts at once or is skipped. Dispose cancels both token sources, disposes
 * the inner executor and waits up to two seconds for the run task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;

namespace VisualRadioPlugin.Utils.EventManagers.Sequences
{
	public class DelayedLocalEventSequenceExecutor : IDisposable
	{
		private readonly LocalEventSequenceExecutor _sequenceExecutor;

        private readonly EarlyCompletionType _earlyCompletion;

        public Task RunTask { get; private set; }

        /// <summary>
        /// This source cancels only the wait, not the run.
        /// </summary>
        private readonly CancellationTokenSource _delayCts = new();

        /// <summary>
        /// This source cancels the whole run, both before Task.Run starts the delegate and at the
        /// check just before Start.
        /// </summary>
        private readonly CancellationTokenSource _executeCts = new();

        public DelayedLocalEventSequenceExecutor(LocalEventSequenceExecutor sequence_executor, EarlyCompletionType early_completion)
        {
            _sequenceExecutor = sequence_executor;
            _earlyCompletion = early_completion;
        }

		public void RunSequence(int delay_ms)
		{
			RunTask = Task.Run(async () =>
			{
				// A zero or negative delay skips the wait and starts the sequence immediately.
				if (delay_ms > 0)
				{
					try
					{
						await Task.Delay(delay_ms, _delayCts.Token);
					}
					catch (TaskCanceledException)
					{
                        // With any other completion type, cancelling the delay falls through and
                        // starts the sequence right away.
                        if (_earlyCompletion == EarlyCompletionType.NotExecute)
                        {
                            return;
                        }
                    }
                }

                // Dispose also cancels the delay, so this check keeps a disposed wrapper from
                // starting the sequence.
                if (_executeCts.IsCancellationRequested)
                {
                    return;
                }

                _sequenceExecutor.Start();
			}, _executeCts.Token);
        }

        public void StopByEarlyCompletion()
        {
            _delayCts.Cancel();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

			try
			{
				_delayCts.Cancel();
				_executeCts.Cancel();
                _sequenceExecutor?.Dispose();
                // Wait reports a canceled or faulted run task by throwing AggregateException,
                // which is swallowed below.
                RunTask?.Wait(2000);
            }
			catch (AggregateException) { }
			catch (OperationCanceledException) { }

            RunTask?.Dispose();
		}
    }
}
