/*
 * Builds a camera driver for a device config, choosing the driver class, its controller and the
 * request timeout from the protocol type. An invalid VISCA-family address or an unknown protocol
 * logs a warning and yields null. An exception thrown while constructing a driver or controller is
 * logged and also yields null. Two wrappers fix the state-update and keep-alive timeouts for their
 * callers.
 */
using System;
using Solrovan.Sys;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers;
using VisualRadioPlugin.Drivers.Canon;
using VisualRadioPlugin.Drivers.DataVideo;
using VisualRadioPlugin.Drivers.Emulation;
using VisualRadioPlugin.Drivers.Panasonic;
using VisualRadioPlugin.Drivers.PtzOptics;
using VisualRadioPlugin.Drivers.Sony;
using VisualRadioPlugin.Drivers.TeleView;
using VisualRadioPlugin.Drivers.Visca;
using VisualRadioPlugin.Drivers.ViscaJvc;
using VisualRadioPlugin.Utils;

namespace VisualRadioPlugin.BL.Components.Specific.Devices.Utils
{
	public static class DeviceDriverFactory
	{
		public static BaseCameraDriver Build(
			DeviceConfig config,
			TimeSpan update_state_timeout,
			TimeSpan keep_alive_timeout)
		{
			var debug_log = DebugLog.Implementation;
			try
			{
				switch (config.ProtocolType)
				{
					case CameraProtocolType.Visca:
					case CameraProtocolType.TeleView:
					case CameraProtocolType.DataVideo:
					case CameraProtocolType.Canon:
					case CameraProtocolType.PtzOptics:
						// The VISCA-family protocols share this address check: CameraId must lie
						// from 1 to CAMERA_MAX_ADDRESS inclusive, so for example 0 or a negative
						// id returns null.
						if (config.CameraId is <= 0 or > ViscaCameraDriver.CAMERA_MAX_ADDRESS)
						{
							PluginLog.LogWarning($"Invalid camera address: {config.CameraId}");
							return null;
						}
						if (config.ProtocolType == CameraProtocolType.Canon)
						{
							// Canon is the only case with a 6000 ms request timeout, and that
							// value is passed to both the driver and its SonyUdpController.
							return new CanonCameraDriver(
								config,
								debug_log,
								request_timeout_ms: 6000,
								update_state_timeout,
								keep_alive_timeout,
								controller: new SonyUdpController(config, request_timeout_ms: 6000, debug_log));
						}
						if (config.ProtocolType == CameraProtocolType.PtzOptics)
						{
							// PtzOptics gets its own VISCA controller over UDP, while the
							// remaining VISCA-family protocols share the TCP controller built
							// below.
							return new PtzOpticsCameraDriver(
								config,
								debug_log,
								request_timeout_ms: 1000,
								update_state_timeout,
								keep_alive_timeout,
								controller: new ViscaController(config, request_timeout_ms: 1000, debug_log, SocketProtocol.UDP));
						}
						// Reached only by DataVideo, TeleView and plain Visca, because Canon and
						// PtzOptics have already returned.
						var visca_controller = new ViscaController(config, request_timeout_ms: 1000, debug_log, SocketProtocol.TCP);
						if (config.ProtocolType == CameraProtocolType.DataVideo)
						{
							return new DataVideoCameraDriver(
								config,
								debug_log,
								request_timeout_ms: 1000,
								update_state_timeout,
								keep_alive_timeout,
								controller: visca_controller);
						}
						if (config.ProtocolType == CameraProtocolType.TeleView)
						{
							return new TeleViewCameraDriver(
								config,
								debug_log,
								request_timeout_ms: 1000,
								update_state_timeout,
								keep_alive_timeout,
								controller: visca_controller);
						}
						// Plain Visca ends here after the DataVideo and TeleView checks fail.
						return new ViscaCameraDriver(
							config,
							debug_log,
							request_timeout_ms: 1000,
							update_state_timeout,
							keep_alive_timeout,
							controller: visca_controller);
					case CameraProtocolType.Panasonic:
						return new PanasonicCameraDriver(
							config,
							debug_log,
							request_timeout_ms: 1000,
							update_state_timeout,
							keep_alive_timeout,
							controller: new PanasonicHttpController(config));
					case CameraProtocolType.ViscaJvc:
						return new ViscaJvcCameraDriver(
							config,
							debug_log,
							request_timeout_ms: 1000,
							update_state_timeout,
							keep_alive_timeout,
							controller: new ViscaJvcHttpController(config, debug_log, user_name: "jvc", password: "0000"));
					case CameraProtocolType.Emulation:
						return new EmulationCameraDriver(
							config,
							debug_log,
							request_timeout_ms: 1000,
							update_state_timeout,
							keep_alive_timeout);
					default:
						PluginLog.LogWarning($"Unknown type '{config.GetType()}' of config.");
						return null;
				}
			}
			catch (Exception ex)
			{
				// Covers exceptions thrown by any driver or controller constructor above.
				PluginLog.LogException(ex);
				return null;
			}
		}

		public static BaseCameraDriver BuildAndStartBrainCameraDriver(DeviceConfig device_config)
		{
			// Passes a zero state-update timeout and a five-second keep-alive timeout.
			var driver = Build(device_config, TimeSpan.Zero, TimeSpan.FromSeconds(5));
			// StartAsync is not awaited, so the driver is returned while starting may still be
			// running; a null driver from Build is returned without a start call.
			driver?.StartAsync();
			return driver;
		}

		public static BaseCameraDriver BuildViewModelCameraDriver(DeviceConfig device_config)
		{
			// The opposite timeout split from the brain driver: 2.5 seconds for state updates and
			// zero for keep-alive. The driver is returned without being started.
			return Build(device_config, TimeSpan.FromSeconds(2.5), TimeSpan.Zero);
		}
	}
}
