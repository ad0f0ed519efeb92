/*
 * Base for local event subscribers that ties registration to the object's lifetime. The
 * constructor subscribes the instance to the given event manager, and Dispose unsubscribes it.
 * Derived classes supply only the subscriber name and the event handler.
 */
using System;

namespace VisualRadioPlugin.Utils.EventManagers
{
    public abstract class BaseEventSubscriber : ILocalEventSubscriber, IDisposable
    {
        protected readonly ILocalEventManager EventManager;

        public abstract string LocalSubscriberName { get; }

        public BaseEventSubscriber(ILocalEventManager event_manager)
        {
            EventManager = event_manager;

            EventManager.Subscribe(this);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;

            EventManager.Unsubscribe(this);
        }
        
        public abstract void OnLocalEvent(Events.ILocalEvent incoming);
    }
}
