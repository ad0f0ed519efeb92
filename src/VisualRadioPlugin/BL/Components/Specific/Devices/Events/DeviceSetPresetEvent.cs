/*
 * Local event that names a device and a preset and passes sender, type and guid on to the base.
 * Its description reads like "DeviceSetPresetEvent - 3:7".
 */
using System;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.Devices.Events
{
	public class DeviceSetPresetEvent : BaseLocalEvent
	{
		public int DeviceId { get; }
		public int PresetId { get; }

		public DeviceSetPresetEvent(object sender, LocalEventType type, Guid guid, int device_id, int preset_id) : base(sender, type, guid)
		{
			DeviceId = device_id;
			PresetId = preset_id;
		}

		public override string GetDescription() =>
			$"{nameof(DeviceSetPresetEvent)} - {DeviceId}:{PresetId}";
	}
}
