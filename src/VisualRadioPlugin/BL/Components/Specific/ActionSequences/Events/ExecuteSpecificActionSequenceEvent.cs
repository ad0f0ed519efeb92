/*
 * Request event carrying a whole action sequence config instead of an id, so the brain queues it
 * as given without a config lookup. Null params are later replaced with the current player state.
 */
using System;

using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.ActionSequences.Events
{
    public class ExecuteSpecificActionSequenceEvent : BaseLocalEvent
    {
        public ActionSequenceConfig Config { get; set; }
        public ActionStateParams ActionParams { get; set; }

        public ExecuteSpecificActionSequenceEvent(object sender, LocalEventType type, ActionSequenceConfig config,
            ActionStateParams action_params, Guid? guid = null) :
            base(sender, type, guid)
        {
            Config = config;
            ActionParams = action_params;
        }
    }
}
