/*
 * Defines a disposable hub where subscribers register and unregister, and through which local
 * events are fired.
 */
using System;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.Utils.EventManagers {
    public interface ILocalEventManager : IDisposable {
        void Subscribe(ILocalEventSubscriber subscriber);
        void Unsubscribe(ILocalEventSubscriber subscriber);
        void FireEvent(ILocalEvent evt);
    }
}
