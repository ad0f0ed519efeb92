/*
 * Base for local events that holds a sender, an event type and an identifying Guid. When no Guid
 * is passed, a new one is generated, so each event gets its own id by default. GetDescription
 * returns null unless a derived event overrides it.
 */
using System;

namespace VisualRadioPlugin.Utils.EventManagers.Events
{
    public abstract class BaseLocalEvent : ILocalEvent
    {
        public Guid Guid { get; }
        public object Sender { get; set; }
        public LocalEventType Type { get; }

        public virtual string GetDescription() => null;

        protected BaseLocalEvent(object sender, LocalEventType type, Guid? guid = null)
        {
            Guid = guid ?? Guid.NewGuid();
            Sender = sender;
            Type = type;
        }
    }
}
