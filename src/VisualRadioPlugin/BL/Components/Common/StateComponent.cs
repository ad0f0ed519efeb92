/*
 * Holds the current scene state as a settable property, with no logic and no events.
 */
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Common
{
    public class StateComponent
    {
        public SceneState SceneState { get; set; }
    }
}
