/*
 * Emulates a camera in software: each Execute* override checks the mode held in the base class
 * State, changes a value held by an EmulationLocalCameraState, and copies the result back into
 * State as if a device had replied. The static _engineValues table is given both to the base class
 * and to the emulated state. Pan, tilt, zoom and focus commands record a move type, wait 100 ms
 * and then read positions back. Exposure and white-balance commands refuse to act in the wrong
 * mode with CURRENT_MODE_ERROR. ExecuteUpdateStateAsync copies the emulated positions and levels
 * into State, and the preset methods map between State and a ViscaCameraPreset.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CommonUtils.Exceptions;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers.Visca;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.Drivers.Emulation
{
    public class EmulationCameraDriver : BaseCameraDriver
    {
        /// <summary>
        /// Because the table is static, every driver instance shares it and the EngineValue objects
        /// in it. The speed entries use fixed numbers and the position and level entries come from
        /// DefaultEngineValue. DefaultEngineValue is a property that builds a new EngineValue on
        /// each read, so the eight entries that use it hold eight separate objects, not one shared
        /// instance.
        /// </summary>
        private static readonly Dictionary<CameraEngineType, EngineValue> _engineValues
            = new Dictionary<CameraEngineType, EngineValue>
            {
                [CameraEngineType.PanSpeed] = new EngineValue(1, 24, 24, 1),
                [CameraEngineType.TiltSpeed] = new EngineValue(1, 20, 20, 1),
                [CameraEngineType.ZoomSpeed] = new EngineValue(1, 7, 7, 1),
                [CameraEngineType.FocusSpeed] = new EngineValue(1, 7, 1, 1),
                [CameraEngineType.PresetSpeed] = new EngineValue(1, 30, 30, 1),
                [CameraEngineType.PanValue] = DefaultEngineValue,
                [CameraEngineType.TiltValue] = DefaultEngineValue,
                [CameraEngineType.ZoomValue] = DefaultEngineValue,
                [CameraEngineType.FocusValue] = DefaultEngineValue,
                [CameraEngineType.IrisValue] = DefaultEngineValue,
                [CameraEngineType.ShutterValue] = DefaultEngineValue,
                [CameraEngineType.GainValue] = DefaultEngineValue,
                [CameraEngineType.ColorTempValue] = DefaultEngineValue,
                [CameraEngineType.RedGainValue] = new EngineValue(0, 255, 127, 1),
                [CameraEngineType.BlueGainValue] = new EngineValue(0, 255, 127, 1)
            };

        /// <summary>
        /// Thrown as a BusinessException whenever a command does not fit the current focus,
        /// exposure or white-balance mode. ViscaPacketAggregator throws the same text for error
        /// code 0x41.
        /// </summary>
        private const string CURRENT_MODE_ERROR = "Command not executable (due to current conditions)";

        private readonly EmulationLocalCameraState _cameraState;
        private readonly string _name;

        /// <summary>
        /// This is read inside the static initializer of _engineValues. As a property rather than a
        /// field, it works even though it is declared after that table, and each read yields a
        /// fresh instance.
        /// </summary>
        private static EngineValue DefaultEngineValue => new EngineValue(0, 10000, EmulationLocalCameraState.DEFAULT_VALUE, 1);

        public EmulationCameraDriver(DeviceConfig config, Solrovan.Sys.IDebugLog logger, int request_timeout_ms, TimeSpan update_state_timeout, TimeSpan keep_alive_timeout)
            : base(config, logger, request_timeout_ms, update_state_timeout, keep_alive_timeout, _engineValues)
        {
            _name = config.Name;
            // The emulated state is built from the shared static table. This driver owns it and
            // disposes it in Dispose.
            _cameraState = new EmulationLocalCameraState(_engineValues);
        }

        protected override Task ExecuteCheckConnectionAsync(CancellationToken token)
        {
            // A device whose configured name equals TEST_BAD_CONNECTION always fails the check,
            // with that same constant as the exception message. For any other name, the check
            // succeeds exactly when a state refresh succeeds.
            if (_name == EmulationLocalCameraState.TEST_BAD_CONNECTION)
            {
                // Returned as a faulted task rather than thrown, so the exception surfaces when
                // the caller awaits, not at the call itself.
                return Task.FromException(new BusinessException(EmulationLocalCameraState.TEST_BAD_CONNECTION));
            }

            return ExecuteUpdateStateAsync(token);
        }

        public override string ProtocolInfo => Resources.EmulationProtocolInfo;

        protected override async Task ExecutePanTiltAsync(CameraMoveType move_type, CancellationToken token)
        {
            // The move type goes to the emulated state before the wait. If the token is cancelled,
            // Task.Delay throws and State is not touched.
            _cameraState.MoveType = move_type;
            await Task.Delay(100, token);

            // Only moves that end at a known position copy pan and tilt back now. For other move
            // types, State keeps its old values until ExecuteUpdateStateAsync reads the emulated
            // ones.
            if (move_type == CameraMoveType.AbsolutePosition
                || move_type == CameraMoveType.Home)
            {
                State.PanValue = _cameraState.GetEngineValue(CameraEngineType.PanValue).Value;
                State.TiltValue = _cameraState.GetEngineValue(CameraEngineType.TiltValue).Value;
            }

            // Home also reads the zoom position back, on top of pan and tilt.
            if (move_type == CameraMoveType.Home)
            {
                State.ZoomValue = _cameraState.GetEngineValue(CameraEngineType.ZoomValue).Value;
            }
        }

        protected override async Task ExecuteZoomAsync(CameraZoomType zoom_type, CancellationToken token)
        {
            _cameraState.ZoomType = zoom_type;
            await Task.Delay(100, token);

            // Only an absolute zoom updates State here. Other zoom types show up at the next
            // ExecuteUpdateStateAsync.
            if (zoom_type == CameraZoomType.AbsolutePosition)
            {
                State.ZoomValue = _cameraState.GetEngineValue(CameraEngineType.ZoomValue).Value;
            }
        }

        protected override async Task ExecuteFocusAsync(CameraFocusType focus_type, CancellationToken token)
        {
            // In Auto focus mode the manual commands Up, Down and Stop are refused. Auto, Manual
            // and any other value still reach the switch below, so the focus mode can be changed
            // from any mode.
            if (State.FocusMode == CameraFocusType.Auto)
            {
                if (focus_type == CameraFocusType.Up
                    || focus_type == CameraFocusType.Down
                    || focus_type == CameraFocusType.Stop)
                {
                    throw new BusinessException(CURRENT_MODE_ERROR);
                }
            }

            switch (focus_type)
            {
                // Up and Down only record the direction, with no delay. The resulting focus value
                // reaches State on Stop or on a state refresh.
                case CameraFocusType.Up:
                case CameraFocusType.Down:
                    _cameraState.FocusType = focus_type;
                    break;
                // Stop waits before recording the type and reading the focus position back, so a
                // cancelled token leaves both the focus type and State unchanged.
                case CameraFocusType.Stop:
                    await Task.Delay(100, token);
                    _cameraState.FocusType = focus_type;
                    State.FocusValue = _cameraState.GetEngineValue(CameraEngineType.FocusValue).Value;
                    break;
                case CameraFocusType.Auto:
                case CameraFocusType.Manual:
                    // Chained assignment: the type goes into the emulated state first, then the
                    // same value goes into State.FocusMode.
                    State.FocusMode = _cameraState.FocusType = focus_type;
                    break;
                default:
                    break;
            }
        }

        protected override Task ExecuteExposureModeAsync(CameraExposureMode exposure_mode, CancellationToken token)
        {
            // The assignment expression yields the new mode, so the mode is stored synchronously
            // and the returned task is already complete. No mode check applies to this command.
            return Task.FromResult(State.ExposureMode = exposure_mode);
        }

        protected override Task ExecuteIrisAsync(CameraIrisType iris_type, CancellationToken token)
        {
            // Iris is refused in Auto and ShutterPriority modes. ExecuteShutterAsync refuses the
            // mirror pair, Auto and IrisPriority.
            if (State.ExposureMode == CameraExposureMode.Auto
                || State.ExposureMode == CameraExposureMode.ShutterPriority)
            {
                throw new BusinessException(CURRENT_MODE_ERROR);
            }

            var v = _cameraState.GetEngineValue(CameraEngineType.IrisValue);

            // Types other than Up and Down change nothing, so they just republish the current iris
            // value to State. The shutter and gain switches below behave the same way.
            switch (iris_type)
            {
                case CameraIrisType.Up:
                    v.ChangeValue(ValueChangeType.Increment);
                    break;
                case CameraIrisType.Down:
                    v.ChangeValue(ValueChangeType.Decrement);
                    break;
            }

            State.IrisValue = v.Value;
            return Task.CompletedTask;
        }

        protected override Task ExecuteShutterAsync(CameraShutterType shutter_type, CancellationToken token)
        {
            if (State.ExposureMode == CameraExposureMode.Auto
                || State.ExposureMode == CameraExposureMode.IrisPriority)
            {
                throw new BusinessException(CURRENT_MODE_ERROR);
            }

            var v = _cameraState.GetEngineValue(CameraEngineType.ShutterValue);

            switch (shutter_type)
            {
                case CameraShutterType.Up:
                    v.ChangeValue(ValueChangeType.Increment);
                    break;
                case CameraShutterType.Down:
                    v.ChangeValue(ValueChangeType.Decrement);
                    break;
            }

            State.ShutterValue = v.Value;
            return Task.CompletedTask;
        }

        protected override Task ExecuteGainAsync(CameraGainType gain_type, CancellationToken token)
        {
            // Gain is the only exposure value that needs fully Manual exposure; every other mode
            // is refused.
            if (State.ExposureMode != CameraExposureMode.Manual)
            {
                throw new BusinessException(CURRENT_MODE_ERROR);
            }

            var v = _cameraState.GetEngineValue(CameraEngineType.GainValue);

            switch (gain_type)
            {
                case CameraGainType.Up:
                    v.ChangeValue(ValueChangeType.Increment);
                    break;
                case CameraGainType.Down:
                    v.ChangeValue(ValueChangeType.Decrement);
                    break;
            }

            State.GainValue = v.Value;
            return Task.CompletedTask;
        }

        protected override Task ExecuteWhiteBalanceAsync(CameraWhiteBalanceType wb_type, CancellationToken token)
        {
            // The color temperature engine value is fetched up front, although only High, Low,
            // Indoor and Outdoor change it.
            var v = _cameraState.GetEngineValue(CameraEngineType.ColorTempValue);
            switch (wb_type)
            {
                case CameraWhiteBalanceType.High:
                case CameraWhiteBalanceType.Low:
                    // Stepping the temperature needs ColorTemperature mode. In any other
                    // white-balance mode, High and Low are refused.
                    if (State.WhiteBalanceMode != CameraWhiteBalanceType.ColorTemperature)
                    {
                        throw new BusinessException(CURRENT_MODE_ERROR);
                    }

                    var valueToChange = wb_type == CameraWhiteBalanceType.High
                        ? ValueChangeType.Increment
                        : ValueChangeType.Decrement;
                    v.ChangeValue(valueToChange);
                    State.ColorTempValue = v.Value;
                    break;
                case CameraWhiteBalanceType.Indoor:
                case CameraWhiteBalanceType.Outdoor:
                    State.WhiteBalanceMode = wb_type;
                    // Indoor and Outdoor set the mode and write a fixed value straight into the
                    // engine value, 3200 for Indoor and 5600 for Outdoor, rather than going
                    // through ChangeValue.
                    v.Value = wb_type == CameraWhiteBalanceType.Indoor ? 3200 : 5600;
                    State.ColorTempValue = v.Value;
                    break;
                // These three only switch the mode. The stored color temperature and the red and
                // blue gains keep their values.
                case CameraWhiteBalanceType.Auto:
                case CameraWhiteBalanceType.Manual:
                case CameraWhiteBalanceType.ColorTemperature:
                    State.WhiteBalanceMode = wb_type;
                    break;
            }

            return Task.CompletedTask;
        }

        protected override Task ExecuteRedGainAsync(int red_gain_value, CancellationToken token)
        {
            // Red gain can only be set in Manual white balance; ExecuteBlueGainAsync applies the
            // same rule.
            if (State.WhiteBalanceMode != CameraWhiteBalanceType.Manual)
            {
                throw new BusinessException(CURRENT_MODE_ERROR);
            }

            var v = _cameraState.GetEngineValue(CameraEngineType.RedGainValue);

            // This is an inclusive range check against the engine value limits. For example, if
            // Max is 255, then 255 is accepted and 256 throws, leaving both stored values as they
            // were.
            if (red_gain_value < v.Min || red_gain_value > v.Max)
            {
                throw new ArgumentOutOfRangeException(nameof(red_gain_value));
            }

            // The value is stored into the engine value first, and the same number is then copied
            // into State.
            State.RedGainValue = v.Value = red_gain_value;
            return Task.CompletedTask;
        }

        protected override Task ExecuteBlueGainAsync(int blue_gain_value, CancellationToken token)
        {
            if (State.WhiteBalanceMode != CameraWhiteBalanceType.Manual)
            {
                throw new BusinessException(CURRENT_MODE_ERROR);
            }

            var v = _cameraState.GetEngineValue(CameraEngineType.BlueGainValue);

            if (blue_gain_value < v.Min || blue_gain_value > v.Max)
            {
                throw new ArgumentOutOfRangeException(nameof(blue_gain_value));
            }

            State.BlueGainValue = v.Value = blue_gain_value;
            return Task.CompletedTask;
        }

        protected override Task ExecuteApplyPresetAsync(BaseCameraPreset base_preset, CancellationToken token)
        {
            // The direct cast throws InvalidCastException for any preset that is not a
            // ViscaCameraPreset; ExecuteSavePresetAsync uses the same cast.
            var preset = (ViscaCameraPreset)base_preset;

            // Only State is written here. The emulated engine values keep their own numbers, so
            // the next ExecuteUpdateStateAsync copies those back over the positions and levels
            // applied here.
            State.PanSpeed = preset.PanSpeed;
            State.TiltSpeed = preset.TiltSpeed;
            State.ZoomSpeed = preset.ZoomSpeed;
            State.FocusSpeed = preset.FocusSpeed;
            State.PanValue = preset.PanPosition;
            State.TiltValue = preset.TiltPosition;
            State.ZoomValue = preset.ZoomPosition;
            // The focus position is applied only with manual focus. With auto focus,
            // State.FocusValue keeps its current value.
            if (preset.FocusAuto)
            {
                State.FocusMode = CameraFocusType.Auto;
            }
            else
            {
                State.FocusMode = CameraFocusType.Manual;
                State.FocusValue = preset.FocusPosition;
            }

            // Iris, shutter and gain are restored only for non-Auto exposure, which matches what
            // ExecuteSavePresetAsync stores.
            if (preset.AutomaticExposureMode != CameraExposureMode.Auto)
            {
                State.ExposureMode = preset.AutomaticExposureMode;
                State.IrisValue = preset.IrisPosition;
                State.ShutterValue = preset.ShutterValue;
                State.GainValue = preset.GainValue;
            }
            else
            {
                State.ExposureMode = CameraExposureMode.Auto;
            }

            // The white-balance mode is always applied. Red and blue gain are restored only for
            // Manual, and the temperature only for ColorTemperature.
            State.WhiteBalanceMode = preset.WhiteBalanceType;
            switch (preset.WhiteBalanceType)
            {
                case CameraWhiteBalanceType.Manual:
                    State.RedGainValue = preset.RedGainValue;
                    State.BlueGainValue = preset.BlueGainValue;
                    break;
                case CameraWhiteBalanceType.ColorTemperature:
                    State.ColorTempValue = preset.ColorTempValue;
                    break;
                default:
                    break;
            }

            return Task.CompletedTask;
        }

        protected override Task ExecuteSavePresetAsync(BaseCameraPreset base_preset, CancellationToken token)
        {
            var preset = (ViscaCameraPreset)base_preset;

            // State is copied into the preset in the same shape ExecuteApplyPresetAsync reads.
            // Fields skipped by the conditions below keep whatever the preset object already held.
            preset.PanSpeed = State.PanSpeed;
            preset.TiltSpeed = State.TiltSpeed;
            preset.ZoomSpeed = State.ZoomSpeed;
            preset.FocusSpeed = State.FocusSpeed;
            preset.PanPosition = State.PanValue;
            preset.TiltPosition = State.TiltValue;
            preset.ZoomPosition = State.ZoomValue;
            preset.FocusAuto = State.FocusMode == CameraFocusType.Auto;
            if (!preset.FocusAuto)
            {
                preset.FocusPosition = State.FocusValue;
            }
            preset.AutomaticExposureMode = State.ExposureMode;
            if (preset.AutomaticExposureMode != CameraExposureMode.Auto)
            {
                preset.IrisPosition = State.IrisValue;
                preset.ShutterValue = State.ShutterValue;
                preset.GainValue = State.GainValue;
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

            return Task.CompletedTask;
        }

        protected override async Task ExecuteUpdateStateAsync(CancellationToken token)
        {
            // StartAsync on the emulated state is awaited before any value is read. Speeds, the
            // exposure mode and the white-balance mode are not copied below; in this driver those
            // are held only in State.
            await _cameraState.StartAsync();

            State.PanValue = _cameraState.GetEngineValue(CameraEngineType.PanValue).Value;
            State.TiltValue = _cameraState.GetEngineValue(CameraEngineType.TiltValue).Value;
            State.ZoomValue = _cameraState.GetEngineValue(CameraEngineType.ZoomValue).Value;

            State.FocusMode = _cameraState.FocusType;
            State.FocusValue = _cameraState.GetEngineValue(CameraEngineType.FocusValue).Value;

            State.IrisValue = _cameraState.GetEngineValue(CameraEngineType.IrisValue).Value;
            State.ShutterValue = _cameraState.GetEngineValue(CameraEngineType.ShutterValue).Value;
            State.GainValue = _cameraState.GetEngineValue(CameraEngineType.GainValue).Value;

            State.ColorTempValue = _cameraState.GetEngineValue(CameraEngineType.ColorTempValue).Value;
            State.RedGainValue = _cameraState.GetEngineValue(CameraEngineType.RedGainValue).Value;
            State.BlueGainValue = _cameraState.GetEngineValue(CameraEngineType.BlueGainValue).Value;
        }

        /// <summary>
        /// Emulated values are shown as plain decimal integers, with no conversion to other units.
        /// The shutter, gain and color temperature methods below do the same.
        /// </summary>
        protected override string IrisValueToString(int value)
        {
            return value.ToString();
        }

        protected override string ShutterValueToString(int value)
        {
            return value.ToString();
        }

        protected override string GainValueToString(int value)
        {
            return value.ToString();
        }

        protected override string ColorTempValueToString(int value)
        {
            return value.ToString();
        }

        /// <summary>
        /// The base class is disposed first, then the emulated state this driver created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _cameraState.Dispose();
        }
    }
}
