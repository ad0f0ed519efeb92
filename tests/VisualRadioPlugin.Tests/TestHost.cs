/*
 * Base class for the tests. Each test instance gets its own temp folder, which is assigned to the
 * static ConfigurationImpl.SystemPath and deleted on Dispose. The assembly attribute turns off
 * parallel test runs, because that static path is shared and concurrent tests would overwrite it.
 * It also provides a bounded wait and a reflection helper for calling non-public methods.
 * EventRecorder subscribes to an event manager when it is constructed, queues every event it
 * receives, and lets WaitFor and Saw take events until one matches.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Solrovan.SolrovanEnvironment;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VisualRadioPlugin.Tests
{
    /// <summary>Plays the host's part for one test: a fresh temp folder as the host's system path.</summary>
    public abstract class TestHost : IDisposable
    {
        protected readonly string SystemPath;

        protected TestHost()
        {
            // The "N" format gives 32 hex digits with no dashes, so each test instance gets a
            // distinct folder name.
            SystemPath = Path.Combine(Path.GetTempPath(), "vrp-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SystemPath);
            ConfigurationImpl.SystemPath = SystemPath;
        }

        public virtual void Dispose()
        {
            // Only IOException is ignored, such as a file still held open; other failures still
            // surface from teardown.
            try { Directory.Delete(SystemPath, true); } catch (IOException) { }
        }

        /// <summary>Waits, a bounded time, for a state that the code reaches on its own threads.</summary>
        protected static bool Eventually(Func<bool> condition, int timeout_ms = 5000)
        {
            // SpinUntil returns false on timeout rather than throwing, so callers have to assert
            // on the result.
            return SpinWait.SpinUntil(condition, timeout_ms);
        }

        /// <summary>Calls a private member, as the code behind a licence gate is reached.</summary>
        protected static object CallPrivate(object target, string name, params object[] args)
        {
            // GetMethods on a derived type does not return private members declared on its base
            // types, so each type up the chain is searched with DeclaredOnly.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                // The match is by name and argument count only; the first overload with that count
                // wins, whatever its parameter types.
                var method = type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                                 .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                if (method != null)
                    return method.Invoke(target, args);
            }
            throw new MissingMethodException(target.GetType().Name, name);
        }
    }

    /// <summary>A subscriber of the plug-in's bus that keeps what it sees and waits for what a test expects.</summary>
    public class EventRecorder : ILocalEventSubscriber
    {
        /// <summary>
        /// _events is consumed by WaitFor, while All keeps every event ever received, including
        /// ones that were taken and skipped.
        /// </summary>
        private readonly BlockingCollection<ILocalEvent> _events = new BlockingCollection<ILocalEvent>();
        public readonly ConcurrentQueue<ILocalEvent> All = new ConcurrentQueue<ILocalEvent>();

        public string LocalSubscriberName => nameof(EventRecorder);

        public void Dispose()
        {
        }

        public EventRecorder(ILocalEventManager event_manager)
        {
            // Dispose does nothing, so the recorder stays subscribed unless a test calls
            // Unsubscribe itself.
            event_manager.Subscribe(this);
        }

        public void OnLocalEvent(ILocalEvent incoming)
        {
            All.Enqueue(incoming);
            _events.Add(incoming);
        }

        public T WaitFor<T>(Func<T, bool> match = null, int timeout_ms = 5000) where T : class, ILocalEvent
        {
            // The deadline is fixed once, so skipping events that do not match never extends the
            // total wait.
            var deadline = DateTime.UtcNow.AddMilliseconds(timeout_ms);
            while (true)
            {
                var left = deadline - DateTime.UtcNow;
                // Each event taken is removed from _events even when it does not match, so a later
                // WaitFor cannot see it; it is still in All.
                if (left <= TimeSpan.Zero || !_events.TryTake(out var evt, left))
                    throw new TimeoutException($"No {typeof(T).Name} within {timeout_ms} ms");
                if (evt is T typed && (match == null || match(typed)))
                    return typed;
            }
        }

        public bool Saw<T>(Func<T, bool> match = null, int timeout_ms = 500) where T : class, ILocalEvent
        {
            // Saw consumes a matching event just as WaitFor does, and turns a timeout into false.
            try { WaitFor(match, timeout_ms); return true; }
            catch (TimeoutException) { return false; }
        }
    }
}
