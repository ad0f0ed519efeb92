/*
 * Drives a pan-tilt-zoom camera by turning each command hook of BaseCameraDriver into a
 * ViscaPacket built by ViscaPacketHelper and passing it to the injected controller. Motion and
 * focus commands use SendAsync, while mode and value settings and all reads use QueryAsync and get
 * a reply packet. The shared State object links the parts: movement reads its speeds, the refresh
 * methods write the modes and values they read back, and preset apply and save copy fields between
 * State and a ViscaCameraPreset. Reads choose which values to fetch from the current mode, decode
 * reply bytes 2 onward as 4-bit groups, and gather per-group failures so that one bad read does
 * not stop the rest.
 */
using CommonUtils.Exceptions;
using Solrovan.Sys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;

namespace VisualRadioPlugin.Drivers.Visca
{
    /// <summary>
    /// Reference:
    /// https://support.panasonic.biz/global/cs/professional/ptz_camera/aw_series/aw-he130/index_com.html
    /// </summary>
    public class ViscaCameraDriver : BaseCameraDriver
    {
        public const int CAMERA_MAX_ADDRESS = 7;

        protected readonly IDebugLog _logger;
        /// <summary>
        /// Every packet goes out through this controller. No other transport appears in this class.
        /// </summary>
        protected readonly ICameraController<ViscaPacket, ViscaPacket> _controller;

        /// <summary>
        /// Per-engine settings handed to the base constructor. The table covers only the four
        /// speeds and the red and blue gains, so the other engine types get nothing from this
        /// driver. It is static and read-only, so every driver instance shares the same table.
        /// </summary>
        private static readonly IReadOnlyDictionary<CameraEngineType, EngineValue> _engineValues = new Dictionary<CameraEngineType, EngineValue>
        {
            [CameraEngineType.PanSpeed]      = new EngineValue(1, 24, 24, 1),
            [CameraEngineType.TiltSpeed]     = new EngineValue(1, 20, 20, 1),
            [CameraEngineType.ZoomSpeed]     = new EngineValue(1, 7, 7, 1),
            [CameraEngineType.FocusSpeed]    = new EngineValue(1, 7, 1, 1),
            [CameraEngineType.PresetSpeed]   = new EngineValue(1, 24, 1, 1),
            [CameraEngineType.RedGainValue]  = new EngineValue(0, 255, 127, 1),
            [CameraEngineType.BlueGainValue] = new EngineValue(0, 255, 127, 1)
        };

        /// <summary>
        /// Text shown to the user about the protocol, read from the project's resources.
        /// </summary>
        public override string ProtocolInfo => Properties.Resources.ViscaProtocolInfo;

        /// <summary>
        /// The timeouts and the engine table go to the base class. The logger and controller are
        /// also kept here, so this class can build and send its own packets.
        /// </summary>
        public ViscaCameraDriver(DeviceConfig config,
                                 IDebugLog logger,
                                 int request_timeout_ms,
                                 TimeSpan update_state_timeout,
                                 TimeSpan keep_alive_timeout,
                                 ICameraController<ViscaPacket, ViscaPacket> controller)
            : base(config, logger, request_timeout_ms, update_state_timeout, keep_alive_timeout, _engineValues)
        {
            _logger = logger;
            _controller = controller;
        }

        /// <summary>
        /// Checks the link by reading the zoom position. The value itself is discarded. GetValue
        /// returns 0 on a short reply instead of throwing, so only errors raised by the controller
        /// count as a failed check.
        /// </summary>
        protected override async Task ExecuteCheckConnectionAsync(CancellationToken token)
        {
            try
            {
                _ = await GetValue(CameraEngineType.ZoomValue, token);
            }
            catch (Exception ex)
            {
                // Any failure, including cancellation, is wrapped in a BusinessException with the
                // original error as its inner exception.
                throw new BusinessException("Check connection failed", ex);
            }
        }

        /// <summary>
        /// A single move packet carries the direction together with the current pan and tilt speeds
        /// from State. Changing a speed therefore only affects the next move command.
        /// </summary>
        protected override Task ExecutePanTiltAsync(CameraMoveType move_type, CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareMovePacket(move_type, State.PanSpeed, State.TiltSpeed);

            return _controller.SendAsync(request, token);
        }

        protected override Task ExecuteZoomAsync(CameraZoomType zoom_type, CancellationToken token)
        {
            // Only the In and Out commands use the zoom speed. Stop sends a packet with no speed
            // argument.
            int arg = State.ZoomSpeed;

            // Any zoom type other than In, Out or Stop throws before anything is sent.
            ViscaPacket request = zoom_type switch
            {
                CameraZoomType.In   => ViscaPacketHelper.PrepareZoomTeleSpeedPacket(arg),
                CameraZoomType.Out  => ViscaPacketHelper.PrepareZoomWideSpeedPacket(arg),
                CameraZoomType.Stop => ViscaPacketHelper.PrepareZoomStopPacket(),
                _                   => throw new ArgumentOutOfRangeException(nameof(zoom_type), zoom_type, null),
            };

            return _controller.SendAsync(request, token);
        }

        /// <summary>
        /// Auto and Manual switch the focus mode. Up, Down and Stop drive the lens only when
        /// State.FocusMode is not Auto. The switch tries the guarded arms in order, so in Auto mode
        /// Up, Down and Stop fall through to the arm that yields null, and the method then returns
        /// without sending anything.
        /// </summary>
        protected override async Task ExecuteFocusAsync(CameraFocusType focus_type, CancellationToken token)
        {
            var request = focus_type switch
            {
                CameraFocusType.Auto   => ViscaPacketHelper.PrepareFocusModePacket(true),
                CameraFocusType.Manual => ViscaPacketHelper.PrepareFocusModePacket(false),
                CameraFocusType.Up     when State.FocusMode != CameraFocusType.Auto => ViscaPacketHelper.PrepareFocusNearSpeedPacket(State.FocusSpeed),
                CameraFocusType.Down   when State.FocusMode != CameraFocusType.Auto => ViscaPacketHelper.PrepareFocusFarSpeedPacket(State.FocusSpeed),
                CameraFocusType.Stop   when State.FocusMode != CameraFocusType.Auto => ViscaPacketHelper.PrepareFocusStopPacket(),
                CameraFocusType.Up     or CameraFocusType.Down or CameraFocusType.Stop => null,
                _ => throw new ArgumentOutOfRangeException(nameof(focus_type), focus_type, null),
            };

            if (request is null)
            {
                return; // Nothing to execute in automatic mode
            }

            await _controller.SendAsync(request, token);

            // State.FocusMode changes only after the send has completed without error. If the send
            // throws, State keeps the old mode, and the focus guards above keep acting on that old
            // mode.
            if (focus_type is CameraFocusType.Manual or CameraFocusType.Auto)
            {
                State.FocusMode = focus_type;
            }
        }

        protected override Task ExecuteExposureModeAsync(CameraExposureMode exposure_mode, CancellationToken token)
        {
            // Sends the requested exposure mode. State.ExposureMode is not changed here; the next
            // state refresh reads it back from the camera.
            return SetExposureMode(exposure_mode, token);
        }

        /// <summary>
        /// Up and Down send one step packet through QueryAsync. Set finishes at once without any
        /// I/O, because this driver does not handle Set for iris.
        /// </summary>
        protected override Task ExecuteIrisAsync(CameraIrisType iris_type, CancellationToken token)
        {
            return iris_type switch
            {
                CameraIrisType.Up   or 
                CameraIrisType.Down => _controller.QueryAsync(ViscaPacketHelper.PrepareIrisPacket(iris_type), token),
                CameraIrisType.Set  => Task.CompletedTask,
                _                   => throw new ArgumentOutOfRangeException(nameof(iris_type), iris_type, null),
            };
        }

        /// <summary>
        /// Follows the same pattern as the iris method. Up and Down send one step packet, and Set
        /// does nothing.
        /// </summary>
        protected override Task ExecuteShutterAsync(CameraShutterType shutter_type, CancellationToken token)
        {
            return shutter_type switch
            {
                CameraShutterType.Up   or
                CameraShutterType.Down => _controller.QueryAsync(ViscaPacketHelper.PrepareShutterPacket(shutter_type), token),
                CameraShutterType.Set  => Task.CompletedTask,
                _                      => throw new ArgumentOutOfRangeException(nameof(shutter_type), shutter_type, null),
            };
        }

        /// <summary>
        /// Follows the same pattern as the iris and shutter methods, using the gain step packet.
        /// </summary>
        protected override Task ExecuteGainAsync(CameraGainType gain_type, CancellationToken token)
        {
            return gain_type switch
            {
                CameraGainType.Up   or 
                CameraGainType.Down => _controller.QueryAsync(ViscaPacketHelper.PrepareGainPacket(gain_type), token),
                CameraGainType.Set  => Task.CompletedTask,
                _                   => throw new ArgumentOutOfRangeException(nameof(gain_type), gain_type, null)
            };
        }

        /// <summary>
        /// High and Low change the color temperature only while State.WhiteBalanceMode is
        /// ColorTemperature; in any other mode they complete without sending anything. The five
        /// mode values set the mode on the camera but do not update State. State changes only when
        /// UpdateAlmostAllState reads the mode back.
        /// </summary>
        protected override Task ExecuteWhiteBalanceAsync(CameraWhiteBalanceType wb_type, CancellationToken token)
        {
            return wb_type switch
            {
                CameraWhiteBalanceType.High or 
                CameraWhiteBalanceType.Low  => State.WhiteBalanceMode == CameraWhiteBalanceType.ColorTemperature
                                               ? _controller.QueryAsync(ViscaPacketHelper.PrepareColorTempPacket(wb_type), token)
                                               : Task.CompletedTask,
                CameraWhiteBalanceType.Auto or
                CameraWhiteBalanceType.Indoor or
                CameraWhiteBalanceType.Outdoor or
                CameraWhiteBalanceType.Manual or
                CameraWhiteBalanceType.ColorTemperature => SetWhiteBalanceMode(wb_type, token),
                _ => throw new ArgumentOutOfRangeException(nameof(wb_type), wb_type, null),
            };
        }

        /// <summary>
        /// Passes the value to SetRedGainValue as given. This method does not check the value
        /// against the engine table.
        /// </summary>
        protected override Task ExecuteRedGainAsync(int red_gain_value, CancellationToken token)
        {
            return SetRedGainValue(red_gain_value, token);
        }

        /// <summary>
        /// Passes the value to SetBlueGainValue as given. This method does not check the value
        /// against the engine table.
        /// </summary>
        protected override Task ExecuteBlueGainAsync(int blue_gain_value, CancellationToken token)
        {
            return SetBlueGainValue(blue_gain_value, token);
        }

        /// <summary>
        /// Turns a raw iris step into a display label. 0 is "Close", and 1 to 17 run from F32 down
        /// to F1.8. For example, 10 becomes "F5.6". Negative values and values above 17 give
        /// NOT_APPLICABLE.
        /// </summary>
        protected override string IrisValueToString(int value)
        {
            return value switch
            {
                0 => "Close",
                1 => "F32",
                2 => "F28",
                3 => "F24",
                4 => "F22",
                5 => "F18",
                6 => "F14",
                7 => "F11",
                8 => "F9.6",
                9 => "F6.8",
                10 => "F5.6",
                11 => "F4.8",
                12 => "F4.4",
                13 => "F3.4",
                14 => "F2.8",
                15 => "F2.4",
                16 => "F2.0",
                17 => "F1.8",
                _ => CameraState.NOT_APPLICABLE,
            };
        }

        /// <summary>
        /// Turns a raw shutter step into a display label. 0 and 1 both show "Close", and 2 to 21
        /// run from 1/4 to 1/10000. For example, 6 becomes "1/60". Any other value gives
        /// NOT_APPLICABLE.
        /// </summary>
        protected override string ShutterValueToString(int value)
        {
            return value switch
            {
                0 or 1 => "Close",
                2 => "1/4",
                3 => "1/8",
                4 => "1/15",
                5 => "1/30",
                6 => "1/60",
                7 => "1/90",
                8 => "1/100",
                9 => "1/125",
                10 => "1/180",
                11 => "1/250",
                12 => "1/350",
                13 => "1/500",
                14 => "1/725",
                15 => "1/1000",
                16 => "1/1500",
                17 => "1/2000",
                18 => "1/3000",
                19 => "1/4000",
                20 => "1/6000",
                21 => "1/10000",
                _ => CameraState.NOT_APPLICABLE
            };
        }

        /// <summary>
        /// Each gain step is 3 dB, offset by one step. The label is value*3-3, so 0 gives "-3dB", 1
        /// gives "0dB" and 12, the top of the range, gives "33dB".
        /// </summary>
        protected override string GainValueToString(int value)
        {
            return 0 <= value && value <= 12 ? $"{value * 3 - 3}dB" : CameraState.NOT_APPLICABLE;
        }

        /// <summary>
        /// Each color temperature step is 100 K above 2500 K. For example, 10 gives "3500K", and
        /// the top step 55 gives "8000K". Values outside 0 to 55 give NOT_APPLICABLE.
        /// </summary>
        protected override string ColorTempValueToString(int value)
        {
            return 0 <= value && value <= 55 ? $"{value * 100 + 2500}K" : CameraState.NOT_APPLICABLE;
        }

        #region Advanced

        /// <summary>
        /// Applies a stored preset in a fixed order: speeds, pan/tilt, zoom, focus mode, exposure,
        /// white balance, and finally the manual focus position. A failure in pan/tilt or zoom
        /// stops the method at once. Failures in the later groups are collected, so the remaining
        /// groups are still attempted, and they are all reported together at the end.
        /// </summary>
        protected override async Task ExecuteApplyPresetAsync(BaseCameraPreset base_preset, CancellationToken token)
        {
            // A direct cast, so passing any other preset type throws InvalidCastException before
            // anything changes.
            ViscaCameraPreset preset = (ViscaCameraPreset)base_preset;

            // The speeds are copied into State before any packet is sent, so they stay changed
            // even if the camera rejects the move. The pan and tilt speeds are also put into the
            // absolute-move packet below.
            State.PanSpeed = preset.PanSpeed;
            State.TiltSpeed = preset.TiltSpeed;
            State.ZoomSpeed = preset.ZoomSpeed;
            State.FocusSpeed = preset.FocusSpeed;

            try
            {
                ViscaPacket req;

                // Positions the pan and tilt through the virtual PrepareSetPanTiltPacket hook, so
                // a derived driver can change how the packet is built.
                req = PrepareSetPanTiltPacket(preset);
                await _controller.SendAsync(req, token);

                req = ViscaPacketHelper.PrepareZoomValuePacket(preset.ZoomPosition);
                await _controller.SendAsync(req, token);
            }
            catch (Exception ex)
            {
                // Both position sends share one try block. If the pan/tilt send fails, the zoom is
                // not sent and no later group is attempted.
                throw new BusinessException("Applying Pan&Tilt or Zoom from Preset failed", ex);
            }

            var exceptions = new List<Exception>();

            try
            {
                // The focus mode is set early, using ExecuteFocusAsync, so that State.FocusMode is
                // Manual before the focus position is sent at the end.
                await ExecuteFocusAsync(preset.FocusAuto ? CameraFocusType.Auto : CameraFocusType.Manual, token);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }

            try
            {
                // If setting the mode throws, the outer catch records the error and skips this
                // group's values. If one value fails, the inner catch records it and the remaining
                // values are still sent.
                await SetExposureMode(preset.AutomaticExposureMode, token);

                switch (preset.AutomaticExposureMode)
                {
                    case CameraExposureMode.Auto:
                        // NOP
                        break;

                    // Each exposure mode sends only the values the camera does not set itself.
                    // Iris priority needs the iris, shutter priority needs the shutter, and Manual
                    // needs all three values.
                    case CameraExposureMode.IrisPriority:
                        try { await SetIrisValue(preset.IrisPosition, token); } catch (Exception ex) { exceptions.Add(ex); }
                        break;

                    case CameraExposureMode.ShutterPriority:
                        try { await SetShutterValue(preset.ShutterValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        break;

                    case CameraExposureMode.Manual:
                        try { await SetIrisValue(preset.IrisPosition, token); } catch (Exception ex) { exceptions.Add(ex); }
                        try { await SetShutterValue(preset.ShutterValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        try { await SetGainValue(preset.GainValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        break;
                }
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }

            try
            {
                // Follows the same pattern as exposure. The mode is set first, then Manual sends
                // red and blue gain and ColorTemperature sends the temperature. Auto, Indoor and
                // Outdoor send no values.
                await SetWhiteBalanceMode(preset.WhiteBalanceType, token);

                switch (preset.WhiteBalanceType)
                {
                    case CameraWhiteBalanceType.Manual:
                        try { await SetRedGainValue(preset.RedGainValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        try { await SetBlueGainValue(preset.BlueGainValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        break;

                    case CameraWhiteBalanceType.ColorTemperature:
                        try { await SetColorTempValue(preset.ColorTempValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        break;
                }
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }


            // The focus position is sent only for manual-focus presets. It comes last, after the
            // focus mode was switched earlier in this method.
            if (!preset.FocusAuto)
            {
                try
                {
                    ViscaPacket req = ViscaPacketHelper.PrepareFocusValuePacket(preset.FocusPosition);
                    await _controller.SendAsync(req, token);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            if (exceptions.Count > 0)
            {
                // Every error collected after the pan/tilt and zoom step is wrapped in a single
                // AggregateException inside a BusinessException. Any settings that succeeded are
                // not rolled back.
                throw new BusinessException("One or more errors during ApplyPreset occurred.",
                    new AggregateException(exceptions));
            }
        }

        /// <summary>
        /// Fills a preset from the camera. The speeds come from State as they are. Pan/tilt and
        /// zoom are read fresh from the camera, and failure there stops the save. The remaining
        /// settings are refreshed through UpdateAlmostAllState and then copied from State.
        /// </summary>
        protected override async Task ExecuteSavePresetAsync(BaseCameraPreset base_preset, CancellationToken token)
        {
            ViscaCameraPreset preset = (ViscaCameraPreset)base_preset;

            // The camera is not asked for speeds here, so the preset stores whatever speeds the
            // driver last set.
            preset.PanSpeed = State.PanSpeed;
            preset.TiltSpeed = State.TiltSpeed;
            preset.ZoomSpeed = State.ZoomSpeed;
            preset.FocusSpeed = State.FocusSpeed;

            try
            {
                await UpdatePanTiltState(token);
                await UpdateZoomState(token);

                // These fields are copied only after both reads have succeeded, so a failed read
                // leaves the preset's old position values unchanged.
                preset.PanPosition = State.PanValue;
                preset.TiltPosition = State.TiltValue;
                preset.ZoomPosition = State.ZoomValue;
            }
            catch (Exception ex)
            {
                throw new BusinessException("Saving Pan&Tilt or Zoom from Camera failed", ex);
            }

            try
            {
                await UpdateAlmostAllState(token);

                // The return does not skip the finally block below, which still copies the
                // mode-dependent fields.
                return;
            }
            catch (Exception ex)
            {
                throw new BusinessException("One or more errors during SavePreset occurred.", ex);
            }
            finally
            {
                // This block runs even when the refresh threw. State may then hold a mix of fresh
                // values and earlier ones, and the preset copies them all before the error reaches
                // the caller. Focus counts as automatic whenever the mode is anything other than
                // Manual.
                preset.FocusAuto = State.FocusMode != CameraFocusType.Manual;
                if (!preset.FocusAuto)
                {
                    preset.FocusPosition = State.FocusValue;
                }

                preset.AutomaticExposureMode = State.ExposureMode;
                // Only the values that this exposure mode uses are copied. The other fields keep
                // what the preset held before, and ApplyPreset ignores them for this mode.
                switch (preset.AutomaticExposureMode)
                {
                    case CameraExposureMode.Auto: // NOP
                        break;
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

                // Only Manual and ColorTemperature copy values. For the other white balance modes
                // the gain and temperature fields are left as they were.
                preset.WhiteBalanceType = State.WhiteBalanceMode;
                if (preset.WhiteBalanceType == CameraWhiteBalanceType.Manual)
                {
                    preset.RedGainValue = State.RedGainValue;
                    preset.BlueGainValue = State.BlueGainValue;
                }
                else if (preset.WhiteBalanceType == CameraWhiteBalanceType.ColorTemperature)
                {
                    preset.ColorTempValue = State.ColorTempValue;
                }
            }
        }

        /// <summary>
        /// Refreshes the focus, exposure and white balance settings. Pan/tilt and zoom are not read
        /// here. Read failures that are all BusinessException are absorbed, so State keeps its last
        /// values for those fields.
        /// </summary>
        protected override async Task ExecuteUpdateStateAsync(CancellationToken token)
        {
            try
            {
                await UpdateAlmostAllState(token);
            }
            catch (Exception ex)
            {
                // A cancelled token is rethrown as OperationCanceledException before any other
                // check, so cancellation is never absorbed or wrapped.
                token.ThrowIfCancellationRequested();
                // The error is wrapped and rethrown if it is not an AggregateException, or if any
                // inner exception is of another type, such as an error raised by the transport.
                if (!(ex is AggregateException aggregate_ex) ||
                    !aggregate_ex.InnerExceptions.All(x => x is BusinessException))
                {
                    throw new BusinessException("One or more TCP errors during UpdateState occurred.", ex);
                }
            }
        }

        /// <summary>
        /// Reads both axes with one query and decodes them with the virtual GetPanTiltPosition. A
        /// short reply yields 0 for both axes instead of an error.
        /// </summary>
        private async Task UpdatePanTiltState(CancellationToken token)
        {
            var positions = GetPanTiltPosition(await GetPanTiltResultAsync(token));
            State.PanValue = positions.Item1;
            State.TiltValue = positions.Item2;
        }


        /// <summary>
        /// On a short reply GetValue returns 0, and that 0 is stored as the zoom position.
        /// </summary>
        private async Task UpdateZoomState(CancellationToken token)
        {
            State.ZoomValue = await GetValue(CameraEngineType.ZoomValue, token);
        }

        /// <summary>
        /// Common part of ExecuteUpdateStateAsync(token) and ExecuteSavePresetAsync(...)
        /// </summary>
        private async Task UpdateAlmostAllState(CancellationToken token)
        {
            // Three groups, one each for focus, exposure and white balance, are read
            // independently. A failure in one group does not stop the others. Inside a group, the
            // mode is read first and decides which values are then queried. Every error is
            // collected and thrown together at the end.
            var exceptions = new List<Exception>();

            try
            {
                // If reading the mode throws, State.FocusMode keeps its old value and the focus
                // position is not read.
                State.FocusMode = await GetFocusMode(token);
                if (State.FocusMode == CameraFocusType.Manual)
                {
                    try
                    {
                        // The focus position is read only in Manual mode. In auto mode
                        // State.FocusValue keeps whatever it held before.
                        State.FocusValue = await GetValue(CameraEngineType.FocusValue, token);
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }

            try
            {
                // A short reply keeps the current State.ExposureMode (see GetExposureMode), so the
                // values read below follow that earlier mode.
                State.ExposureMode = await GetExposureMode(token);
                switch (State.ExposureMode)
                {
                    // NOP
                    case CameraExposureMode.Auto:
                        break;
                    case CameraExposureMode.IrisPriority:
                        // Each value has its own try block. A failed read leaves only that State
                        // field unchanged, and the next read is still attempted.
                        try { State.IrisValue = await GetValue(CameraEngineType.IrisValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        break;
                    case CameraExposureMode.ShutterPriority:
                        try { State.ShutterValue = await GetValue(CameraEngineType.ShutterValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        break;
                    case CameraExposureMode.Manual:
                        try { State.IrisValue = await GetValue(CameraEngineType.IrisValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        try { State.ShutterValue = await GetValue(CameraEngineType.ShutterValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        try { State.GainValue = await GetValue(CameraEngineType.GainValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        break;
                }
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }

            try
            {
                // A short reply is read as Auto, which leads to no value reads in this group.
                State.WhiteBalanceMode = await GetWhiteBalanceMode(token);
                switch (State.WhiteBalanceMode)
                {
                    case CameraWhiteBalanceType.Manual:
                        // Manual white balance reads both gains, each in its own try block, so one
                        // failed read does not skip the other.
                        try { State.RedGainValue = await GetValue(CameraEngineType.RedGainValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        try { State.BlueGainValue = await GetValue(CameraEngineType.BlueGainValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        break;

                    // NOP
                    case CameraWhiteBalanceType.Auto:
                    case CameraWhiteBalanceType.Indoor:
                    case CameraWhiteBalanceType.Outdoor:
                        break;

                    case CameraWhiteBalanceType.ColorTemperature:
                        try { State.ColorTempValue = await GetValue(CameraEngineType.ColorTempValue, token); } catch (Exception ex) { exceptions.Add(ex); }
                        break;
                }
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }

            if (exceptions.Any())
            {
                // Thrown only when at least one read failed. ExecuteUpdateStateAsync depends on
                // this being an AggregateException to tell absorbable errors from others.
                throw new AggregateException("One or more errors during UpdateState occurred.", exceptions);
            }
        }

        #endregion

        #region Packet GetResult()

        /// <summary>
        /// The reply must have at least 11 bytes. Each position is built from the low 4 bits of
        /// four bytes, most significant first: bytes 2 to 5 give pan and bytes 6 to 9 give tilt.
        /// For example, pan bytes 0x01 0x02 0x03 0x04 give 0x1234, which is 4660. A null or shorter
        /// reply gives (0, 0).
        /// </summary>
        protected virtual Tuple<int, int> GetPanTiltPosition(ViscaPacket result)
        {
            if (result?.Bytes is null || result.Bytes.Count < 11)
            {
                return new Tuple<int, int>(0, 0);
            }

            int pan = ((result.Bytes[2] & 0x0F) << 12) + ((result.Bytes[3] & 0x0F) << 8) + ((result.Bytes[4] & 0x0F) << 4) + (result.Bytes[5] & 0x0F);
            int tilt= ((result.Bytes[6] & 0x0F) << 12) + ((result.Bytes[7] & 0x0F) << 8) + ((result.Bytes[8] & 0x0F) << 4) + (result.Bytes[9] & 0x0F);

            return new Tuple<int, int>(pan, tilt);
        }

        /// <summary>
        /// Override point for building the absolute pan/tilt packet from a preset's speeds and
        /// positions.
        /// </summary>
        protected virtual ViscaPacket PrepareSetPanTiltPacket(ViscaCameraPreset preset)
        {
            return ViscaPacketHelper.PrepareSetPanTiltPacket(preset.PanSpeed, preset.TiltSpeed, preset.PanPosition, preset.TiltPosition);
        }

        #endregion

        #region Control

        #region Get method

        /// <summary>
        /// The raw reply is returned as it is. Decoding is left to GetPanTiltPosition.
        /// </summary>
        private async Task<ViscaPacket> GetPanTiltResultAsync(CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareGetPanTiltPacket();

            return await _controller.QueryAsync(request, token);
        }

        /// <summary>
        /// Byte 2 equal to 3 means Manual. Any other byte, a null reply or a reply shorter than 3
        /// bytes is read as Auto.
        /// </summary>
        private async Task<CameraFocusType> GetFocusMode(CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareGetFocusModePacket();

            var result = await _controller.QueryAsync(request, token);

            return result?.Bytes?.Count >= 3 && result.Bytes[2] == 3
                   ? CameraFocusType.Manual
                   : CameraFocusType.Auto;
        }

        /// <summary>
        /// Override point used only by GetValue for the gain read, together with GetGainValue
        /// below.
        /// </summary>
        protected virtual ViscaPacket PrepareGetGainValuePacket()
        {
            return ViscaPacketHelper.PrepareGetGainValuePacket();
        }

        /// <summary>
        /// Default decoding is the shared 4-bit parse. Null means the reply was too short, and
        /// GetValue turns that into 0.
        /// </summary>
        protected virtual int? GetGainValue(ViscaPacket result)
        {
            return GetCommonValue(result);
        }

        #endregion

        #region Set method

        /// <summary>
        /// Sends the exposure mode through QueryAsync. State is not changed here.
        /// </summary>
        protected Task SetExposureMode(CameraExposureMode exposure_mode, CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareExposureModePacket(exposure_mode);

            return _controller.QueryAsync(request, token);
        }

        /// <summary>
        /// Reply byte 2 is compared with the three non-auto mode constants. Any other byte means
        /// Auto. A reply shorter than 3 bytes keeps the current State.ExposureMode, which is
        /// different from how the focus and white balance reads treat a short reply.
        /// </summary>
        private async Task<CameraExposureMode> GetExposureMode(CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareGetStateModePacket();
            var result = await _controller.QueryAsync(request, token);

            if (!(result?.Bytes?.Count >= 3))
            {
                return State.ExposureMode;
            }

            byte exposure_mode_byte = result.Bytes[2];
            if (exposure_mode_byte == VISCA_COMMANDS.VISCA_AUTO_EXP_MANUAL)
            {
                return CameraExposureMode.Manual;
            }
            else if (exposure_mode_byte == VISCA_COMMANDS.VISCA_AUTO_EXP_IRIS_PRIORITY)
            {
                return CameraExposureMode.IrisPriority;
            }
            else if (exposure_mode_byte == VISCA_COMMANDS.VISCA_AUTO_EXP_SHUTTER_PRIORITY)
            {
                return CameraExposureMode.ShutterPriority;
            }

            return CameraExposureMode.Auto;
        }

        /// <summary>
        /// Sends the raw iris step unchanged. Values are on the same scale as IrisValueToString.
        /// </summary>
        protected Task SetIrisValue(int value, CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareIrisValuePacket(value);

            return _controller.QueryAsync(request, token);
        }

        /// <summary>
        /// Sends the raw shutter step unchanged. Values are on the same scale as
        /// ShutterValueToString.
        /// </summary>
        protected Task SetShutterValue(int value, CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareShutterValuePacket(value);

            return _controller.QueryAsync(request, token);
        }

        /// <summary>
        /// Sends the raw gain step unchanged. Values are on the same scale as GainValueToString.
        /// </summary>
        protected Task SetGainValue(int value, CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareGainValuePacket(value);

            return _controller.QueryAsync(request, token);
        }

        /// <summary>
        /// Sends the white balance mode through QueryAsync. State.WhiteBalanceMode is not changed
        /// here.
        /// </summary>
        protected Task SetWhiteBalanceMode(CameraWhiteBalanceType wb_type, CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareWhiteBalanceModePacket(wb_type);

            return _controller.QueryAsync(request, token);
        }

        /// <summary>
        /// Reply byte 2 is checked against the Indoor, Outdoor, Manual and color temperature
        /// constants. Anything else, including a null reply or one shorter than 3 bytes, is read as
        /// Auto.
        /// </summary>
        private async Task<CameraWhiteBalanceType> GetWhiteBalanceMode(CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareGetWhiteBalanceModePacket();
            var result = await _controller.QueryAsync(request, token);

            if (!(result?.Bytes?.Count >= 3))
            {
                return CameraWhiteBalanceType.Auto;
            }

            byte result_byte = result.Bytes[2];

            if (result_byte == VISCA_COMMANDS.VISCA_WB_INDOOR)
            {
                return CameraWhiteBalanceType.Indoor;
            }
            if (result_byte == VISCA_COMMANDS.VISCA_WB_OUTDOOR)
            {
                return CameraWhiteBalanceType.Outdoor;
            }
            if (result_byte == VISCA_COMMANDS.VISCA_WB_MANUAL)
            {
                return CameraWhiteBalanceType.Manual;
            }
            if (result_byte == VISCA_COMMANDS.VISCA_WB_COLOR_TEMP)
            {
                return CameraWhiteBalanceType.ColorTemperature;
            }

            return CameraWhiteBalanceType.Auto;
        }

        protected Task SetColorTempValue(int value, CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareColorTempValuePacket(value);
            
            return _controller.QueryAsync(request, token);
        }

        /// <summary>
        /// Unlike the shared parse, this needs a reply of exactly 4 bytes and takes byte 2 whole as
        /// the step. Any other length gives null.
        /// </summary>
        private async Task<int?> GetColorTempValue(CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareGetColorTempValuePacket();
            var result = await _controller.QueryAsync(request, token);

            return result?.Bytes?.Count == 4
                   ? (int?)result.Bytes[2]
                   : null;
        }

        /// <summary>
        /// Sends the raw red gain value unchanged. The engine table lists 0 to 255 for this gain.
        /// </summary>
        protected Task SetRedGainValue(int value, CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareRedGainValuePacket(value);

            return _controller.QueryAsync(request, token);
        }

        /// <summary>
        /// Sends the raw blue gain value unchanged. The engine table lists 0 to 255 for this gain.
        /// </summary>
        protected Task SetBlueGainValue(int value, CancellationToken token)
        {
            ViscaPacket request = ViscaPacketHelper.PrepareBlueGainValuePacket(value);

            return _controller.QueryAsync(request, token);
        }

        #endregion

        /// <summary>
        /// Reads one numeric setting and returns 0 whenever the reply cannot be decoded. A caller
        /// therefore cannot tell a true 0 from a failed parse. Only the value engine types listed
        /// here are accepted; speeds and any other type throw ArgumentOutOfRangeException.
        /// </summary>
        private async Task<int> GetValue(CameraEngineType engine_type, CancellationToken token)
        {
            ViscaPacket request;

            switch (engine_type)
            {
                case CameraEngineType.ZoomValue:
                    request = ViscaPacketHelper.PrepareGetZoomValuePacket();
                    break;

                case CameraEngineType.FocusValue:
                    request = ViscaPacketHelper.PrepareGetFocusValuePacket();
                    break;

                case CameraEngineType.IrisValue:
                    request = ViscaPacketHelper.PrepareGetIrisValuePacket();
                    break;

                case CameraEngineType.ShutterValue:
                    request = ViscaPacketHelper.PrepareGetShutterValuePacket();
                    break;

                // Gain goes through the virtual request and parse hooks, so a derived driver can
                // change both. It returns directly and skips the shared parse.
                case CameraEngineType.GainValue:
                    request = PrepareGetGainValuePacket();
                    return GetGainValue(await _controller.QueryAsync(request, token)) ?? default(int);

                // Color temperature has its own reply format, so it returns early through
                // GetColorTempValue.
                case CameraEngineType.ColorTempValue:
                    return await GetColorTempValue(token) ?? default(int);

                case CameraEngineType.RedGainValue:
                    request = ViscaPacketHelper.PrepareGetRedGainValuePacket();
                    break;

                case CameraEngineType.BlueGainValue:
                    request = ViscaPacketHelper.PrepareGetBlueGainValuePacket();
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(engine_type), engine_type, null);
            }

            ViscaPacket result = await _controller.QueryAsync(request, token);

            return GetCommonValue(result) ?? default(int);
        }

        /// <summary>
        /// The length decides the format. A reply longer than 6 bytes combines bytes 2 to 5 as four
        /// 4-bit digits; for example, 0,0,1,2 gives (1&lt;&lt;4)+2, which is 18. A reply of 5 or 6
        /// bytes combines only bytes 2 and 3. A null reply or one with 4 bytes or fewer gives null.
        /// </summary>
        private static int? GetCommonValue(ViscaPacket result)
        {
            if (result?.Bytes?.Count > 6)
            {
                // The bytes are not masked to 4 bits here, unlike in GetPanTiltPosition, so any
                // high bits in these bytes also end up in the result.
                return (result.Bytes[2] << 12) + (result.Bytes[3] << 8) + (result.Bytes[4] << 4) + result.Bytes[5];
            }

            if (result?.Bytes?.Count > 4)
            {
                return (result.Bytes[2] << 4) + result.Bytes[3];
            }

            return null;
        }

        #endregion
    }
}
