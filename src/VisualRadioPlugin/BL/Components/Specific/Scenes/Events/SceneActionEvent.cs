/*
 * Carries a requested scene action and an optional untyped parameter through the local event
 * system for a handler to carry out.
 */
using System;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.Scenes.Events
{
    public class SceneActionEvent : BaseLocalEvent
    {
        public SceneRequestActionType Action { get; }
        public object Param { get; }

        public SceneActionEvent(object sender, LocalEventType type, Guid guid, SceneRequestActionType action, object param = null)
            : base(sender, type, guid)
        {
            Action = action;
            Param = param;
        }

        /// <summary>
        /// An int argument binds here rather than to the object overload; the id is boxed into
        /// Param, so handlers unbox it back to int.
        /// </summary>
        public SceneActionEvent(object sender, LocalEventType type, Guid guid, SceneRequestActionType action, int scene_source_id)
            : base(sender, type, guid)
        {
            Action = action;
            Param = scene_source_id;
        }
    }
}
