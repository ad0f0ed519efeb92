/*
 * Carries one mixer action and its parameters through the local event manager, both as the request
 * and as the Done or Failed reply that reuses the request's Guid.
 */
using System;
using Newtonsoft.Json;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Events;

public class MixerActionEvent : BaseLocalEvent
{
    public MixerActionType Action { get; }
    public BaseMixerActionEventParams EventParams { get; }

    public MixerActionEvent(object sender, LocalEventType type, Guid guid, MixerActionType action, BaseMixerActionEventParams event_params) : base(sender, type, guid)
    {
        Action = action;
        EventParams = event_params;
    }

    public override string GetDescription()
    {
        // Serializes the concrete EventParams object, so any results stored in it also appear in
        // the description.
        return $"{nameof(MixerActionEvent)} - {Action}:{JsonConvert.SerializeObject(EventParams)}";
    }
}
