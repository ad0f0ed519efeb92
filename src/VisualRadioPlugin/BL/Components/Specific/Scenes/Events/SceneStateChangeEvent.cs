/*
 * Reports that a named scene property has taken a new value, sending the name and an untyped value
 * to listeners through the local event system.
 */
using System;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.Scenes.Events
{
    public class SceneStateChangeEvent : BaseLocalEvent
    {
        public string PropName { get; } 
        public object Value { get; }

        public SceneStateChangeEvent(object sender, LocalEventType type, Guid guid, string prop_name, object value)
            : base(sender, type, guid)
        {
            PropName = prop_name;
            Value = value;
        }

        /// <summary>
        /// Property "Volume" with Value 5 gives "SceneStateChangeEvent - Volume:5"; a null Value
        /// prints as nothing after the colon.
        /// </summary>
        public override string GetDescription()
        {
            return $"{nameof(SceneStateChangeEvent)} - {PropName}:{Value}";
        }
    }
}
