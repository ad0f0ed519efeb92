/*
 * Receives local events through OnLocalEvent and carries a name that identifies the subscriber.
 */
using System;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.Utils.EventManagers
{
    public interface ILocalEventSubscriber : IDisposable
    {
        string LocalSubscriberName { get; }
        
        void OnLocalEvent(ILocalEvent incoming);
    }
}
