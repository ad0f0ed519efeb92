/*
 * Wraps a snapshot of external detector states, keyed by string, in a local event that always has
 * type Done and null as the base's third argument.
 */
using System.Collections.Generic;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.Detectors.Events
{
	public class ExternalDetectorsStateChangedEvent : BaseLocalEvent
	{
		public IReadOnlyDictionary<string, bool> DetectorStates { get; }

		public ExternalDetectorsStateChangedEvent(object sender, IReadOnlyDictionary<string, bool> detector_states) : base(sender, LocalEventType.Done, null)
		{
			DetectorStates = detector_states;
		}
	}
}
