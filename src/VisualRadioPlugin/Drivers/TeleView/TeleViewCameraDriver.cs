/*
 * Adapts the Visca driver to TeleView cameras. It reads gain from a TeleView-specific inquiry
 * reply, maps shutter and iris codes to display text, and applies presets in its own order.
 * Applying a preset copies the speeds into State and then sends pan/tilt and zoom, and a failure
 * there aborts the whole operation. After that it sets focus mode, exposure, white balance and,
 * for manual focus, the focus position. Failures in these later steps are collected and reported
 * together at the end.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommonUtils.Exceptions;
using Solrovan.Sys;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers.Visca;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.Drivers.TeleView
{
	/// <summary>
	/// Драйвер для камер TELEVIEW
	/// </summary>
	public class TeleViewCameraDriver : ViscaCameraDriver
	{
		public override string ProtocolInfo => Resources.TeleViewProtocolInfo;

		public TeleViewCameraDriver(DeviceConfig config, IDebugLog logger, int request_timeout_ms, TimeSpan update_state_timeout, TimeSpan keep_alive_timeout, ICameraController<ViscaPacket, ViscaPacket> controller)
			: base(config, logger, request_timeout_ms, update_state_timeout, keep_alive_timeout, controller)
		{

		}

		protected override int? GetGainValue(ViscaPacket result)
		{
			// The reply must be exactly four bytes long, and the gain is the byte at index 2. A
			// null reply or null Bytes makes the comparison false, so the result is null.
			return result?.Bytes?.Count == 4
				? (int)result.Bytes[2]
 				: (int?)null;
		}

		protected override ViscaPacket PrepareGetGainValuePacket()
			=> TeleViewPacketHelper.PrepareGetGainValuePacket();

		/// <summary>
		/// Codes 0 to 16 map to shutter speeds, for example 8 gives "1/250". Any other code gives
		/// NOT_APPLICABLE.
		/// </summary>
		protected override string ShutterValueToString(int value)
			=> value switch
			{
				0 => "1/25",
				1 => "1/30",
				2 => "1/50",
				3 => "1/60",
				4 => "1/90",
				5 => "1/100",
				6 => "1/120",
				7 => "1/180",
				8 => "1/250",
				9 => "1/350",
				10 => "1/500",
				11 => "1/1000",
				12 => "1/2000",
				13 => "1/3000",
				14 => "1/4000",
				15 => "1/6000",
				16 => "1/10000",
				_ => CameraState.NOT_APPLICABLE
			};

		/// <summary>
		/// Code 0 means closed, and codes 1 to 12 map to f-numbers from F11.0 down to F1.8. Any
		/// other code gives NOT_APPLICABLE.
		/// </summary>
		protected override string IrisValueToString(int value)
			=> value switch
			{
				00 => "Close",
				01 => "F11.0",
				02 => "F9.6",
				03 => "F8.0",
				04 => "F6.8",
				05 => "F5.6",
				06 => "F4.8",
				07 => "F4.0",
				08 => "F3.4",
				09 => "F2.8",
				10 => "F2.4",
				11 => "F2.0",
				12 => "F1.8",
				_ => CameraState.NOT_APPLICABLE
			};

		protected override async Task ExecuteApplyPresetAsync(BaseCameraPreset base_preset, CancellationToken token)
		{
			// The cast throws InvalidCastException for any other preset type, before State is
			// touched or anything is sent.
			var preset = (ViscaCameraPreset) base_preset;

			// The speeds are stored before any packet is sent, so they stay changed even if every
			// send below fails.
			State.PanSpeed = preset.PanSpeed;
			State.TiltSpeed = preset.TiltSpeed;
			State.ZoomSpeed = preset.ZoomSpeed;
			State.FocusSpeed = preset.FocusSpeed;

			ViscaPacket request;

			// Pan/tilt and zoom are required. If either fails, the method throws here and none of
			// the later settings are attempted.
			try
			{
				request = PrepareSetPanTiltPacket(preset);
				await _controller.SendAsync(request, token);

				request = ViscaPacketHelper.PrepareZoomValuePacket(preset.ZoomPosition);
				await _controller.SendAsync(request, token);
			}
			catch (Exception ex)
			{
				throw new BusinessException("Applying Pan&Tilt or Zoom from Preset failed", ex);
			}
			
			// The remaining steps are independent of each other. Each failure is collected, so one
			// bad setting does not skip the others.
			var exceptions = new System.Collections.Generic.List<Exception>();

			try
			{
				await ExecuteFocusAsync(preset.FocusAuto ? CameraFocusType.Auto : CameraFocusType.Manual, token);
			}
			catch (Exception ex)
			{
				exceptions.Add(ex);
			}

			try
			{
				// The mode is set first. If that throws, the values for that mode are skipped and
				// the single error is caught by the outer catch. Modes not listed below set no
				// further values.
				await SetExposureMode(preset.AutomaticExposureMode, token);

				switch (preset.AutomaticExposureMode)
				{
					case CameraExposureMode.IrisPriority:
						try
						{
							await SetIrisValue(preset.IrisPosition, token);
						}
						catch (Exception ex)
						{
							exceptions.Add(ex);
						}
						break;

					case CameraExposureMode.ShutterPriority:
						try
						{
							await SetShutterValue(preset.ShutterValue, token);
						}
						catch (Exception ex)
						{
							exceptions.Add(ex);
						}
						break;

					// Manual exposure sets iris, shutter and gain, each with its own catch so that
					// all three are tried.
					case CameraExposureMode.Manual:
						try
						{
							await SetIrisValue(preset.IrisPosition, token);
						}
						catch (Exception ex)
						{
							exceptions.Add(ex);
						}

						try
						{
							await SetShutterValue(preset.ShutterValue, token);
						}
						catch (Exception ex)
						{
							exceptions.Add(ex);
						}

						try
						{
							await SetGainValue(preset.GainValue, token);
						}
						catch (Exception ex)
						{
							exceptions.Add(ex);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				exceptions.Add(ex);
			}

			try
			{
				// The same pattern as exposure: if setting the mode fails, the values for that
				// mode are skipped.
				await SetWhiteBalanceMode(preset.WhiteBalanceType, token);

				switch (preset.WhiteBalanceType)
				{
					case CameraWhiteBalanceType.Manual:
						try
						{
							await SetRedGainValue(preset.RedGainValue, token);
						}
						catch (Exception ex)
						{
							exceptions.Add(ex);
						}

						try
						{
							await SetBlueGainValue(preset.BlueGainValue, token);
						}
						catch (Exception ex)
						{
							exceptions.Add(ex);
						}
						break;

					case CameraWhiteBalanceType.ColorTemperature:
						try
						{
							await SetColorTempValue(preset.ColorTempValue, token);
						}
						catch (Exception ex)
						{
							exceptions.Add(ex);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				exceptions.Add(ex);
			}

			// With autofocus off, the focus position is sent, then after a 500 ms pause the preset
			// zoom position is sent a second time.
			if (!preset.FocusAuto)
			{
				try
				{
					request = ViscaPacketHelper.PrepareFocusValuePacket(preset.FocusPosition);
					await _controller.SendAsync(request, token);
					await Task.Delay(500, token);
					request = ViscaPacketHelper.PrepareZoomValuePacket(preset.ZoomPosition);
					await _controller.SendAsync(request, token);
				}
				catch (Exception ex)
				{
					// Cancellation during these sends or the delay is also caught here and
					// collected rather than rethrown on its own.
					exceptions.Add(ex);
				}
			}

			// Every collected failure is wrapped in one AggregateException inside a
			// BusinessException. When nothing failed, the method just completes.
			if (exceptions.Count > 0)
				throw new BusinessException("One or more errors during ApplyPreset occurred.", new AggregateException(exceptions));
		}
	}
}
