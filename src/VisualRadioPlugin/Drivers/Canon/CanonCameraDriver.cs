/*
 * Adapts the Sony Visca driver to Canon cameras. It keeps the inherited transport and state
 * handling and replaces only the text labels for iris, shutter and gain codes, focus control, and
 * how a stored preset is replayed. Focus mode changes go through the controller's QueryAsync and
 * are awaited, while near, far and stop moves go through SendAsync. A preset first copies its
 * speeds into State, then drives pan/tilt and zoom, focus, exposure and white balance in that
 * order, pausing 200 ms after entering a non-automatic mode before writing values. A pan/tilt or
 * zoom failure stops the preset at once; later failures are collected and reported together at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CommonUtils.Exceptions;

using Solrovan.Sys;

using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers.Sony;
using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.Canon {
    /// <summary>
    /// Camera driver for Canon models.
    /// </summary>
    public sealed class CanonCameraDriver : SonyCameraDriver {
        /// <summary>
        /// Creates and initializes Camera driver for Canon cameras.
        /// </summary>
        /// <param name="config">Camera device config.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="request_timeout_ms">Request timeout in milliseconds.</param>
        /// <param name="update_state_timeout">Update state timeout.</param>
        /// <param name="keep_alive_timeout">Keep alive timeout.</param>
        /// <param name="controller">Camera controller.</param>
        public CanonCameraDriver(DeviceConfig config, IDebugLog logger,
            int request_timeout_ms, TimeSpan update_state_timeout, TimeSpan keep_alive_timeout,
            ICameraController<ViscaPacket, ViscaPacket> controller) 
            : base(config, logger, request_timeout_ms, update_state_timeout, keep_alive_timeout, controller) { }

        /// <summary>
        /// Protocol info.
        /// </summary>
        public override string ProtocolInfo => Properties.Resources.CanonProtocolInfo;

        /// <summary>
        /// Maps a Canon iris code to an f-number label: codes 0x04 through 0x15 run from F8.0 down
        /// to F1.8, so 0x10 gives "F2.8", and any other code, including 0x00 to 0x03, yields
        /// CameraState.NOT_APPLICABLE.
        /// </summary>
        protected override string IrisValueToString(int value) {
            switch (value) {
                case 0x04:
                    return "F8.0";
                case 0x05:
                    return "F7.3";
                case 0x06:
                    return "F6.7";
                case 0x07:
                    return "F6.2";
                case 0x08:
                    return "F5.6";
                case 0x09:
                    return "F5.2";
                case 0x0A:
                    return "F4.8";
                case 0x0B:
                    return "F4.4";
                case 0x0C:
                    return "F4.0";
                case 0x0D:
                    return "F3.7";
                case 0x0E:
                    return "F3.4";
                case 0x0F:
                    return "F3.1";
                case 0x10:
                    return "F2.8";
                case 0x11:
                    return "F2.6";
                case 0x12:
                    return "F2.4";
                case 0x13:
                    return "F2.2";
                case 0x14:
                    return "F2.0";
                case 0x15:
                    return "F1.8";
                default:
                    return CameraState.NOT_APPLICABLE;
            }
        }

        /// <summary>
        /// Maps a Canon shutter code to a display label: 0x00 means closed, some neighbouring codes
        /// share a label (0x01 and 0x02 both give "1/6"), and codes above 0x15 yield
        /// CameraState.NOT_APPLICABLE.
        /// </summary>
        protected override string ShutterValueToString(int value) {
            switch (value) {
                case 0x00:
                    return "Close";
                case 0x01:
                case 0x02:
                    return "1/6";
                case 0x03:
                case 0x04:
                    return "1/12";
                case 0x05:
                    return "1/25";
                case 0x06:
                    return "1/30";
                case 0x07:
                    return "1/33";
                case 0x08:
                    return "1/40";
                case 0x09:
                    return "1/50";
                case 0x0A:
                    return "1/60";
                case 0x0B:
                    return "1/75";
                case 0x0C:
                    return "1/100";
                case 0x0D:
                    return "1/120";
                case 0x0E:
                    return "1/180";
                case 0x0F:
                    return "1/250";
                case 0x10:
                    return "1/350";
                case 0x11:
                    return "1/500";
                case 0x12:
                    return "1/700";
                case 0x13:
                    return "1/1000";
                case 0x14:
                    return "1/1400";
                case 0x15:
                    return "1/2000";
                default:
                    return CameraState.NOT_APPLICABLE;
            }
        }

        protected override string GainValueToString(int value) {
            // Only codes 0 to 12 are valid; negative or larger values get
            // CameraState.NOT_APPLICABLE instead of a computed label.
            if ((0 > value) || (value > 12)) {
                return CameraState.NOT_APPLICABLE;
            }

            // Each step is 3 dB, so code 0 gives "0dB", code 4 gives "12dB" and code 12 gives
            // "36dB".
            return (value * 3) + "dB";
        }

        protected override async Task ExecuteFocusAsync(CameraFocusType focus_type, System.Threading.CancellationToken token) {
            switch (focus_type) {
                case CameraFocusType.Auto:
                case CameraFocusType.Manual: {
                        // Auto and Manual share one packet builder; the boolean selects auto
                        // focus.
                        var packet = ViscaPacketHelper.PrepareFocusModePacket(focus_type == CameraFocusType.Auto);

                        // Unlike the moves below, the mode change uses QueryAsync and awaits its
                        // task, so the method waits on the controller's answer before returning.
                        await _controller.QueryAsync(packet, token);
                        break;
                    }

                case CameraFocusType.Up:
                case CameraFocusType.Down:
                case CameraFocusType.Stop: {
                        // Manual focus moves have no effect while State reports auto focus; the
                        // call returns without sending anything, Stop included.
                        if (State.FocusMode == CameraFocusType.Auto) {
                            return;
                        }

                        ViscaPacket packet;

                        // Near and far moves use State.FocusSpeed, which ExecuteApplyPresetAsync
                        // also overwrites from a preset.
                        var speed = State.FocusSpeed;
                        // Up maps to a focus-near packet and Down to focus-far.
                        if (focus_type == CameraFocusType.Up) {
                            packet = ViscaPacketHelper.PrepareFocusNearSpeedPacket(speed);
                        }
                        else if (focus_type == CameraFocusType.Down) {
                            packet = ViscaPacketHelper.PrepareFocusFarSpeedPacket(speed);
                        }
                        else {
                            packet = ViscaPacketHelper.PrepareFocusStopPacket();
                        }

                        // SendAsync is awaited but does not wait for a camera reply, so moves and
                        // Stop return once the packet is handed off.
                        await _controller.SendAsync(packet, token);
                        break;
                    }

                default:
                    // Any other CameraFocusType value is rejected.
                    throw new ArgumentOutOfRangeException(nameof(focus_type), focus_type, null);
            }
        }

        protected override async Task ExecuteApplyPresetAsync(BaseCameraPreset base_preset, System.Threading.CancellationToken token) {
            // The preset must be a ViscaCameraPreset; any other type makes this cast throw
            // InvalidCastException before anything is sent.
            var preset = (ViscaCameraPreset)base_preset;
            // The order of these commands in a frame is important.
            State.PanSpeed = preset.PanSpeed;
            State.TiltSpeed = preset.TiltSpeed;
            State.ZoomSpeed = preset.ZoomSpeed;
            State.FocusSpeed = preset.FocusSpeed;

            // Collects failures from the focus, exposure and white balance steps so each later
            // step still runs after an earlier one fails.
            var exceptions = new List<Exception>();

            // PanTilt
            ViscaPacket packet;
            try {
                // Pan/tilt and zoom share one try block: if the move fails the zoom is skipped,
                // and the preset aborts here with a BusinessException before focus, exposure or
                // white balance are touched.
                packet = PrepareSetPanTiltPacket(preset);
                await _controller.QueryAsync(packet, token);

                packet = ViscaPacketHelper.PrepareZoomValuePacket(preset.ZoomPosition);
                await _controller.QueryAsync(packet, token);
            }
            catch (Exception exception) {
                throw new BusinessException("Applying Pan&Tilt or Zoom from Preset failed", exception);
            }

            try {
                // Sets only the focus mode; ExecuteFocusAsync queries and awaits the reply for
                // Auto and Manual.
                await ExecuteFocusAsync(preset.FocusAuto ? CameraFocusType.Auto : CameraFocusType.Manual, token);
            }
            catch (Exception exception) {
                exceptions.Add(exception);
            }

            // A focus position is written only for manual focus; in auto mode the position from
            // the preset is not sent.
            if (!preset.FocusAuto) {
                // This wait sits outside any try block, so a cancelled token ends the method here
                // with the cancellation exception instead of adding it to the list.
                await Task.Delay(200, token); // This delay required by Sony HD camera!

                try {
                    packet = ViscaPacketHelper.PrepareFocusValuePacket(preset.FocusPosition);
                    await _controller.QueryAsync(packet, token);
                }
                catch (Exception exception) {
                    exceptions.Add(exception);
                }
            }

            try {
                // If setting the exposure mode throws, the outer catch records it and no iris,
                // shutter or gain value is sent.
                await SetExposureMode(preset.AutomaticExposureMode, token);

                if (preset.AutomaticExposureMode != CameraExposureMode.Auto) {
                    // Auto skips the pause because nothing more is written in that mode; a
                    // cancellation during this wait is caught by the outer catch and collected
                    // like other errors.
                    await Task.Delay(200, token); // This delay required by Sony HD camera!
                }

                // IrisPriority writes only the iris, ShutterPriority only the shutter, and Manual
                // writes iris, shutter and gain, each in its own try so one failure doesn't skip
                // the rest; other modes write nothing more.
                switch (preset.AutomaticExposureMode) {
                    case CameraExposureMode.IrisPriority:
                        try {
                            await SetIrisValue(preset.IrisPosition, token);
                        }
                        catch (Exception exception) {
                            exceptions.Add(exception);
                        }
                        break;

                    case CameraExposureMode.ShutterPriority:
                        try {
                            await SetShutterValue(preset.ShutterValue, token);
                        }
                        catch (Exception exception) {
                            exceptions.Add(exception);
                        }

                        break;

                    case CameraExposureMode.Manual:
                        try {
                            await SetIrisValue(preset.IrisPosition, token);
                        }
                        catch (Exception exception) {
                            exceptions.Add(exception);
                        }

                        try {
                            await SetShutterValue(preset.ShutterValue, token);
                        }
                        catch (Exception exception) {
                            exceptions.Add(exception);
                        }

                        try {
                            await SetGainValue(preset.GainValue, token);
                        }
                        catch (Exception exception) {
                            exceptions.Add(exception);
                        }

                        break;
                }
            }
            catch (Exception exception) {
                exceptions.Add(exception);
            }

            try {
                // White balance follows the same pattern: a failed mode change skips the values,
                // Manual writes red then blue gain, ColorTemperature writes the colour
                // temperature, and other types write nothing more.
                await SetWhiteBalanceMode(preset.WhiteBalanceType, token);

                switch (preset.WhiteBalanceType) {
                    case CameraWhiteBalanceType.Manual:
                        await Task.Delay(200, token); // This delay required by Sony HD camera!
                        try {
                            await SetRedGainValue(preset.RedGainValue, token);
                        }
                        catch (Exception exception) {
                            exceptions.Add(exception);
                        }

                        try {
                            await SetBlueGainValue(preset.BlueGainValue, token);
                        }
                        catch (Exception exception) {
                            exceptions.Add(exception);
                        }

                        break;

                    case CameraWhiteBalanceType.ColorTemperature:
                        await Task.Delay(200, token); // This delay required by Sony HD camera!
                        try {
                            await SetColorTempValue(preset.ColorTempValue, token);
                        }
                        catch (Exception exception) {
                            exceptions.Add(exception);
                        }

                        break;
                }
            }
            catch (Exception exception) {
                exceptions.Add(exception);
            }

            // With two failures, such as focus position and shutter, both end up in one
            // AggregateException inside a BusinessException; with none the method completes
            // normally.
            if (exceptions.Count > 0) {
                throw new BusinessException("One or more errors during ApplyPreset occurred.", new AggregateException(exceptions));
            }

        }
    }
}
