/*
 * Owns a DevicesBrain built from the event manager and config repository, exposes it as Brain, and
 * disposes it along with the component.
 */
using System;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.Devices.Brains;
using VisualRadioPlugin.Utils.EventManagers;

namespace VisualRadioPlugin.BL.Components.Specific.Devices
{
	public class DevicesComponent : IDisposable
	{
		public DevicesBrain Brain { get; }

		public DevicesComponent(ILocalEventManager event_manager, ConfigRepository config_repository)
		{
			Brain = new DevicesBrain(event_manager, config_repository);
		}

		public void Dispose()
		{
			Brain?.Dispose();
		}
	}
}
