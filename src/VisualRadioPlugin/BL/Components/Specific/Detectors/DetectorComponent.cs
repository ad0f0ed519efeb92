/*
 * Keeps one DetectorMicroBrain per detector config of the current scene and feeds external
 * detector states into them. A SceneChangedCommonEvent rebuilds the whole list, and each
 * ExternalDetectorsStateChangedEvent then updates the detectors whose plugin id it carries.
 */
using System.Collections.Generic;
using System.Linq;
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.BL.Components.Specific.Detectors.Events;
using VisualRadioPlugin.BL.Models.States.DetectorStates;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.Detectors
{
	public class DetectorComponent : BaseEventSubscriber
	{
		public override string LocalSubscriberName { get; } = nameof(DetectorComponent);

		/// <summary>
		/// Starts empty, so state events that arrive before the first scene change update nothing;
		/// each scene change replaces it, dropping the old brains and their states.
		/// </summary>
		private IReadOnlyList<DetectorMicroBrain> _detectors = new List<DetectorMicroBrain>();

		public DetectorComponent(ILocalEventManager event_manager) : base(event_manager)
		{
		}

		public override void OnLocalEvent(ILocalEvent incoming)
		{
			switch (incoming)
			{
				case SceneChangedCommonEvent evt:
					OnSceneChangedCommonEvent(evt);
					break;

				case ExternalDetectorsStateChangedEvent evt:
					OnExternalDetectorsStateChangedEvent(evt);
					break;
			}
		}

		private void OnSceneChangedCommonEvent(SceneChangedCommonEvent evt)
		{
			_detectors = evt
				.SceneFullConfig.DetectorConfigs
				.Select(x => new DetectorMicroBrain(x, evt.SceneFullConfig, evt.SceneState))
				.ToList();
		}

		private void OnExternalDetectorsStateChangedEvent(ExternalDetectorsStateChangedEvent evt)
		{
			// Only a null list stops here; an empty list just loops zero times.
			if (_detectors is not { } detectors)
				return;

			foreach (var detector in detectors)
			{
				// Detectors whose plugin id is absent from the event keep their previous
				// ExternalDeviceIsActive value.
				if (evt.DetectorStates.TryGetValue(detector.Config.SignalDetectorPluginId, out var state))
				{
					detector.ExternalDeviceIsActive = state;
				}
			}
		}
	}
}
