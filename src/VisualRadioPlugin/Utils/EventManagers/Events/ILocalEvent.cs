/*
 * Describes a local event by its identifier, a settable sender, a type and a readable description.
 */
using System;

namespace VisualRadioPlugin.Utils.EventManagers.Events
{
    public interface ILocalEvent
    {
        Guid Guid { get; }
        object Sender { get; set; }
        
        LocalEventType Type { get; }
        string GetDescription();
    }
}
