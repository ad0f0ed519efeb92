/*
 * Runs an async handler on the thread pool while dropping calls that overlap it. Only the call
 * that atomically moves the counter from 0 to 1 starts the handler, and the counter goes back to 0
 * when the handler ends.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace VisualRadioPlugin.Utils.Concurrent
{
    public class SingleActionBlock<T>
    {
        private readonly Func<T, Task> _handler;

        private int _counter;

        public SingleActionBlock(Func<T, Task> handler)
        {
            _handler = handler;
        }

        public bool TryInvoke(T arg)
        {
            int new_counter = Interlocked.Increment(ref _counter);

            // Concurrent callers see 2, 3 and so on and get false, so their argument is discarded
            // rather than queued.
            if (new_counter != 1)
            {
                return false;
            }

            _ = Task.Run(async () =>
            {
                try
                {
                    await _handler(arg);
                }
                finally
                {
                    // This is in finally so that a handler that throws still lets later calls
                    // through.
                    Interlocked.Exchange(ref _counter, 0);
                }
            });
            return true;
        }
    }
}
