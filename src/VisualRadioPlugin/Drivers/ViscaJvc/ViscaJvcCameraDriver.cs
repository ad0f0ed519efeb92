/*
 * Translates the base camera driver's actions (moves, zoom, focus, exposure, iris, shutter, gain,
 * white balance, presets) into requests sent through a ViscaJvcCameraManager, and reads camera
 * replies back into the shared State object. Most adjustments send a named web-button event and
 * then call UpdateAlmostAllState, which fetches one status JSON and maps its string fields onto
 * State. Iris, shutter and gain travel as text on the wire but are held as small integer indices,
 * using paired tables: the TryParse methods turn text into an index and the ValueToString
 * overrides turn it back. Applying a preset copies speeds into State, moves pan and tilt first,
 * and gathers failures of the later steps into one exception. Saving a preset refreshes pan/tilt
 * and status before copying State into the preset.
 */
using CommonUtils.Exceptions;
using Solrovan.Sys;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.ViscaJvc
{
	public sealed class ViscaJvcCameraDriver : BaseCameraDriver
	{
		/// <summary>
		/// Static per-engine table passed to the base constructor; only these six engine types get
		/// entries from this driver.
		/// </summary>
		private static readonly IReadOnlyDictionary<CameraEngineType, EngineValue> _engineValues
			= new Dictionary<CameraEngineType, EngineValue>
			{
				[CameraEngineType.PanSpeed] = new EngineValue(1, 30, 30, 1),
				[CameraEngineType.TiltSpeed] = new EngineValue(1, 30, 30, 1),
				[CameraEngineType.ZoomSpeed] = new EngineValue(1, 8, 8, 1),
				[CameraEngineType.FocusSpeed] = new EngineValue(1, 3, 2, 1),
				[CameraEngineType.RedGainValue] = new EngineValue(0, 255, 128, 1),
				[CameraEngineType.BlueGainValue] = new EngineValue(0, 255, 128, 1)
			};

		/// <summary>
		/// Address, port and the error-log flag are read by LogIfLogEnabled, for the message prefix
		/// and to choose the log level.
		/// </summary>
		private readonly string _ipAddress;
		private readonly string _port;
		private readonly bool _errorLog;
		private readonly IDebugLog _logger;
		private readonly ViscaJvcCameraManager _manager;

		public override string ProtocolInfo => Properties.Resources.JvcProtocolInfo;

		public ViscaJvcCameraDriver(
			DeviceConfig config,
			IDebugLog logger,
			int request_timeout_ms,
			TimeSpan update_state_timeout,
			TimeSpan keep_alive_timeout,
			ICameraController<ViscaJvcCommandRequest, ViscaJvcCommandResponse> controller)
			: base(config, logger, request_timeout_ms, update_state_timeout, keep_alive_timeout, _engineValues)
		{
			_ipAddress = config.IpAddress;
			_port = config.Port;
			_errorLog = config.ErrorLog;
			_logger = logger;
			// The manager wraps the injected controller and disposes it when this driver is
			// disposed.
			_manager = new ViscaJvcCameraManager(controller);
		}

		#region --> Execute_X methods <--

		/// <summary>
		/// Succeeds only when GetSystemInfoAsync returns data; an unsuccessful response gives null
		/// and becomes a BusinessException. That BusinessException is rethrown unchanged, and any
		/// other exception from the request is wrapped, so callers only ever see BusinessException
		/// from this method.
		/// </summary>
		protected override async Task ExecuteCheckConnectionAsync(CancellationToken token)
		{
			try
			{
				var info = await _manager.GetSystemInfoAsync(token);
				if (info == null)
				{
					throw new BusinessException("Failed to get system info");
				}
			}
			catch (BusinessException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new BusinessException("Check connection failed", e);
			}
		}

		/// <summary>
		/// Sets only the axes the move type needs and leaves the other at Stop. A move type not
		/// listed sends Stop on both axes. Positions are sent as 0, and speeds come from State, so
		/// changes to PanSpeed or TiltSpeed apply to the next move.
		/// </summary>
		protected override async Task ExecutePanTiltAsync(CameraMoveType move_type, CancellationToken token)
		{
			ViscaJvcPanDirection pan_dir = ViscaJvcPanDirection.Stop;
			ViscaJvcTiltDirection tilt_dir = ViscaJvcTiltDirection.Stop;

			switch (move_type)
			{
				case CameraMoveType.Up:
					tilt_dir = ViscaJvcTiltDirection.Up;
					break;
				case CameraMoveType.Down:
					tilt_dir = ViscaJvcTiltDirection.Down;
					break;
				case CameraMoveType.Left:
					pan_dir = ViscaJvcPanDirection.Left;
					break;
				case CameraMoveType.Right:
					pan_dir = ViscaJvcPanDirection.Right;
					break;
				case CameraMoveType.Home:
					tilt_dir = ViscaJvcTiltDirection.Home;
					pan_dir = ViscaJvcPanDirection.Home;
					break;
			}

			await _manager.PanTiltAsync(pan_dir, 0, State.PanSpeed, tilt_dir, 0, State.TiltSpeed, token);

			//WORKAROUND: для move_direction HOME - завышенные значения PanValue & TiltValue, при первом обновлении состояния, если это обновление не первое (Home был недавно) - это нормально
			if (move_type == CameraMoveType.Home)
			{
				await UpdateAlmostAllState(token);
			}
		}

		/// <summary>
		/// Zoom types other than In and Out, including a stop request, send Stop at the current
		/// State.ZoomSpeed.
		/// </summary>
		protected override async Task ExecuteZoomAsync(CameraZoomType zoom_type, CancellationToken token)
		{
			ViscaJvcZoomDirection zoom = ViscaJvcZoomDirection.Stop;

			switch (zoom_type)
			{
				case CameraZoomType.In:
					zoom = ViscaJvcZoomDirection.Tele;
					break;
				case CameraZoomType.Out:
					zoom = ViscaJvcZoomDirection.Wide;
					break;
			}

			await _manager.ZoomAsync(zoom, State.ZoomSpeed, token);
		}

		/// <summary>
		/// Auto, Manual and Stop are sent by their enum names, so those names must match the button
		/// text the camera accepts. Up and Down embed the current focus speed; for example, a
		/// FocusSpeed of 2 sends "Far2" or "Near2". Any other focus type returns without sending
		/// anything.
		/// </summary>
		protected override async Task ExecuteFocusAsync(CameraFocusType focus_type, CancellationToken token)
		{
			string button;
			switch (focus_type)
			{
				// push
				case CameraFocusType.Auto:
				case CameraFocusType.Manual:
				case CameraFocusType.Stop:
					button = focus_type.ToString();
					break;
				case CameraFocusType.Up:
					button = $"Far{State.FocusSpeed}";
					break;
				case CameraFocusType.Down:
					button = $"Near{State.FocusSpeed}";
					break;
				// skip
				default:
					return;
			}
			await _manager.SetWebButtonEventAsync("Focus", button, token);

			// update state
			if (focus_type == CameraFocusType.Manual || focus_type == CameraFocusType.Auto)
			{
				// Focus mode is set locally, without reading the status again, and only after the
				// button request finished without throwing.
				State.FocusMode = focus_type;
			}
		}

		/// <summary>
		/// The full status is read again after the mode change, so State picks up the iris, shutter
		/// and gain that the new mode reports.
		/// </summary>
		protected override async Task ExecuteExposureModeAsync(CameraExposureMode exposure_mode, CancellationToken token)
		{
			await SetExposureModeAsync(exposure_mode, token);
			await UpdateAlmostAllState(token);
		}

		/// <summary>
		/// Each Up or Down press steps the iris by one notch. Auto and Manual send nothing, and an
		/// unknown value throws before any request is made.
		/// </summary>
		protected override async Task ExecuteIrisAsync(CameraIrisType iris_type, CancellationToken token)
		{
			string button;
			switch (iris_type)
			{
				// push
				case CameraIrisType.Up:
					button = "Open1";
					break;
				case CameraIrisType.Down:
					button = "Close1";
					break;
				// skip
				case CameraIrisType.Auto:
				case CameraIrisType.Manual:
					return;
				default:
					throw new ArgumentOutOfRangeException(nameof(iris_type), iris_type, null);
			}
			await _manager.SetWebButtonEventAsync("Iris", button, token);
			await UpdateAlmostAllState(token);
		}

		/// <summary>
		/// Works like the iris handler: one step Faster or Slower, then a status refresh. Auto and
		/// Manual are ignored.
		/// </summary>
		protected override async Task ExecuteShutterAsync(CameraShutterType shutter_type, CancellationToken token)
		{
			string button;
			switch (shutter_type)
			{
				// push
				case CameraShutterType.Up:
					button = "Faster";
					break;
				case CameraShutterType.Down:
					button = "Slower";
					break;
				// skip
				case CameraShutterType.Auto:
				case CameraShutterType.Manual:
					return;
				default:
					throw new ArgumentOutOfRangeException(nameof(shutter_type), shutter_type, null);
			}
			await _manager.SetWebButtonEventAsync("Shutter", button, token);
			await UpdateAlmostAllState(token);
		}

		/// <summary>
		/// Works like the iris handler: one gain step up or down, then a status refresh. Auto and
		/// Manual are ignored.
		/// </summary>
		protected override async Task ExecuteGainAsync(CameraGainType gain_type, CancellationToken token)
		{
			string button;
			switch (gain_type)
			{
				// push
				case CameraGainType.Up:
					button = "Up1";
					break;
				case CameraGainType.Down:
					button = "Down1";
					break;
				// skip
				case CameraGainType.Auto:
				case CameraGainType.Manual:
					return;
				default:
					throw new ArgumentOutOfRangeException(nameof(gain_type), gain_type, null);
			}
			await _manager.SetWebButtonEventAsync("Gain", button, token);
			await UpdateAlmostAllState(token);
		}

		protected override async Task ExecuteWhiteBalanceAsync(CameraWhiteBalanceType wb_type, CancellationToken token)
		{
			await SetWhiteBalanceModeAsync(wb_type, token);
			await UpdateAlmostAllState(token);
		}

		/// <summary>
		/// The camera request always carries both gains, so the blue gain is taken from State. For
		/// example, with State.BlueGainValue 128 and a new red of 200, the request sends XPosition
		/// 128 and YPosition 200.
		/// </summary>
		protected override async Task ExecuteRedGainAsync(int red_gain_value, CancellationToken token)
		{
			int blue_gain = State.BlueGainValue;
			await _manager.SetWbBlueAndRedGainsAsync(blue_gain, red_gain_value, token);
			await UpdateAlmostAllState(token);
		}

		/// <summary>
		/// Mirror of ExecuteRedGainAsync: the red gain comes from State so that both values can be
		/// sent together.
		/// </summary>
		protected override async Task ExecuteBlueGainAsync(int blue_gain_value, CancellationToken token)
		{
			int red_gain = State.RedGainValue;
			await _manager.SetWbBlueAndRedGainsAsync(blue_gain_value, red_gain, token);
			await UpdateAlmostAllState(token);
		}

		#endregion
		#region --> ValueToString methods <--

		/// <summary>
		/// Inverse of TryParseJvcIrisValue: for example, index 6 gives "F5.6", and "F5.6" parses
		/// back to 6. Values outside 0..13 give NOT_APPLICABLE.
		/// </summary>
		protected override string IrisValueToString(int value)
		{
			switch (value)
			{
				case 0: return "Close";
				case 1: return "F14";
				case 2: return "F11";
				case 3: return "F9.6";
				case 4: return "F8.0";
				case 5: return "F6.8";
				case 6: return "F5.6";
				case 7: return "F4.8";
				case 8: return "F4.0";
				case 9: return "F3.4";
				case 10: return "F2.8";
				case 11: return "F2.4";
				case 12: return "F2.0";
				case 13: return "F1.6";
				default:
					return CameraState.NOT_APPLICABLE;
			}
		}

		/// <summary>
		/// Inverse of TryParseJvcShutterValue over 0..18; for example, 3 gives "1/50". Any other
		/// value gives NOT_APPLICABLE.
		/// </summary>
		protected override string ShutterValueToString(int value)
		{
			switch (value)
			{
				case 0: return "1/6";
				case 1: return "1/12";
				case 2: return "1/25";
				case 3: return "1/50";
				case 4: return "1/75";
				case 5: return "1/100";
				case 6: return "1/120";
				case 7: return "1/150";
				case 8: return "1/215";
				case 9: return "1/300";
				case 10: return "1/425";
				case 11: return "1/600";
				case 12: return "1/1000";
				case 13: return "1/1250";
				case 14: return "1/1750";
				case 15: return "1/2500";
				case 16: return "1/3500";
				case 17: return "1/6000";
				case 18: return "1/10000";
				default:
					return CameraState.NOT_APPLICABLE;
			}
		}

		/// <summary>
		/// Inverse of TryParseJvcGainValue over 0..12. The steps are 3dB up to 24dB and 6dB after
		/// that, so index 9 gives "30dB", not "27dB".
		/// </summary>
		protected override string GainValueToString(int value)
		{
			switch (value)
			{
				case 0: return "0dB";
				case 1: return "3dB";
				case 2: return "6dB";
				case 3: return "9dB";
				case 4: return "12dB";
				case 5: return "15dB";
				case 6: return "18dB";
				case 7: return "21dB";
				case 8: return "24dB";
				case 9: return "30dB";
				case 10: return "36dB";
				case 11: return "42dB";
				case 12: return "48dB";
				default:
					return CameraState.NOT_APPLICABLE;
			}
		}

		protected override string ColorTempValueToString(int value)
		{
			//base может возвращать "n/a", здесь явно null (без подтверждения не следует использовать у JVC)
			return null;
		}

		#endregion
		#region --> Preset methods <--

		/// <summary>
		/// The cast throws InvalidCastException for any preset type other than ViscaCameraPreset.
		/// Speeds are copied into State before any request, so the move below uses the preset's
		/// speeds, and they stay in State even if later steps fail.
		/// </summary>
		protected override async Task ExecuteApplyPresetAsync(BaseCameraPreset base_preset, CancellationToken token)
		{
			var preset = (ViscaCameraPreset)base_preset;

			State.PanSpeed = preset.PanSpeed;
			State.TiltSpeed = preset.TiltSpeed;
			State.ZoomSpeed = preset.ZoomSpeed;
			State.FocusSpeed = preset.FocusSpeed;

			// PAN & TILT остальные критичные -> обработать критическую ошибку, затем остальные и обновить состояние

			//каждый из этих блоков может выбрасывать исключения (см. ниже try/catch и в UpdateCameraState)

			//наиболее критичное для получения видеопотока своевременное изменение положения камеры, поэтому эти команды первые
			try
			{
				await _manager.PanTiltAsync(ViscaJvcPanDirection.Position, preset.PanPosition, State.PanSpeed,
					ViscaJvcTiltDirection.Position, preset.TiltPosition, State.TiltSpeed, token);
			}
			catch (Exception e)
			{
				//сразу (минуя остальные команды и обновление состояния камеры) сообщаем о возникшей ошибке для безусловного отображения в целевом приложении
				throw new BusinessException("Applying Pan&Tilt from Preset failed", e);
			}

			// Gathers failures from every step after pan/tilt, the final status refresh included,
			// so that one failing step does not stop the rest.
			var exceptions = new List<Exception>();

			try
			{
				await _manager.SetZoomAsync(preset.ZoomPosition, token);
			}
			catch (Exception e)
			{
				exceptions.Add(e);
			}

			try
			{
				// Only the focus mode is sent; the preset's FocusPosition is not applied here.
				var button = preset.FocusAuto ? CameraFocusType.Auto : CameraFocusType.Manual;
				await _manager.SetWebButtonEventAsync("Focus", button.ToString(), token);
			}
			catch (Exception e)
			{
				exceptions.Add(e);
			}

			try
			{
				await SetExposureModeAsync(preset.AutomaticExposureMode, token);
			}
			catch (Exception e)
			{
				exceptions.Add(e);
			}

			try
			{
				// Gains are sent only for Manual; ColorTemperature also selects the camera's
				// manual mode but sends no gains. The nested try records a gain failure on its
				// own, and a failed mode request skips the gains.
				await SetWhiteBalanceModeAsync(preset.WhiteBalanceType, token);

				if (preset.WhiteBalanceType == CameraWhiteBalanceType.Manual)
				{
					try
					{
						await _manager.SetWbBlueAndRedGainsAsync(preset.BlueGainValue, preset.RedGainValue, token);
					}
					catch (Exception e)
					{
						exceptions.Add(e);
					}
				}
			}
			catch (Exception e)
			{
				exceptions.Add(e);
			}

			try
			{
				await UpdateAlmostAllState(token);
			}
			catch (Exception e)
			{
				exceptions.Add(e);
			}

			//здесь если в блоках кода до вызова UpdateCameraState() возникли исключения, или оно выбросило, отдать их наверх
			//(aggregatedException), при этом основное действие, наиболее зависимое от положения камеры (PanTilt()) успешно выполнилось
			//раньше остальных и поэтому не зависит от этих исключений
			if (exceptions.Count > 0)
			{
				// Every collected exception is kept, in the order the steps ran, inside one
				// AggregateException.
				throw new BusinessException("One or more errors occurred.", new AggregateException(exceptions));
			}
		}

		/// <summary>
		/// Pan and tilt are read with their own request first, then the full status is read. Only
		/// the values that matter for the current modes are copied, and fields not assigned keep
		/// whatever the preset object already held.
		/// </summary>
		protected override async Task ExecuteSavePresetAsync(BaseCameraPreset base_preset, CancellationToken token)
		{
			var preset = (ViscaCameraPreset)base_preset;

			preset.PanSpeed = State.PanSpeed;
			preset.TiltSpeed = State.TiltSpeed;
			preset.ZoomSpeed = State.ZoomSpeed;
			preset.FocusSpeed = State.FocusSpeed;

			await UpdatePanTiltState(token);
			preset.PanPosition = State.PanValue;
			preset.TiltPosition = State.TiltValue;
			await UpdateAlmostAllState(token);
			preset.ZoomPosition = State.ZoomValue;
			// Any focus mode other than Manual counts as auto, so the focus position is stored
			// only for manual focus.
			preset.FocusAuto = State.FocusMode != CameraFocusType.Manual;
			if (!preset.FocusAuto)
			{
				preset.FocusPosition = State.FocusValue;
			}

			preset.AutomaticExposureMode = State.ExposureMode;
			// Auto exposure stores no iris, shutter or gain; Manual stores all three.
			switch (preset.AutomaticExposureMode)
			{
				case CameraExposureMode.IrisPriority:
					preset.IrisPosition = State.IrisValue;
					break;
				case CameraExposureMode.ShutterPriority:
					preset.ShutterValue = State.ShutterValue;
					break;
				case CameraExposureMode.Manual:
					preset.IrisPosition = State.IrisValue;
					preset.ShutterValue = State.ShutterValue;
					preset.GainValue = State.GainValue;
					break;
			}

			preset.WhiteBalanceType = State.WhiteBalanceMode;
			if (preset.WhiteBalanceType == CameraWhiteBalanceType.Manual)
			{
				preset.RedGainValue = State.RedGainValue;
				preset.BlueGainValue = State.BlueGainValue;
			}
		}

		#endregion
		#region --> Update State Methods <--  

		/// <summary>
		/// Refreshes only what the status command returns; PanValue and TiltValue are refreshed
		/// only by UpdatePanTiltState, which ExecuteSavePresetAsync calls.
		/// </summary>
		protected override Task ExecuteUpdateStateAsync(CancellationToken token)
		{
			return UpdateAlmostAllState(token);
		}

		#endregion
		#region --> Private methods <--

		/// <summary>
		/// The enum name is sent as the button text unchanged, so the exposure enum names must
		/// match the camera's button names.
		/// </summary>
		private Task SetExposureModeAsync(CameraExposureMode exposure_mode, CancellationToken token)
		{
			return _manager.SetWebButtonEventAsync("Exposure", exposure_mode.ToString(), token);
		}

		/// <summary>
		/// ColorTemperature falls back to Manual. Low and High return without sending anything, and
		/// unknown values throw before any request.
		/// </summary>
		private async Task SetWhiteBalanceModeAsync(CameraWhiteBalanceType wb_type, CancellationToken token)
		{
			string button;
			switch (wb_type)
			{
				case CameraWhiteBalanceType.Manual:
				case CameraWhiteBalanceType.ColorTemperature:
					// колор. темп недоступна, запасным идет manual (как в preset versions lower than 1.0)
					button = "Manual";
					break;

				case CameraWhiteBalanceType.Auto:
					button = "Faw";
					break;

				case CameraWhiteBalanceType.Indoor:
					// tungsten
					button = "3200K";
					break;

				case CameraWhiteBalanceType.Outdoor:
					// daylight
					button = "5600K";
					break;

				case CameraWhiteBalanceType.Low:
				case CameraWhiteBalanceType.High:
					// skip
					return;

				default:
					throw new ArgumentOutOfRangeException(nameof(wb_type), wb_type, null);
			}
			await _manager.SetWebButtonEventAsync("Whb", button, token);
		}

		/// <summary>
		/// Pan and Tilt arrive as strings; a missing or non-numeric field becomes 0.
		/// </summary>
		private async Task UpdatePanTiltState(CancellationToken token)
		{
			JObject data = await _manager.GetPanTiltAsync(token);
			State.PanValue = GetInt32OrDefault((string)data["Pan"]);
			State.TiltValue = GetInt32OrDefault((string)data["Tilt"]);
		}

		/// <summary>
		/// Each section is read with ?., so a missing section gives a null status and falls into
		/// that switch's default branch. Iris, shutter and gain are written only when parsed, so
		/// unknown text keeps the previous State value. The focus value and the white-balance gains
		/// are read only in manual modes.
		/// </summary>
		private async Task UpdateAlmostAllState(CancellationToken token)
		{
			JObject data = await _manager.GetCameraStatusAsync(token);
			State.ZoomValue = GetInt32OrDefault((string)data["Zoom"]?["Position"]);

			// "MFOnePush" and "Manual" both mean manual focus. Any other status, or a missing one,
			// means Auto and leaves FocusValue unchanged.
			switch ((string)data["Focus"]?["Status"])
			{
				case "MFOnePush":
				case "Manual":
					State.FocusMode = CameraFocusType.Manual;
					State.FocusValue = GetInt32OrDefault((string)data["Focus"]?["Value"]);
					break;

				default:
					State.FocusMode = CameraFocusType.Auto;
					break;
			}

			// An unrecognised or missing exposure status maps to Auto, and iris, shutter and gain
			// are left as they were.
			switch ((string)data["Exposure"]?["Status"])
			{
				case "IrisPriority":
					State.ExposureMode = CameraExposureMode.IrisPriority;
					if (TryParseJvcIrisValue((string)data["Iris"]?["Value"], out int iris))
					{
						State.IrisValue = iris;
					}
					break;

				case "ShutterPriority":
					State.ExposureMode = CameraExposureMode.ShutterPriority;
					if (TryParseJvcShutterValue((string)data["Shutter"]?["Value"], out int shutter))
					{
						State.ShutterValue = shutter;
					}
					break;

				case "Manual":
					State.ExposureMode = CameraExposureMode.Manual;

					if (TryParseJvcIrisValue((string)data["Iris"]?["Value"], out iris))
					{
						State.IrisValue = iris;
					}
					if (TryParseJvcShutterValue((string)data["Shutter"]?["Value"], out shutter))
					{
						State.ShutterValue = shutter;
					}
					if (TryParseJvcGainValue((string)data["Gain"]?["Value"], out int gain))
					{
						State.GainValue = gain;
					}
					break;

				default:
					State.ExposureMode = CameraExposureMode.Auto;
					break;
			}

			// The gains are read only in Manual. The "Faw" status and any unknown or missing one
			// map to Auto.
			switch ((string)data["Whb"]?["Status"])
			{
				case "Manual":
					State.WhiteBalanceMode = CameraWhiteBalanceType.Manual;

					State.RedGainValue = GetInt32OrDefault((string)data["Whb"]?["WhPRValue"]);
					State.BlueGainValue = GetInt32OrDefault((string)data["Whb"]?["WhPBValue"]);
					break;

				case "3200K":
					State.WhiteBalanceMode = CameraWhiteBalanceType.Indoor;
					break;

				case "5600K":
					State.WhiteBalanceMode = CameraWhiteBalanceType.Outdoor;
					break;

				default:
					State.WhiteBalanceMode = CameraWhiteBalanceType.Auto;
					break;
			}
		}

		/// <summary>
		/// int.TryParse fails on null, empty, non-numeric or out-of-range text, and each of these
		/// gives 0; for example, "42" gives 42 and "abc" gives 0.
		/// </summary>
		private static int GetInt32OrDefault(string value)
		{
			if (!int.TryParse(value, out int result))
			{
				return 0;
			}
			return result;
		}

		/// <summary>
		/// Whitespace is trimmed, and null yields false through ?. On failure the out value is 0,
		/// the same index as "Close", so callers must check the return value before using it.
		/// </summary>
		private static bool TryParseJvcIrisValue(string value, out int iris_value)
		{
			iris_value = 0;
			switch (value?.Trim())
			{
				case "Close":
					iris_value = 0;
					break;
				case "F14":
					iris_value = 1;
					break;
				case "F11":
					iris_value = 2;
					break;
				case "F9.6":
					iris_value = 3;
					break;
				case "F8.0":
					iris_value = 4;
					break;
				case "F6.8":
					iris_value = 5;
					break;
				case "F5.6":
					iris_value = 6;
					break;
				case "F4.8":
					iris_value = 7;
					break;
				case "F4.0":
					iris_value = 8;
					break;
				case "F3.4":
					iris_value = 9;
					break;
				case "F2.8":
					iris_value = 10;
					break;
				case "F2.4":
					iris_value = 11;
					break;
				case "F2.0":
					iris_value = 12;
					break;
				case "F1.6":
					iris_value = 13;
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Same pattern as the iris parser, mapping "1/6".."1/10000" to 0..18; the out value is 0
		/// on failure.
		/// </summary>
		private static bool TryParseJvcShutterValue(string value, out int shutter_value)
		{
			shutter_value = 0;
			switch (value?.Trim())
			{
				case "1/6":
					shutter_value = 0;
					break;
				case "1/12":
					shutter_value = 1;
					break;
				case "1/25":
					shutter_value = 2;
					break;
				case "1/50":
					shutter_value = 3;
					break;
				case "1/75":
					shutter_value = 4;
					break;
				case "1/100":
					shutter_value = 5;
					break;
				case "1/120":
					shutter_value = 6;
					break;
				case "1/150":
					shutter_value = 7;
					break;
				case "1/215":
					shutter_value = 8;
					break;
				case "1/300":
					shutter_value = 9;
					break;
				case "1/425":
					shutter_value = 10;
					break;
				case "1/600":
					shutter_value = 11;
					break;
				case "1/1000":
					shutter_value = 12;
					break;
				case "1/1250":
					shutter_value = 13;
					break;
				case "1/1750":
					shutter_value = 14;
					break;
				case "1/2500":
					shutter_value = 15;
					break;
				case "1/3500":
					shutter_value = 16;
					break;
				case "1/6000":
					shutter_value = 17;
					break;
				case "1/10000":
					shutter_value = 18;
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Same pattern as the iris parser, mapping "0dB".."48dB" to 0..12; the out value is 0 on
		/// failure.
		/// </summary>
		private static bool TryParseJvcGainValue(string value, out int gain_value)
		{
			gain_value = 0;
			switch (value?.Trim())
			{
				case "0dB":
					gain_value = 0;
					break;
				case "3dB":
					gain_value = 1;
					break;
				case "6dB":
					gain_value = 2;
					break;
				case "9dB":
					gain_value = 3;
					break;
				case "12dB":
					gain_value = 4;
					break;
				case "15dB":
					gain_value = 5;
					break;
				case "18dB":
					gain_value = 6;
					break;
				case "21dB":
					gain_value = 7;
					break;
				case "24dB":
					gain_value = 8;
					break;
				case "30dB":
					gain_value = 9;
					break;
				case "36dB":
					gain_value = 10;
					break;
				case "42dB":
					gain_value = 11;
					break;
				case "48dB":
					gain_value = 12;
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// The config's ErrorLog flag chooses LOG_DBG when set and LOG_DBG_IGNOR otherwise, and
		/// every message is prefixed with the camera's address and port.
		/// </summary>
		private void LogIfLogEnabled(string message)
		{
			_logger.DoDbgLog(
				nameof(ViscaJvcCameraDriver),
				"ViscaJvcHttpController",
				$"Camera with address:{_ipAddress}, port:{_port}. {message}",
				_errorLog ? EVT_LOG_TYPE.LOG_DBG : EVT_LOG_TYPE.LOG_DBG_IGNOR);
		}

		/// <summary>
		/// The base is disposed first, then the manager, which disposes the controller.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			_manager.Dispose();
		}

		#endregion
	}
}
