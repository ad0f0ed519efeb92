/*
 * Picks the preset type for a device config by protocol: Panasonic gets PanasonicCameraPreset, and
 * every other listed protocol, including ViscaJvc and Emulation, shares ViscaCameraPreset. An
 * unlisted protocol logs a warning naming the protocol value and returns null, so callers must
 * handle a missing preset.
 */
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers;
using VisualRadioPlugin.Drivers.Panasonic;
using VisualRadioPlugin.Drivers.Visca;
using VisualRadioPlugin.Utils;

namespace VisualRadioPlugin.BL.Components.Specific.Devices.Utils
{
	public static class DevicePresetFactory
	{
		public static BaseCameraPreset Build(DeviceConfig config)
		{
			switch (config.ProtocolType)
			{
				case CameraProtocolType.Visca:
				case CameraProtocolType.ViscaJvc:
				case CameraProtocolType.Emulation:
				case CameraProtocolType.TeleView:
				case CameraProtocolType.DataVideo:
				case CameraProtocolType.Canon:
				case CameraProtocolType.PtzOptics:
					return new ViscaCameraPreset();

				case CameraProtocolType.Panasonic:
					return new PanasonicCameraPreset();

				default:
					PluginLog.LogWarning($"Unknown type '{config.ProtocolType}' of config.");
					return null;
			}
		}
	}
}
