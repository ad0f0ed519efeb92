/*
 * Request event that names an action sequence by config id and may carry player state params. The
 * brain looks the id up in the cached config and reads the current player state when the params
 * are null.
 */
using System;

using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.ActionSequences.Events
{
    public class ExecuteActionSequenceEvent : BaseLocalEvent
    {
        public int ActionConfigId { get; set; }
        public ActionStateParams ActionParams { get; set; }

        public ExecuteActionSequenceEvent(object sender, LocalEventType type, int action_config_id,
            ActionStateParams action_params, Guid? guid = null) :
            base(sender, type, guid)
        {
            ActionConfigId = action_config_id;
            ActionParams = action_params;
        }
    }
}
