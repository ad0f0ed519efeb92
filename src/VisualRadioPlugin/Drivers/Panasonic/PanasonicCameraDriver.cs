/*
 * Turns the base camera driver's generic operations (move, zoom, focus, exposure, iris, shutter,
 * gain, white balance, presets) into Panasonic command objects sent through an injected
 * controller. After a command completes, the driver mirrors the value it sent into the shared
 * State. The camera model, read during the connection check and during each information refresh,
 * becomes `_cameraType`, and PanasonicHelper uses it to pick per-model command types, value
 * formats and conversions. State refresh parses a single camera-information reply; pan and tilt
 * need a separate position query. Applying a preset aborts if pan/tilt or zoom fails, then runs
 * every remaining step best-effort and reports the collected errors at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CommonUtils.Exceptions;
using Solrovan.Sys;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.Drivers.Panasonic
{
	public sealed class PanasonicCameraDriver : BaseCameraDriver
	{
		/// <summary>
		/// Owned by the driver: every command goes through its QueryAsync, and Dispose releases it.
		/// </summary>
		private readonly ICameraController<PanasonicCommand, string> _controller;
		private readonly Stopwatch _stopwatch;
		/// <summary>
		/// Starts at UnSupported, the first enum member and so the default.
		/// ExecuteCheckConnectionAsync and UpdateAlmostAllState replace it from the reported model,
		/// and most helper calls branch on it, so commands sent before either has run use the
		/// UnSupported variants.
		/// </summary>
		private CameraType _cameraType;
		public override string ProtocolInfo => Resources.PanasonicProtocolInfo;
		/// <summary>
		/// Replaced whenever the camera information contains a Frequency entry; in this class it is
		/// read only by ShutterValueToString.
		/// </summary>
		private FrequencyMode _frequencyMode = FrequencyMode.Hz50;

		/// <summary>
		/// Model families recognised by PanasonicHelper.ModelToCameraType; UnSupported is the value
		/// `_cameraType` holds until a model has been read.
		/// </summary>
		public enum CameraType
		{
			UnSupported,
			AwHe40Series,
			AwHe42Series,
			AwHe50Series,
			AwHe60Series,
			AwUe70Series,
			AwUe20Series,
			AwUe80Series
		}

		public enum FrequencyMode
		{
			Hz60,
			Hz50
		}

		#region Constructor & Protocol commands
		/// <summary>
		/// `_engineValues` is a static readonly field, so its initializer has run before the base
		/// constructor receives it here.
		/// </summary>
		public PanasonicCameraDriver(DeviceConfig config, IDebugLog logger, int request_timeout_ms, TimeSpan update_state_timeout, TimeSpan keep_alive_timeout, ICameraController<PanasonicCommand, string> controller)
			: base(config, logger, request_timeout_ms, update_state_timeout, keep_alive_timeout, _engineValues)
		{
			_stopwatch = new Stopwatch();
			_controller = controller;
		}

		/// <summary>
		/// Reaches the camera by asking for its model and then its power state. BusinessException
		/// (an empty model or standby) is swallowed, so the check passes without updating further.
		/// Any other failure is rethrown wrapped.
		/// </summary>
		protected override async Task ExecuteCheckConnectionAsync(CancellationToken token)
		{
			try
			{
				string model = await GetModel(token);
				if (string.IsNullOrEmpty(model))
					throw new BusinessException("Failed to get camera model");

				// Only reached with a non-empty model, so an empty reply keeps the previous camera
				// type.
				_cameraType = PanasonicHelper.ModelToCameraType(model);

				// Power is queried only after the model, so standby still leaves `_cameraType`
				// updated.
				var power_status = await GetPowerMode(token);
				if (power_status == CameraPowerMode.Off)
					throw new BusinessException("Standby mode");
			}
			catch (BusinessException)
			{
				// will continue without throw. Throw only SOCKET level errors
			}
			catch (Exception e)
			{
				// This throw is not caught by the BusinessException clause above, because both
				// clauses belong to the same try; a transport failure therefore leaves the method
				// as a BusinessException.
				throw new BusinessException("Check connection failed", e);
			}
		}

		/// <summary>
		/// Each direction sends a speed command for a single axis, while Stop and Home send fixed
		/// parameters. Unknown values throw before anything is sent.
		/// </summary>
		protected override async Task ExecutePanTiltAsync(CameraMoveType move_type, CancellationToken token)
		{
			PanasonicCommand command;
			switch (move_type)
			{
				case CameraMoveType.Up:
				case CameraMoveType.Down:
					// Up and Down share State.TiltSpeed; GetPanasonicSpeed combines the direction
					// with that speed to build the parameter string.
					command = PanasonicCommandFactory.Build(PanasonicCommandType.TiltSpeedControl, PanasonicHelper.GetPanasonicSpeed(move_type, State.TiltSpeed));
					break;
				case CameraMoveType.Left:
				case CameraMoveType.Right:
					command = PanasonicCommandFactory.Build(PanasonicCommandType.PanSpeedControl, PanasonicHelper.GetPanasonicSpeed(move_type, State.PanSpeed));
					break;
				case CameraMoveType.Stop:
					// Stops both axes with one combined-speed command and a fixed parameter.
					command = PanasonicCommandFactory.Build(PanasonicCommandType.PanAndTiltSpeedsControl, "5050");
					break;
				case CameraMoveType.Home:
					// The fixed parameter has the same eight-character layout that
					// SetPanTiltPosition builds from two X4 values. State.PanValue and
					// State.TiltValue are not changed here.
					command = PanasonicCommandFactory.Build(PanasonicCommandType.PanTiltPositionControl, "80008000");
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(move_type), move_type, null);
			}

			await _controller.QueryAsync(command, token);
		}

		protected override async Task ExecuteZoomAsync(CameraZoomType zoom_type, CancellationToken token)
		{
			// Zoom direction and State.ZoomSpeed are folded into one speed parameter, as with pan
			// and tilt.
			var target_speed = PanasonicHelper.GetPanasonicSpeed(zoom_type, State.ZoomSpeed);
			var command = PanasonicCommandFactory.Build(PanasonicCommandType.ZoomSpeedControl, target_speed);

			await _controller.QueryAsync(command, token);
		}

		/// <summary>
		/// Auto and Manual switch the focus mode. Up, Down and Stop go to SetFocusPosition, which
		/// sends a focus speed command rather than a position. Any other value completes without
		/// sending.
		/// </summary>
		protected override Task ExecuteFocusAsync(CameraFocusType focus_type, CancellationToken token)
		{
			switch (focus_type)
			{
				case CameraFocusType.Auto:
				case CameraFocusType.Manual:
					return SetFocusMode(focus_type, token);
				case CameraFocusType.Up:
				case CameraFocusType.Down:
				case CameraFocusType.Stop:
					return SetFocusPosition(focus_type, token);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// Only Auto and Manual reach the camera; any other exposure value is ignored.
		/// </summary>
		protected override Task ExecuteExposureModeAsync(CameraExposureMode exposure_mode, CancellationToken token)
		{
			switch (exposure_mode)
			{
				case CameraExposureMode.Auto:
				case CameraExposureMode.Manual:
					return SetExposureMode(exposure_mode, token);
			}

			return Task.CompletedTask;
		}

		protected override Task ExecuteIrisAsync(CameraIrisType iris_type, CancellationToken token)
		{
			// Built from State.IrisValue on every call, so one Up or Down step applies to the last
			// iris value read or sent, not to a value kept in this driver.
			var iris_engine = new EngineValue(1365, 4095, State.IrisValue, 30);
			switch (iris_type)
			{
				case CameraIrisType.Auto:
				case CameraIrisType.Manual:
					return SetIrisMode(iris_type, token);
				case CameraIrisType.Up:
				case CameraIrisType.Down:
					// The stepped value is sent as three hex digits, and SetPosition then stores
					// it back into State.IrisValue.
					iris_engine.ChangeValue(iris_type == CameraIrisType.Up ? ValueChangeType.Increment : ValueChangeType.Decrement);
					return SetPosition(PanasonicCommandType.IrisPositionControl, iris_engine.Value, "X3", token);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// Up and Down depend on the current State.PanasonicShutterMode: Auto adjusts the synchro
		/// value, Manual adjusts the step value, and any other mode falls through to the completed
		/// task. Auto and Manual requests switch the mode using the command type the helper picks
		/// for this camera.
		/// </summary>
		protected override Task ExecuteShutterAsync(CameraShutterType shutter_type, CancellationToken token)
		{
			switch (shutter_type)
			{
				case CameraShutterType.Up:
					switch (State.PanasonicShutterMode)
					{
						case CameraShutterType.Auto:
							return IncrementShutterSyncroValue(token);
						case CameraShutterType.Manual:
							return IncrementShutterStepValue(token);
					}
					break;
				case CameraShutterType.Down:
					switch (State.PanasonicShutterMode)
					{
						case CameraShutterType.Auto:
							return DecrementShutterSyncroValue(token);
						case CameraShutterType.Manual:
							return DecrementShutterStepValue(token);
					}
					break;
				case CameraShutterType.Auto:
					return SetShutterSyncMode(PanasonicHelper.ShutterSyncModeCommandType(_cameraType), token);
				case CameraShutterType.Manual:
					return SetShutterStepMode(PanasonicHelper.ShutterStepModeCommandType(_cameraType), token);
			}

			return Task.CompletedTask;
		}

		protected override Task ExecuteGainAsync(CameraGainType gain_type, CancellationToken token)
		{
			// Rebuilt from the current State.GainValue, passed through ValidateGain for this
			// camera type, so each step starts from a value valid for the model.
			var gain_engine = new EngineValue(8, PanasonicHelper.GetMaxGain(_cameraType),  PanasonicHelper.ValidateGain(_cameraType, State.GainValue), 3);
			int gain_value;
			switch (gain_type)
			{
				case CameraGainType.Up:
					gain_engine.ChangeValue(ValueChangeType.Increment);
					gain_value = gain_engine.Value;
					break;
				case CameraGainType.Down:
					gain_engine.ChangeValue(ValueChangeType.Decrement);
					gain_value = gain_engine.Value;
					break;
				case CameraGainType.Auto:
					// Auto is sent as a fixed position of 128 ("80" with X2), the same value
					// ExecuteSavePresetAsync stores for an auto-gain preset.
					gain_value = 128;
					break;
				case CameraGainType.Manual:
					// Manual resends the current validated gain without stepping it; SetPosition
					// then re-derives the gain mode from that value.
					gain_value = gain_engine.Value;
					break;
				default:
					return Task.CompletedTask;
			}

			// X2 gives two uppercase hex digits; for example 8 becomes "08".
			return SetPosition(PanasonicCommandType.GainPositionControl, gain_value, "X2", token);
		}

		/// <summary>
		/// High and Low nudge the colour temperature one step; the mode values are sent as a
		/// white-balance mode. Anything else is ignored.
		/// </summary>
		protected override Task ExecuteWhiteBalanceAsync(CameraWhiteBalanceType wb_type, CancellationToken token)
		{
			switch (wb_type)
			{
				case CameraWhiteBalanceType.High:
					return IncrementColorTemperature(token);
				case CameraWhiteBalanceType.Low:
					return DecrementColorTemperature(token);
				case CameraWhiteBalanceType.Auto:
				case CameraWhiteBalanceType.Indoor:
				case CameraWhiteBalanceType.Outdoor:
				case CameraWhiteBalanceType.  Manual:
				case CameraWhiteBalanceType.ColorTemperature:
					return SetCameraWhiteBalanceType(wb_type, token);
			}

			return Task.CompletedTask;
		}

		protected override Task ExecuteRedGainAsync(int red_gain_value, CancellationToken token)
		{
			// The gain command type varies by camera type; SetWhiteBalanceGain also converts the
			// offset into the camera's value and format.
			var command_type = PanasonicHelper.RedGainCommandType(_cameraType);
			return SetWhiteBalanceGain(command_type, red_gain_value, token);
		}

		protected override Task ExecuteBlueGainAsync(int blue_gain_value, CancellationToken token)
		{
			var command_type = PanasonicHelper.BlueGainCommandType(_cameraType);
			return SetWhiteBalanceGain(command_type, blue_gain_value, token);
		}

		protected override string IrisValueToString(int value)
		{
			return PanasonicHelper.IrisValueToString(value);
		}

		/// <summary>
		/// The text depends on the current shutter mode. In Auto, zero means no value, and other
		/// values become a frequency with one decimal, for example 59.94 gives "59.9Hz". Otherwise
		/// zero reads "Close", and other values become "1/denominator", for example denominator 250
		/// gives "1/250".
		/// </summary>
		protected override string ShutterValueToString(int value)
		{
			if (State.PanasonicShutterMode == CameraShutterType.Auto)
			{
				if (value == 0)
					return CameraState.NOT_APPLICABLE;

				// The conversion depends on both the model and `_frequencyMode`, so the same raw
				// value can display differently after a Frequency update.
				var hz = PanasonicHelper.ShutterSyncroHz(value, _cameraType, _frequencyMode);
				return $"{hz:F1}Hz";
			}

			if (value == 0)
				return "Close";

			// A zero denominator from the helper is shown as not applicable instead of "1/0".
			var denominator = PanasonicHelper.ShutterStepDenominator(value, _cameraType, _frequencyMode);
			return denominator != 0 ? $"1/{denominator}" : CameraState.NOT_APPLICABLE;
		}

		protected override string GainValueToString(int value)
		{
			return PanasonicHelper.GainValueToString(_cameraType, value);
		}

		protected override string ColorTempValueToString(int value)
		{
			return PanasonicHelper.ColorTempValueToString(_cameraType, value);
		}

		/// <summary>
		/// Presets are taken as PanasonicCameraPreset; any other preset type makes the cast throw
		/// InvalidCastException before anything is sent.
		/// </summary>
		protected override async Task ExecuteApplyPresetAsync(BaseCameraPreset base_preset, CancellationToken token)
		{
			var preset = (PanasonicCameraPreset)base_preset;
			// The speeds go into State first, so later manual moves use the preset's speeds even
			// if a command below fails.
			State.PanSpeed = preset.PanSpeed;
			State.TiltSpeed = preset.TiltSpeed;
			State.ZoomSpeed = preset.ZoomSpeed;
			State.FocusSpeed = preset.FocusSpeed;
			State.PresetSpeed = preset.PlaybackSpeed;

			PanasonicCommandType command_type;
			Task task;

			// Pan/tilt and zoom are all-or-nothing: the first failure here stops the whole apply
			// and no later settings are sent.
			try
			{
				command_type = PanasonicHelper.PanTiltCommandType(_cameraType);
				// The pan/tilt command type varies by model; only the speed-capable variant adds
				// PlaybackSpeed to the parameters.
				task = SetPanTiltPosition(command_type, preset.PanPosition, preset.TiltPosition, preset.PlaybackSpeed, token);
				// Creating and awaiting each task both sit inside the try, so a failure at either
				// point is caught.
				await ExecutePanasonicTaskWithLogIfDebug(command_type, task);

				command_type = PanasonicCommandType.ZoomPositionControl;
				task = SetPosition(command_type, preset.ZoomPosition, "X3", token);
				await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
			}
			catch (Exception e)
			{
				throw new BusinessException("Applying Pan&Tilt or Zoom from Preset failed", e);
			}

			// From here each step has its own try, and failures are collected so that one rejected
			// setting does not stop the others.
			var exceptions = new List<Exception>();

			try
			{
				command_type = PanasonicCommandType.AutoFocusOnOffControl;
				// Focus mode goes before the manual focus position at the end, so a manual-focus
				// preset has focus set to manual before its position is sent.
				task = SetFocusMode(preset.FocusAuto ? CameraFocusType.Auto : CameraFocusType.Manual, token);
				await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
			}
			catch (Exception e)
			{
				exceptions.Add(e);
			}


			try
			{
				command_type = PanasonicCommandType.SceneFileControl;
				task = SetExposureMode(preset.AutomaticExposureMode, token);
				await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
			}
			catch (Exception e)
			{
				exceptions.Add(e);
			}

			// Iris, shutter and gain are applied only when exposure is not automatic, and the
			// inner block only when iris is manual. ExecuteSavePresetAsync saves these fields
			// under the same conditions.
			if (preset.AutomaticExposureMode != CameraExposureMode.Auto)
			{
				try
				{
					command_type = PanasonicCommandType.AutoIrisOnOffControl;
					task = SetIrisMode(preset.IrisAuto ? CameraIrisType.Auto : CameraIrisType.Manual, token);
					await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
				}
				catch (Exception e)
				{
					exceptions.Add(e);
				}

				if (!preset.IrisAuto)
				{
					try
					{
						command_type = PanasonicCommandType.IrisPositionControl;
						task = SetPosition(command_type, preset.IrisPosition, "X3", token);
						await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
					}
					catch (Exception e)
					{
						exceptions.Add(e);
					}

					try
					{
						// Shutter mode is switched before the value, and both use the same
						// ShutterSyncScan flag, so the value goes to the command family matching
						// the mode just set.
						if (preset.ShutterSyncScan)
						{
							command_type = PanasonicHelper.ShutterSyncModeCommandType(_cameraType);
							task = SetShutterSyncMode(command_type, token);
							await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
						}
						else
						{
							command_type = PanasonicHelper.ShutterStepModeCommandType(_cameraType);
							task = SetShutterStepMode(command_type, token);
							await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
						}
					}
					catch (Exception e)
					{
						exceptions.Add(e);
					}

					try
					{
						if (preset.ShutterSyncScan)
						{
							command_type = PanasonicHelper.ShutterSyncroValueCommandType(_cameraType);
							task = SetShutterSyncroValue(command_type, preset.ShutterSyncScanValue, token);
							await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
						}
						else
						{
							command_type = PanasonicHelper.ShutterStepValueCommandType(_cameraType);
							task = SetShutterStepValue(command_type, preset.ShutterValue, token);
							await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
						}
					}
					catch (Exception e)
					{
						exceptions.Add(e);
					}

					try
					{
						command_type = PanasonicCommandType.GainPositionControl;
						// ValidateGain adjusts the stored gain for the current model before
						// sending, so a preset saved on a different model is sent as a valid
						// value.
						task = SetPosition(command_type, PanasonicHelper.ValidateGain(_cameraType, preset.GainValue), "X2", token);
						await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
					}
					catch (Exception e)
					{
						exceptions.Add(e);
					}
				}
			}

			// The white-balance mode is sent before the gains or colour temperature that depend on
			// it.
			try
			{
				command_type = PanasonicCommandType.AwbModeControl;
				task = SetCameraWhiteBalanceType(preset.WhiteBalanceType, token);
				await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
			}
			catch (Exception e)
			{
				exceptions.Add(e);
			}

			try
			{
				// Manual mode restores blue then red gain offsets, ColorTemperature mode restores
				// only the colour value, and other modes send nothing more.
				if (preset.WhiteBalanceType == CameraWhiteBalanceType.Manual)
				{
					try
					{
						command_type = PanasonicHelper.BlueGainCommandType(_cameraType);
						task = SetWhiteBalanceGain(command_type, preset.BlueGainValue, token);
						await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
					}
					catch (Exception e)
					{
						exceptions.Add(e);
					}

					try
					{
						command_type = PanasonicHelper.RedGainCommandType(_cameraType);
						task = SetWhiteBalanceGain(command_type, preset.RedGainValue, token);
						await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
					}
					catch (Exception e)
					{
						exceptions.Add(e);
					}
				}
				else if (preset.WhiteBalanceType == CameraWhiteBalanceType.ColorTemperature)
				{
					try
					{
						command_type = PanasonicHelper.ColorTempValueCommandType(_cameraType);
						task = SetColorTemperature(command_type, preset.ColorTempValue, token);
						await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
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

			// Runs only for manual focus, after the focus mode step above has already tried to
			// switch to manual.
			if (!preset.FocusAuto)
			{
				try
				{
					command_type = PanasonicCommandType.FocusPositionControl;
					task = SetPosition(command_type, preset.FocusPosition, "X3", token);
					await ExecutePanasonicTaskWithLogIfDebug(command_type, task);
				}
				catch (Exception e)
				{
					exceptions.Add(e);
				}
			}

			// Errors are raised once, wrapped in an AggregateException in the order they happened,
			// after every remaining step has been tried.
			if (exceptions.Count > 0)
			{
				throw new BusinessException("One or more errors during ApplyPreset occurred.", new AggregateException(exceptions));
			}
		}

		/// <summary>
		/// Fills the preset from State after two refreshes. Fields that do not apply to the current
		/// modes are left as they were in the passed preset, not cleared.
		/// </summary>
		protected override async Task ExecuteSavePresetAsync(BaseCameraPreset base_preset, CancellationToken token)
		{
			var preset = (PanasonicCameraPreset)base_preset;

			preset.PanSpeed = State.PanSpeed;
			preset.TiltSpeed = State.TiltSpeed;
			preset.ZoomSpeed = State.ZoomSpeed;
			preset.FocusSpeed = State.FocusSpeed;
			preset.PlaybackSpeed = State.PresetSpeed;

			// The information refresh does not set pan or tilt, so they need their own position
			// query, done before the refresh.
			await UpdatePanTiltState(token);
			preset.PanPosition = State.PanValue;
			preset.TiltPosition = State.TiltValue;

			// Refreshes zoom, focus, exposure, iris, shutter, gain and white balance, so the
			// values below come from the camera, not from earlier sends. A camera in standby
			// throws here.
			await ExecuteUpdateStateAsync(token);

			preset.ZoomPosition = State.ZoomValue;

			// Every focus mode except Manual is saved as auto focus.
			preset.FocusAuto = !(State.FocusMode == CameraFocusType.Manual);
			if (!preset.FocusAuto)
				preset.FocusPosition = State.FocusValue;

			preset.AutomaticExposureMode = State.ExposureMode;

			// Mirrors the conditions used in ExecuteApplyPresetAsync, so only values that a later
			// apply will send are saved.
			if (preset.AutomaticExposureMode != CameraExposureMode.Auto)
			{
				preset.IrisAuto = State.PanasonicIrisMode == CameraIrisType.Auto;
				if (!preset.IrisAuto)
				{
					preset.IrisPosition = State.IrisValue;
					preset.ShutterSyncScan = State.PanasonicShutterMode == CameraShutterType.Auto;
					if (preset.ShutterSyncScan)
						preset.ShutterSyncScanValue = State.SyncroScanValue;
					else
						preset.ShutterValue = State.ShutterValue;

					// Auto gain is saved as the fixed 128 that ExecuteGainAsync sends for Auto;
					// otherwise the validated manual gain is saved.
					if (State.PanasonicGainMode == CameraGainType.Auto)
						preset.GainValue = 128;
					else
						preset.GainValue = PanasonicHelper.ValidateGain(_cameraType, State.GainValue);
				}
			}

			preset.WhiteBalanceType = State.WhiteBalanceMode;
			switch (preset.WhiteBalanceType)
			{
				case CameraWhiteBalanceType.Manual:
					preset.RedGainValue = State.RedGainValue;
					preset.BlueGainValue = State.BlueGainValue;
					break;
				case CameraWhiteBalanceType.ColorTemperature:
					preset.ColorTempValue = State.ColorTempValue;
					break;
			}
		}

		/// <summary>
		/// One information query refreshes almost all of State. An empty reply changes nothing, and
		/// a reply reporting standby throws BusinessException.
		/// </summary>
		protected override async Task ExecuteUpdateStateAsync(CancellationToken token)
		{
			var command = PanasonicCommandFactory.Build(PanasonicCommandType.CameraInformation, null);
			var camera_info = await _controller.QueryAsync(command, token);

			UpdateAlmostAllState(camera_info);
		}

		/// <summary>
		/// The reply is split into two equal halves, pan first and then tilt. For example,
		/// "12AB34CD" gives "12AB" and "34CD". With an odd length the last character is dropped.
		/// </summary>
		private async Task UpdatePanTiltState(CancellationToken token)
		{
			var pan_tilt_position_query = PanasonicCommandFactory.Build(PanasonicCommandType.PanTiltPositionQuery, null);
			var position_info = await _controller.QueryAsync(pan_tilt_position_query, token);

			var half_length = position_info.Length / 2;
			var pan_value_string = position_info.Substring(0, half_length);
			var tilt_value_string = position_info.Substring(half_length, half_length);

			var pan_value = PanasonicHelper.FromHexString(pan_value_string);
			var tilt_value = PanasonicHelper.FromHexString(tilt_value_string);

			State.PanValue = pan_value;
			State.TiltValue = tilt_value;
		}

		/// <summary>
		/// Each parameter is optional and is applied only when present. When two keys fill the same
		/// State field (for example the old and new focus, iris, shutter and gain keys), the later
		/// check wins if both appear.
		/// </summary>
		private void UpdateAlmostAllState(string camera_info)
		{
			if (string.IsNullOrEmpty(camera_info))
				return;

			var parser = new PanasonicCameraInfoParser(camera_info);

			// The model is read first because the scene, gain and white-balance conversions below
			// depend on `_cameraType`.
			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.ModelName, out var model_name_string))
				_cameraType = PanasonicHelper.ModelToCameraType(model_name_string);

			// Standby throws before any State field is updated.
			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.PowerOnOffStatus, out var power_mode_string))
			{
				var power_mode = PanasonicHelper.ToCameraPowerMode(power_mode_string);
				if (power_mode == CameraPowerMode.Off)
					throw new BusinessException("Standby mode");
			}

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.ZoomPosition, out var zoom_position_string))
				State.ZoomValue = PanasonicHelper.FromHexString(zoom_position_string);

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.FocusAutoManual, out var focus_type_string))
				State.FocusMode = PanasonicHelper.ToCameraFocusType(focus_type_string);

			// The FocusMode key is checked after FocusAutoManual, so it overrides it when both are
			// present.
			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.FocusMode, out var focus_mode_string))
				State.FocusMode = PanasonicHelper.ToCameraFocusType(focus_mode_string);

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.FocusPosition, out var focus_position_string))
				State.FocusValue = PanasonicHelper.FromHexString(focus_position_string);

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.Scene, out var scene_number_string))
				State.ExposureMode = PanasonicHelper.ToCameraExposureMode(_cameraType, scene_number_string);

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.IrisAutoManual, out var iris_mode_string))
				State.PanasonicIrisMode = PanasonicHelper.ToCameraIrisType(iris_mode_string);

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.IrisMode, out var iris_mode_type_string))
				State.PanasonicIrisMode = PanasonicHelper.ToCameraIrisType(iris_mode_type_string);

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.IrisPosition, out var iris_position_string))
				State.IrisValue = PanasonicHelper.FromHexString(iris_position_string);

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.Frequency, out var frequency_mode_string))
				_frequencyMode = PanasonicHelper.ToFrequencyMode(frequency_mode_string);

			// A single position value gives both the shutter mode and, only in manual mode, the
			// step value, so a sync position keeps the last manual step.
			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.ShutterPosition, out var shutter_position_string))
			{
				var shutter_position = PanasonicHelper.FromHexString(shutter_position_string);
				State.PanasonicShutterMode = PanasonicHelper.ToOldShutterMode(shutter_position);
				if (State.PanasonicShutterMode == CameraShutterType.Manual)
					State.ShutterValue = shutter_position;
			}

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.ShutterSyncPosition, out var shutter_sync_position_string))
				State.SyncroScanValue = PanasonicHelper.FromHexString(shutter_sync_position_string);

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.ShutterStepValue, out var shutter_step_value_string))
				State.ShutterValue = PanasonicHelper.FromHexString(shutter_step_value_string);

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.ShutterSyncValue, out var shutter_sync_value_string))
				State.SyncroScanValue = PanasonicHelper.FromHexString(shutter_sync_value_string);

			// The ShutterMode key overrides any mode derived from ShutterPosition. When the helper
			// reports it as off, the step value becomes 0, which the manual display shows as
			// "Close".
			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.ShutterMode, out var shutter_mode_string))
			{
				State.PanasonicShutterMode = PanasonicHelper.ToNewShutterMode(shutter_mode_string);
				if (PanasonicHelper.IsOffNewShutterMode(shutter_mode_string))
					State.ShutterValue = 0;
			}

			// Gain mode always follows the reported position, but GainValue changes only when the
			// mode is manual, so auto keeps the last manual gain for a later switch back.
			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.Gain, out var gain_value_string))
			{
				var gain_position = PanasonicHelper.FromHexString(gain_value_string);
				State.PanasonicGainMode = PanasonicHelper.ToGainMode(gain_position);
				if (State.PanasonicGainMode == CameraGainType.Manual)
					State.GainValue = PanasonicHelper.ValidateGain(_cameraType, gain_position);
			}

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.AwbMode, out var awb_mode_id_string))
				State.WhiteBalanceMode = PanasonicHelper.ToCameraWhiteBalanceType(_cameraType, awb_mode_id_string);

			// The old and new gain keys use different conversions into the same offset fields; the
			// new keys, checked after, win if both appear.
			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.BGain, out var blue_gain_string))
				State.BlueGainValue = PanasonicHelper.OffsetFromOldWhiteBalanceGain(PanasonicHelper.FromHexString(blue_gain_string));

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.RGain, out var red_gain_string))
				State.RedGainValue = PanasonicHelper.OffsetFromOldWhiteBalanceGain(PanasonicHelper.FromHexString(red_gain_string));

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.BGain3A, out var new_blue_gain_string))
				State.BlueGainValue = PanasonicHelper.OffsetFromNewWhiteBalanceGain(PanasonicHelper.FromHexString(new_blue_gain_string));

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.RGain39, out var new_red_gain_string))
				State.RedGainValue = PanasonicHelper.OffsetFromNewWhiteBalanceGain(PanasonicHelper.FromHexString(new_red_gain_string));

			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.ColorTemperatureOsdB1, out var color_temp_string))
				State.ColorTempValue = PanasonicHelper.FromHexString(color_temp_string);

			// The value may carry a suffix after ':', as in "00C80:0", the layout
			// SetColorTemperature sends; only the part before the colon is parsed as hex.
			if (parser.TryGetParameterValue(PanasonicCameraParameterInfoType.ColorTemperatureOsi20, out var color_temp_value_string))
			{
				var sepPos = color_temp_value_string.IndexOf(':');
				if (sepPos != -1)
					color_temp_value_string = color_temp_value_string.Substring(0, sepPos);
				State.ColorTempValue = PanasonicHelper.FromHexString(color_temp_value_string);
			}
		}

		#region Get commands

		private async Task<string> GetModel(CancellationToken token)
		{
			var command = PanasonicCommandFactory.Build(PanasonicCommandType.ModelNumberQuery, null);
			return await _controller.QueryAsync(command, token);
		}

		[Obsolete("Not used, but was working")]
		private async Task<string> GetVersion(CancellationToken token)
		{
			var command = PanasonicCommandFactory.Build(PanasonicCommandType.SoftwareVersionQuery, null);
			return await _controller.QueryAsync(command, token);
		}

		/// <summary>
		/// Returns whatever power mode the helper maps the raw reply to;
		/// ExecuteCheckConnectionAsync only tests it for Off.
		/// </summary>
		private async Task<CameraPowerMode> GetPowerMode(CancellationToken token)
		{
			var command = PanasonicCommandFactory.Build(PanasonicCommandType.PowerOnStandbyQuery, null);
			var power_mode_string = await _controller.QueryAsync(command, token);
			return PanasonicHelper.ToCameraPowerMode(power_mode_string);
		}
		#endregion
		#region Pan Tilt commands

		/// <summary>
		/// Pan and tilt are each sent as four uppercase hex digits. The speed variant adds (speed −
		/// 1) as two hex digits and a trailing "2". For example pan 4660, tilt 43981 and speed 29
		/// give "1234ABCD1C2".
		/// </summary>
		private async Task SetPanTiltPosition(PanasonicCommandType command_type, int pan_value, int tilt_value, int speed_value, CancellationToken token)
		{
			string parameters = $"{pan_value:X4}{tilt_value:X4}";

			if (command_type == PanasonicCommandType.PanTiltWithSpeedControl)
			{
				var target_speed = (speed_value - 1).ToString("X2");
				parameters = $"{parameters}{target_speed}2";
			}

			var command = PanasonicCommandFactory.Build(command_type, parameters);
			await _controller.QueryAsync(command, token);

			// State changes only after the query completes, so a failed send keeps the old
			// position.
			State.PanValue = pan_value;
			State.TiltValue = tilt_value;
		}

		#endregion
		#region Focus commands

		/// <summary>
		/// Anything other than Auto sends "0". The mode passed in is stored as given once the
		/// command completes.
		/// </summary>
		private async Task SetFocusMode(CameraFocusType mode, CancellationToken token)
		{
			var parameters = mode == CameraFocusType.Auto ? "1" : "0";
			var command = PanasonicCommandFactory.Build(PanasonicCommandType.AutoFocusOnOffControl, parameters);
			await _controller.QueryAsync(command, token);

			State.FocusMode = mode;
		}

		/// <summary>
		/// Sends a focus speed command built from the direction and State.FocusSpeed;
		/// State.FocusValue is not changed here.
		/// </summary>
		private async Task SetFocusPosition(CameraFocusType focus_type, CancellationToken token)
		{
			var target_speed = PanasonicHelper.GetPanasonicSpeed(focus_type, State.FocusSpeed);
			var command = PanasonicCommandFactory.Build(PanasonicCommandType.FocusSpeedControl, target_speed);

			await _controller.QueryAsync(command, token);
		}

		#endregion

		#region Exposure commands

		private async Task SetExposureMode(CameraExposureMode mode, CancellationToken token)
		{
			var scene_mode = ExposureModeToStringValue(mode);
			var command = PanasonicCommandFactory.Build(PanasonicCommandType.SceneFileControl, scene_mode);
			await _controller.QueryAsync(command, token);

			State.ExposureMode = mode;
		}

		/// <summary>
		/// Auto maps to "3" on the AwUe20Series and "4" on every other type; every non-Auto mode
		/// maps to "1".
		/// </summary>
		private string ExposureModeToStringValue(CameraExposureMode exposure_mode)
		{
			var AERestore = _cameraType == CameraType.AwUe20Series ? @"3" : @"4";
			return exposure_mode == CameraExposureMode.Auto ? AERestore : @"1";
		}

		/// <summary>
		/// Anything other than Auto sends "0", and State keeps the mode passed in once the command
		/// completes.
		/// </summary>
		private async Task SetIrisMode(CameraIrisType mode, CancellationToken token)
		{
			var parameters = mode == CameraIrisType.Auto ? "1" : "0";
			var command = PanasonicCommandFactory.Build(PanasonicCommandType.AutoIrisOnOffControl, parameters);
			await _controller.QueryAsync(command, token);

			State.PanasonicIrisMode = mode;
		}
		#endregion

		#region Shutter commands

		/// <summary>
		/// Two command families: the position variant resends the current manual step value, and
		/// SetPosition derives the mode from it; the mode variant sends "1" and marks Manual. Other
		/// command types do nothing.
		/// </summary>
		private async Task SetShutterStepMode(PanasonicCommandType command_type, CancellationToken token)
		{
			switch (command_type)
			{
				case PanasonicCommandType.ShutterPositionControl:
					// "X" is a single hex digit for values up to 15, for example 10 becomes "A".
					await SetPosition(command_type, State.ShutterValue, "X", token);
					break;
				case PanasonicCommandType.ShutterModeControl:
					var command = PanasonicCommandFactory.Build(command_type, "1");
					await _controller.QueryAsync(command, token);
					State.PanasonicShutterMode = CameraShutterType.Manual;
					break;
			}
		}

		/// <summary>
		/// On the position variant, the step value goes 0→3→5 and then rises by one up to 10; at 10
		/// nothing is sent. The increment-command variant sends "01" and leaves State for the next
		/// refresh to update.
		/// </summary>
		private Task IncrementShutterStepValue(CancellationToken token)
		{
			var command_type = PanasonicHelper.ShutterStepIncCommandType(_cameraType);
			switch (command_type)
			{
				case PanasonicCommandType.ShutterPositionControl:
					int shutter_up_value;
					if (State.ShutterValue == 0)
						shutter_up_value = 3;
					else if (State.ShutterValue == 3)
						shutter_up_value = 5;
					else
					{
						shutter_up_value = State.ShutterValue + 1;
						if (shutter_up_value > 10)
							return Task.CompletedTask;
					}

					return SetPosition(command_type, shutter_up_value, "X", token);
				case PanasonicCommandType.ShutterStepIncControl:
					var command = PanasonicCommandFactory.Build(command_type, "01");
					return _controller.QueryAsync(command, token);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// The reverse of the increment sequence: 5→3, 3→0, other values drop by one, and at 0
		/// nothing is sent. The decrement-command variant also leaves State unchanged.
		/// </summary>
		private Task DecrementShutterStepValue(CancellationToken token)
		{
			var command_type = PanasonicHelper.ShutterStepDecCommandType(_cameraType);
			switch (command_type)
			{
				case PanasonicCommandType.ShutterPositionControl:
					int shutter_dn_value;
					if (State.ShutterValue == 5)
						shutter_dn_value = 3;
					else if (State.ShutterValue == 3)
						shutter_dn_value = 0;
					else
					{
						shutter_dn_value = State.ShutterValue - 1;
						if (shutter_dn_value < 0)
							return Task.CompletedTask;
					}

					return SetPosition(command_type, shutter_dn_value, "X", token);
				case PanasonicCommandType.ShutterStepDecControl:
					var command = PanasonicCommandFactory.Build(command_type, "01");
					return _controller.QueryAsync(command, token);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// The position variant uses one hex digit and the step-value variant four. SetPosition
		/// stores the value into State only for the position variant.
		/// </summary>
		private Task SetShutterStepValue(PanasonicCommandType command_type, int value, CancellationToken token)
		{
			switch (command_type)
			{
				case PanasonicCommandType.ShutterPositionControl:
					return SetPosition(command_type, value, "X", token);
				case PanasonicCommandType.ShutterStepValControl:
					return SetPosition(command_type, value, "X4", token);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// The position variant sends the fixed position 11 and lets SetPosition derive the mode
		/// from it; the mode variant sends "2" and marks Auto directly.
		/// </summary>
		private async Task SetShutterSyncMode(PanasonicCommandType command_type, CancellationToken token)
		{
			switch (command_type)
			{
				case PanasonicCommandType.ShutterPositionControl:
					await SetPosition(command_type, 11, "X", token);
					break;
				case PanasonicCommandType.ShutterModeControl:
					var command = PanasonicCommandFactory.Build(command_type, "2");
					await _controller.QueryAsync(command, token);
					State.PanasonicShutterMode = CameraShutterType.Auto;
					break;
			}
		}

		/// <summary>
		/// The position variant increments State.SyncroScanValue and stops at 255, which is "0FF"
		/// in X3. The command variant sends "01" without updating State.
		/// </summary>
		private Task IncrementShutterSyncroValue(CancellationToken token)
		{
			var command_type = PanasonicHelper.ShutterSyncroIncCommandType(_cameraType);
			int shutter_up_value;
			switch (command_type)
			{
				case PanasonicCommandType.ShutterSyncPositionControl:
					shutter_up_value = State.SyncroScanValue + 1;
					if (shutter_up_value > 255)
						return Task.CompletedTask;
					return SetPosition(command_type, shutter_up_value, "X3", token);
				case PanasonicCommandType.ShutterSyncroIncControl:
					var command = PanasonicCommandFactory.Build(command_type, "01");
					return _controller.QueryAsync(command, token);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// The position variant decrements down to 1 and sends nothing below that; the command
		/// variant sends "01" without updating State.
		/// </summary>
		private Task DecrementShutterSyncroValue(CancellationToken token)
		{
			var command_type = PanasonicHelper.ShutterSyncroDecCommandType(_cameraType);
			int shutter_dn_value;
			switch (command_type)
			{
				case PanasonicCommandType.ShutterSyncPositionControl:
					shutter_dn_value = State.SyncroScanValue - 1;
					if (shutter_dn_value < 1)
						return Task.CompletedTask;
					return SetPosition(command_type, shutter_dn_value, "X3", token);
				case PanasonicCommandType.ShutterSyncroDecControl:
					var command = PanasonicCommandFactory.Build(command_type, "01");
					return _controller.QueryAsync(command, token);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// The position variant sends three hex digits and updates State through SetPosition. The
		/// value-control variant sends five and leaves State to the next refresh.
		/// </summary>
		private Task SetShutterSyncroValue(PanasonicCommandType command_type, int value, CancellationToken token)
		{
			switch (command_type)
			{
				case PanasonicCommandType.ShutterSyncPositionControl:
					return SetPosition(command_type, value, "X3", token);
				case PanasonicCommandType.ShutterSyncroValControl:
					return SetPosition(command_type, value, "X5", token);
			}

			return Task.CompletedTask;
		}

		#endregion

		#region White balance commands

		/// <summary>
		/// The mode code depends on the camera type. State.WhiteBalanceMode is set only after the
		/// command succeeds.
		/// </summary>
		private async Task SetCameraWhiteBalanceType(CameraWhiteBalanceType mode, CancellationToken token)
		{
			var value = PanasonicHelper.WhiteBalanceToStringValue(_cameraType, mode);
			var command = PanasonicCommandFactory.Build(PanasonicCommandType.AwbModeControl, value);
			await _controller.QueryAsync(command, token);

			State.WhiteBalanceMode = mode;
		}

		/// <summary>
		/// Converts the offset kept in State or the preset into the camera's gain value, formatted
		/// as this camera type needs, before the generic send.
		/// </summary>
		private Task SetWhiteBalanceGain(PanasonicCommandType command, int value, CancellationToken token)
		{
			var SendVal = PanasonicHelper.OffsetToCameraWhiteBalanceGain(_cameraType, value);
			var format = PanasonicHelper.WhiteBalanceGainFormat(_cameraType);
			return SetPosition(command, SendVal, format, token);
		}

		/// <summary>
		/// The B1 variant goes through SetPosition, which records the value. The Osi variant sends
		/// five hex digits plus ":0", for example 3200 gives "00C80:0", and records the value
		/// itself. Other command types do nothing.
		/// </summary>
		private async Task SetColorTemperature(PanasonicCommandType command_type, int value, CancellationToken token)
		{
			switch (command_type)
			{
				case PanasonicCommandType.ColorTemperatureB1Control:
					await SetPosition(command_type, value, "X3", token);
					break;
				case PanasonicCommandType.ColorTemperatureOsiControl:
					var command = PanasonicCommandFactory.Build(command_type, $"{value:X5}:0");
					await _controller.QueryAsync(command, token);
					State.ColorTempValue = value;
					break;
			}
		}

		/// <summary>
		/// The B1 variant steps the stored value and stops above 75. The Osi variant sends "01" and
		/// leaves State to the next refresh.
		/// </summary>
		private Task IncrementColorTemperature(CancellationToken token)
		{
			var command_type = PanasonicHelper.ColorTempIncCommandType(_cameraType);

			switch (command_type)
			{
				case PanasonicCommandType.ColorTemperatureB1Control:
					var colour_temp = State.ColorTempValue + 1;
					if (colour_temp > 75)
						return Task.CompletedTask;

					return SetPosition(command_type, colour_temp, "X3", token);
				case PanasonicCommandType.ColorTemperatureOsiInc:
					var command = PanasonicCommandFactory.Build(command_type, "01");
					return _controller.QueryAsync(command, token);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// The B1 variant stops below 0; the Osi variant sends "01" without changing State.
		/// </summary>
		private Task DecrementColorTemperature(CancellationToken token)
		{
			var command_type = PanasonicHelper.ColorTempDecCommandType(_cameraType);

			switch (command_type)
			{
				case PanasonicCommandType.ColorTemperatureB1Control:
					var color_temp = State.ColorTempValue - 1;
					if (color_temp < 0)
						return Task.CompletedTask;

					return SetPosition(command_type, color_temp, "X3", token);
				case PanasonicCommandType.ColorTemperatureOsiDec:
					var command = PanasonicCommandFactory.Build(command_type, "01");
					return _controller.QueryAsync(command, token);
			}

			return Task.CompletedTask;
		}

		#endregion

		#region Generic commands
		/// <summary>
		/// Formats the value with the given .NET hex format, sends it, and after success copies it
		/// into the State field that matches the command type. Types with no case here, such as the
		/// step-value and synchro-value controls, leave State unchanged.
		/// </summary>
		private async Task SetPosition(PanasonicCommandType type, int value, string format, CancellationToken token)
		{
			var command = PanasonicCommandFactory.Build(type, value.ToString(format));
			await _controller.QueryAsync(command, token);

			switch (type)
			{
				case PanasonicCommandType.ZoomPositionControl:
					State.ZoomValue = value;
					break;
				case PanasonicCommandType.FocusPositionControl:
					State.FocusValue = value;
					break;
				case PanasonicCommandType.IrisPositionControl:
					State.IrisValue = value;
					break;
				case PanasonicCommandType.ShutterPositionControl:
					// For shutter and gain, the mode is derived from the value, and the value
					// field is stored only when that mode is Manual.
					State.PanasonicShutterMode = PanasonicHelper.ToOldShutterMode(value);
					if (State.PanasonicShutterMode == CameraShutterType.Manual)
						State.ShutterValue = value;
					break;
				case PanasonicCommandType.ShutterSyncPositionControl:
					State.SyncroScanValue = value;
					break;
				case PanasonicCommandType.GainPositionControl:
					State.PanasonicGainMode = PanasonicHelper.ToGainMode(value);
					if (State.PanasonicGainMode == CameraGainType.Manual)
						State.GainValue = value;
					break;
				case PanasonicCommandType.BlueGainControl:
					State.BlueGainValue = value;
					break;
				case PanasonicCommandType.RedGainControl:
					State.RedGainValue = value;
					break;
				case PanasonicCommandType.ColorTemperatureB1Control:
					State.ColorTempValue = value;
					break;
			}
		}

		/// <summary>
		/// Hands back the same task, so awaiting the result awaits the command itself; command_type
		/// has no effect.
		/// </summary>
		private Task ExecutePanasonicTaskWithLogIfDebug(PanasonicCommandType command_type, Task task)
		{
			return task;
		}

		#endregion

		#endregion

		/// <summary>
		/// A static table of engine settings for speeds and white-balance gain offsets, passed to
		/// the base constructor and shared by every instance.
		/// </summary>
		private static readonly IReadOnlyDictionary<CameraEngineType, EngineValue> _engineValues = new Dictionary<CameraEngineType, EngineValue>
		{
			{ CameraEngineType.PanSpeed, new EngineValue(1, 49, 24, 1) },
			{ CameraEngineType.TiltSpeed, new EngineValue(1, 49, 20, 1) },
			{ CameraEngineType.ZoomSpeed, new EngineValue(1, 49, 24, 1) },
			{ CameraEngineType.FocusSpeed, new EngineValue(1, 49, 24, 1) },
			{ CameraEngineType.PresetSpeed, new EngineValue(1, 29, 29, 1) },
			{ CameraEngineType.BlueGainValue, new EngineValue(-30, 30, 0, 1) },
			{ CameraEngineType.RedGainValue, new EngineValue(-30, 30, 0, 1)  }
		};

		/// <summary>
		/// Disposes the base first and then the controller this driver was given.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			_controller.Dispose();
		}
	}
}
