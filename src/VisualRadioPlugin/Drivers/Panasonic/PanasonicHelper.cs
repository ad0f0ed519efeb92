/*
 * Static helpers and extension methods that translate between Panasonic camera wire values and the
 * plugin's camera enums, display strings and command choices. ModelToCameraType first maps the
 * model string reported by the camera to a series. That series then picks the command type, hex
 * format, gain limit and unit conversion that the other methods use. The speed helpers turn a
 * direction and a speed from 1 to 49 into a two-digit value centred on 50. Most reply parsers
 * treat one or two exact strings as the special mode and send every other reply, including
 * unexpected text, to a default. The class keeps no state, so calls can come in any order.
 */
using System;
using System.ComponentModel;

namespace VisualRadioPlugin.Drivers.Panasonic
{
    public static class PanasonicHelper
    {
        /// <summary>
        /// The iris range runs from MIN_IRIS_VALUE to MAX_IRIS_VALUE, and IrisValueToString names
        /// the two ends and shows a percentage between them.
        /// </summary>
        public const int MIN_IRIS_VALUE = 1365; //01010 101 0101
        public const int MAX_IRIS_VALUE = 4095;
        /// <summary>
        /// IRIS_INCREMENT is also the offset that OffsetToCameraWhiteBalanceGain adds for five of
        /// the series and that OffsetFromOldWhiteBalanceGain removes.
        /// </summary>
        public const int IRIS_INCREMENT = 30;           //00000 000 11110
        
        //shutter step: 0-10.
        public const int MIN_SHUTTER_STEP_VALUE = 0;
        /// <summary>
        /// Step indexes 0–10. For five of the series, ShutterStepDenominator turns steps 2–10 into
        /// a denominator and steps 0 and 1 into 0.
        /// </summary>
        public const int MAX_SHUTTER_STEP_VALUE = 10;
        /// <summary>
        /// This value sits just above the step range, and ToOldShutterMode reads it as the auto
        /// (synchro) shutter.
        /// </summary>
        public const int SYNCRO_SHUTTER_VALUE = 11;

        //shutter step: Sync: 1-255
        public const int MIN_SHUTTER_SYNC_VALUE = 1;
        /// <summary>
        /// The sync setting range. ShutterSyncroHz does not clamp to it, so indexes above 15 run
        /// past the interpolation end value on five of the series.
        /// </summary>
        public const int MAX_SHUTTER_SYNC_VALUE = 255;

        /// <summary>
        /// The lowest manual gain value. GainValueToString subtracts it to get decibels, and
        /// ValidateGain falls back to it for out-of-range input.
        /// </summary>
        public const int MIN_GAIN_VALUE = 8;
        /// <summary>
        /// The auto gain sentinel. It is above every series maximum, so ValidateGain and
        /// GainValueToString must test for it before the range check.
        /// </summary>
        public const int AUTO_GAIN_VALUE = 128;
        public const int GAIN_INCREMENT = 3;

        //temperature: 0-75 == 2400K-9900K
        public const int MIN_COLOR_TEMP_VALUE = 0;
        public const int MAX_COLOR_TEMP_VALUE = 75;

        #region PT control commands

        /// <summary>
        /// All three overloads work the same way: each maps its direction enum to Left, Right or
        /// Stop and then encodes the speed with ConvertSpeedValueToProtocol.
        /// </summary>
        public static string GetPanasonicSpeed(CameraFocusType focus_type, int speed)
        {
            return ConvertSpeedValueToProtocol(GetSpeedType(focus_type), speed);
        }

        public static string GetPanasonicSpeed(CameraZoomType zoom_type, int speed)
        {
            return ConvertSpeedValueToProtocol(GetSpeedType(zoom_type), speed);
        }

        public static string GetPanasonicSpeed(CameraMoveType move_type, int speed)
        {
            return ConvertSpeedValueToProtocol(GetSpeedType(move_type), speed);
        }

        /// <summary>
        /// Focus Up pushes the value above 50 and Down pushes it below. Auto, Manual and Stop all
        /// give the stop value, so a focus mode change encodes as "50".
        /// </summary>
        private static SpeedActionType GetSpeedType(CameraFocusType focus_type)
        {
            switch (focus_type)
            {
                case CameraFocusType.Up:
                    return SpeedActionType.Right;
                case CameraFocusType.Down:
                    return SpeedActionType.Left;
                case CameraFocusType.Auto:
                case CameraFocusType.Manual:
                case CameraFocusType.Stop:
                    return SpeedActionType.Stop;
                default:
                    // Enum values outside the listed ones throw here rather than encoding as stop.
                    throw new ArgumentOutOfRangeException("focus_type", focus_type, null);
            }
        }

        /// <summary>
        /// Zoom In maps to the upper side of the scale and Out to the lower side, so In at speed 5
        /// gives "55" and Out at speed 5 gives "45".
        /// </summary>
        private static SpeedActionType GetSpeedType(CameraZoomType zoom_type)
        {
            switch (zoom_type)
            {
                case CameraZoomType.In:
                    return SpeedActionType.Right;
                case CameraZoomType.Out:
                    return SpeedActionType.Left;
                case CameraZoomType.Stop:
                    return SpeedActionType.Stop;
                default:
                    throw new ArgumentOutOfRangeException("zoom_type", zoom_type, null);
            }
        }

        /// <summary>
        /// Right and Up share the upper side, and Left and Down share the lower side, so the
        /// command that carries the value decides which axis it drives. Home encodes as stop.
        /// </summary>
        private static SpeedActionType GetSpeedType(CameraMoveType move_type)
        {
            switch (move_type)
            {
                case CameraMoveType.Right:
                case CameraMoveType.Up:
                    return SpeedActionType.Right;
                case CameraMoveType.Left:
                case CameraMoveType.Down:
                    return SpeedActionType.Left;
                case CameraMoveType.Stop:
                case CameraMoveType.Home:
                    return SpeedActionType.Stop;
                default:
                    throw new ArgumentOutOfRangeException("move_type", move_type, null);
            }
        }

        private static string ConvertSpeedValueToProtocol(SpeedActionType speed_action_type, int speed)
        {
            // The range is checked before the direction is looked at. A Stop request therefore
            // still needs a speed from 1 to 49, or it throws.
            if (speed < 1 || speed > 49)
            {
                throw new ArgumentOutOfRangeException("speed");
            }

            // 50 is the stop midpoint: Left gives 1–49 and Right gives 51–99. For example, speed
            // 10 to the right becomes 60, and speed 45 to the left becomes 5.
            var value = 50;
            switch (speed_action_type)
            {
                case SpeedActionType.Left:
                    value = 50 - speed;
                    break;
                
                case SpeedActionType.Right:
                    value = 50 + speed;
                    break;

                case SpeedActionType.Stop:
                    value = 50;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("speed_action_type", speed_action_type, null);
            }

            // D2 pads to two digits, so the left value 5 is sent as "05". The result always has
            // exactly two digits because the value stays within 1–99.
            return value.ToString("D2");
        }
        #endregion

        #region From string format
        /// <summary>
        /// Converts specified Hex string into decimal integer
        /// </summary>
        /// <param name="value">string representation of hex number</param>
        /// <returns>integer decimal representation of hex number</returns>
        public static int FromHexString(this string value)
        {
            //parse string representation of hex number
            if (!value.StartsWith("0x"))
            {
                // A string without the prefix is read wholly as base 16, so "1A" gives 26. The
                // prefixed form, such as "0x1A", goes to Int32Converter below, which strips the
                // prefix and also gives 26. Text that is not valid hex throws.
                return Convert.ToInt32(value, 16);
            }

            //skip 0x from string and parse number as hex
            return (Int32) new Int32Converter().ConvertFromString(value);
            
        }

        /// <summary>
        /// The model string must match exactly, case included. Unlisted models, the listed models
        /// from AW-HE120 to AK-UB300 and a null string all reach UnSupported through default.
        /// </summary>
        public static PanasonicCameraDriver.CameraType ModelToCameraType(this string model)
        {
            switch (model)
            {
                case "AW-HE35":
                case "AW-HE38":
                case "AW-HE40":
                case "AW-HE48":
                case "AW-HE58":
                case "AW-HE65":
                case "AW-HE70":
                case "AW-HN38":
                case "AW-HN40":
                case "AW-HN65":
                case "AW-HN70":
                    return PanasonicCameraDriver.CameraType.AwHe40Series;
                case "AW-HE42":
                case "AW-HE68":
                case "AW-HE75":
                    return PanasonicCameraDriver.CameraType.AwHe42Series;
                case "AW-HE50":
                    return PanasonicCameraDriver.CameraType.AwHe50Series;
                case "AW-HE60":
                    return PanasonicCameraDriver.CameraType.AwHe60Series;
                case "AW-UE63":
                case "AW-UE65":
                case "AW-UE70":
                case "AW-UN70":
                    return PanasonicCameraDriver.CameraType.AwUe70Series;
                case "AW-UE20":
                case "AW-HE20":
                    return PanasonicCameraDriver.CameraType.AwUe20Series;
                case "AW-UE80":
                case "AW-UE50":
                case "AW-UE40":
                    return PanasonicCameraDriver.CameraType.AwUe80Series;
                case "AW-HE120":
                case "AW-HE130":
                case "AW-HR140":
                case "AW-UE150":
                case "AW-UN155":
                case "AW-UN145":
                case "AK-UB300":
                default:
                    return PanasonicCameraDriver.CameraType.UnSupported;
            }
        }

        /// <summary>
        /// Only the reply "1" means powered on. Any other text, including an empty or unexpected
        /// reply, reads as Off.
        /// </summary>
        public static CameraPowerMode ToCameraPowerMode(this string value)
        {
            switch (value)
            {
                case "1":
                    return CameraPowerMode.On;
                default:
                    return CameraPowerMode.Off;
            }
        }

        /// <summary>
        /// Only these four series get pan/tilt with speed control. Every other series, including
        /// AwHe50Series, AwHe60Series, AwUe20Series and UnSupported, falls to position control.
        /// </summary>
        public static PanasonicCommandType PanTiltCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                    return PanasonicCommandType.PanTiltWithSpeedControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                default:
                    return PanasonicCommandType.PanTiltPositionControl;
            }
        }

        /// <summary>
        /// Only "0" reads as manual focus, and any other reply is treated as auto.
        /// </summary>
        public static CameraFocusType ToCameraFocusType(this string value)
        {
            switch(value)
            {
                case "0":
                    return CameraFocusType.Manual;
                default:
                    return CameraFocusType.Auto;
            }
        }

        public static CameraExposureMode ToCameraExposureMode(this PanasonicCameraDriver.CameraType camera_type, string value)
        {
            // The auto exposure code depends on the series: AwUe20Series reports auto as "2" and
            // every other series as "3". Any other reply means manual.
            var value_for_auto = camera_type == PanasonicCameraDriver.CameraType.AwUe20Series ? "2" : "3";

            return value == value_for_auto ? CameraExposureMode.Auto : CameraExposureMode.Manual;
        }

        /// <summary>
        /// Only "0" reads as manual iris, and anything else is auto.
        /// </summary>
        public static CameraIrisType ToCameraIrisType(this string value)
        {
            switch (value)
            {
                case "0":
                    return CameraIrisType.Manual;
                default:
                    return CameraIrisType.Auto;
            }
        }

        public static string IrisValueToString(this int value)
        {
            if (value == MAX_IRIS_VALUE)
            {
                return "Open";
            }
            else if (value == MIN_IRIS_VALUE)
            {
                return "Close";
            }
            else
            {
                // The divisor spreads the 2730-value span over 98 percentage points. For example,
                // 2730 gives (4095 − 2730) / 27.857… = 49, so 99 − 49 = "50%". 1366 gives 97.96,
                // truncated to 97, and shows "2%". Values outside the range are not clamped.
                return string.Format("{0}%", 99 - (int)((MAX_IRIS_VALUE - value) / 27.8571428571428571428571428571429));
            }
        }

        /// <summary>
        /// Only "0" reads as 60 Hz, and any other reply, including unexpected text, gives 50 Hz.
        /// </summary>
        public static PanasonicCameraDriver.FrequencyMode ToFrequencyMode(this string value)
        {
            switch (value)
            {
                case "0":
                    return PanasonicCameraDriver.FrequencyMode.Hz60;
                default:
                    return PanasonicCameraDriver.FrequencyMode.Hz50;
            }
        }

        /// <summary>
        /// Every step up to MAX_SHUTTER_STEP_VALUE is manual, negatives included. Only exactly
        /// SYNCRO_SHUTTER_VALUE (11) is auto, and anything above 11 is manual again.
        /// </summary>
        public static CameraShutterType ToOldShutterMode(this int value)
        {
            if (value <= MAX_SHUTTER_STEP_VALUE)
            {
                return CameraShutterType.Manual;
            }
            else
            {
                return value == SYNCRO_SHUTTER_VALUE ? CameraShutterType.Auto : CameraShutterType.Manual;
            }
        }

        /// <summary>
        /// ToNewShutterMode maps this same "0" to Manual, so this check is the only place here that
        /// tells the off state apart.
        /// </summary>
        public static bool IsOffNewShutterMode(this string value)
        {
            return value == "0";
        }

        /// <summary>
        /// Only "2" reads as auto. "0", "1", "3" and any other reply are manual.
        /// </summary>
        public static CameraShutterType ToNewShutterMode(this string value)
        {
            switch (value)
            {
                case "2":
                    return CameraShutterType.Auto;
                case "0":
                case "1":
                case "3":
                default:
                    return CameraShutterType.Manual;
            }
        }

        /// <summary>
        /// The five series HE40, HE42, HE50, HE60 and UE70 use one position-control command for
        /// every step-shutter action. AwUe80Series, UnSupported and any other series, such as
        /// AwUe20Series, get separate mode, increment, decrement and value commands. The next three
        /// methods follow the same split.
        /// </summary>
        public static PanasonicCommandType ShutterStepModeCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ShutterPositionControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ShutterModeControl;
            }
        }

        public static PanasonicCommandType ShutterStepIncCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ShutterPositionControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ShutterStepIncControl;
            }
        }

        public static PanasonicCommandType ShutterStepDecCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ShutterPositionControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ShutterStepDecControl;
            }
        }

        public static PanasonicCommandType ShutterStepValueCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ShutterPositionControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ShutterStepValControl;
            }
        }

        /// <summary>
        /// The sync mode selector uses the same commands as the step mode selector:
        /// ShutterPositionControl on the five series and ShutterModeControl elsewhere. Switching
        /// between step and sync therefore goes through one command per series.
        /// </summary>
        public static PanasonicCommandType ShutterSyncModeCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ShutterPositionControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ShutterModeControl;
            }
        }

        /// <summary>
        /// For sync increment, decrement and value (this method and the next two), the five series
        /// change to the separate ShutterSyncPositionControl, while the other series get dedicated
        /// synchro commands.
        /// </summary>
        public static PanasonicCommandType ShutterSyncroIncCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ShutterSyncPositionControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ShutterSyncroIncControl;
            }
        }

        public static PanasonicCommandType ShutterSyncroDecCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ShutterSyncPositionControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ShutterSyncroDecControl;
            }
        }

        public static PanasonicCommandType ShutterSyncroValueCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ShutterSyncPositionControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ShutterSyncroValControl;
            }
        }

        /// <summary>
        /// Only the five series need the lookup below. For every other series the value comes back
        /// unchanged.
        /// </summary>
        public static int ShutterStepDenominator(this int value, PanasonicCameraDriver.CameraType camera_type, PanasonicCameraDriver.FrequencyMode frequency_mode)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return ShutterStepDenominator(value, frequency_mode);
            }

            return value;
        }

        /// <summary>
        /// Maps a step index to the denominator; for example, step 7 gives 1000. Step 2 follows the
        /// frequency (50 at 50 Hz, 60 at 60 Hz), and step 3 gives 120 at 50 Hz but 100 at 60 Hz.
        /// Steps 0, 1 and anything outside 2–10 return 0.
        /// </summary>
        private static int ShutterStepDenominator(this int value, PanasonicCameraDriver.FrequencyMode frequency_mode)
        {
            switch (value)
            {
                case 2:
                    return frequency_mode == PanasonicCameraDriver.FrequencyMode.Hz50 ? 50 : 60;
                case 3:
                    return frequency_mode == PanasonicCameraDriver.FrequencyMode.Hz50 ? 120 : 100;
                case 4:
                    return 120;
                case 5:
                    return 250;
                case 6:
                    return 500;
                case 7:
                    return 1000;
                case 8:
                    return 2000;
                case 9:
                    return 4000;
                case 10:
                    return 10000;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The five series interpolate an index below. Every other series divides the value by ten,
        /// so 600 becomes 60.0.
        /// </summary>
        public static double ShutterSyncroHz(this int value, PanasonicCameraDriver.CameraType camera_type, PanasonicCameraDriver.FrequencyMode frequency_mode)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return ShutterSyncroHz(value, frequency_mode);
            }

            return value * 0.1;
        }

        private static double ShutterSyncroHz(this int value, PanasonicCameraDriver.FrequencyMode frequency_mode)
        {
            double hz_start;
            double hz_end;
            switch (frequency_mode)
            {
                case PanasonicCameraDriver.FrequencyMode.Hz60:
                    hz_start = 60;
                    hz_end = 652;
                    break;
                case PanasonicCameraDriver.FrequencyMode.Hz50:
                    hz_start = 50;
                    hz_end = 552;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("frequency_mode", frequency_mode, null);
            }

            // A linear scale with 14 steps runs from hz_start at index 1 to hz_end at index 15. At
            // 60 Hz each step adds (652 − 60) / 14 ≈ 42.29, so index 8 gives 356.0. At 50 Hz,
            // index 15 gives 552. Index 0 or anything above 15 extends the line beyond these ends.
            return hz_start + (value - 1) * (((double) hz_end - hz_start) / 14);
        }

        /// <summary>
        /// The top manual gain value for each series, used by ValidateGain and GainValueToString.
        /// AwUe70Series and every unlisted series, UnSupported included, share 56.
        /// </summary>
        public static int GetMaxGain(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                    return 26;
                case PanasonicCameraDriver.CameraType.AwUe20Series:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                    return 50;
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return 56;
                default:
                    return 56;
            }
        }

        public static CameraGainType ToGainMode(this int value)
        {
            switch (value)
            {
                case AUTO_GAIN_VALUE:
                    return CameraGainType.Auto;
                default:
                    return CameraGainType.Manual;
            }
        }

        //a temporary solution: set to default when exceed
        public static int ValidateGain(this PanasonicCameraDriver.CameraType camera_type, int value)
        {
            // Auto has to be checked first, because 128 is above every maximum and would otherwise
            // be replaced by the minimum.
            if (value == AUTO_GAIN_VALUE)
            {
                return value;
            }
            else if (value < MIN_GAIN_VALUE || value > camera_type.GetMaxGain())
            {
                // Out-of-range values collapse to the minimum instead of clamping to the nearer
                // end. For example, 55 on an AwUe80Series (maximum 50) becomes 8, and so does 5.
                return MIN_GAIN_VALUE;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Subtracting MIN_GAIN_VALUE gives decibels: 20 shows as "12dB", and the AwHe50Series top
        /// value 26 shows as "18dB".
        /// </summary>
        public static string GainValueToString(this PanasonicCameraDriver.CameraType camera_type, int value)
        {
            if (value == AUTO_GAIN_VALUE)
            {
                return "Auto";
            }
            else if (value < MIN_GAIN_VALUE || value > camera_type.GetMaxGain())
            {
                // The range is the same as in ValidateGain, but here out-of-range values show as
                // not applicable instead of being replaced.
                return CameraState.NOT_APPLICABLE;
            }

            // -8: 8 ~ 56 -> 0 ~ 48
            return string.Format("{0}dB", value - MIN_GAIN_VALUE);
        }

        public static CameraWhiteBalanceType ToCameraWhiteBalanceType(this PanasonicCameraDriver.CameraType camera_type, string value)
        {
            // HE40, HE42 and UE70 read "1" as manual. Every other series reads "3" as manual
            // instead, and "2" is manual on all of them.
            var is_he40_he42_or_ue70 = camera_type == PanasonicCameraDriver.CameraType.AwHe40Series || camera_type == PanasonicCameraDriver.CameraType.AwHe42Series
                || camera_type == PanasonicCameraDriver.CameraType.AwUe70Series;

            // The result starts as Auto, so any code not matched below stays Auto. That includes
            // "0" and whichever of "1" or "3" is not manual on this series.
            var result = CameraWhiteBalanceType.Auto;
            switch (value)
            {
                case "1":
                    if (is_he40_he42_or_ue70)
                    {
                        result = CameraWhiteBalanceType.Manual;
                    }
                    break;

                case "2":
                    result = CameraWhiteBalanceType.Manual;
                    break;

                case "3":
                    if (!is_he40_he42_or_ue70)
                    {
                        result = CameraWhiteBalanceType.Manual;
                    }
                    break;

                case "4":
                    result = CameraWhiteBalanceType.Indoor;
                    break;

                case "5":
                    result = CameraWhiteBalanceType.Outdoor;
                    break;

                case "9":
                    result = CameraWhiteBalanceType.ColorTemperature;
                    break;
             }
            return result;
        }

        /// <summary>
        /// Writes the reverse of ToCameraWhiteBalanceType. A mode the series lacks falls back to
        /// the manual code "2" instead of throwing. AwUe20Series takes indoor and outdoor but not
        /// colour temperature, and HE50, HE60 and UnSupported take neither. Only an enum value
        /// outside the five listed modes throws.
        /// </summary>
        public static string WhiteBalanceToStringValue(this PanasonicCameraDriver.CameraType camera_type, CameraWhiteBalanceType mode)
        {
            var supports_indoor_outdoor = camera_type == PanasonicCameraDriver.CameraType.AwHe40Series || camera_type == PanasonicCameraDriver.CameraType.AwHe42Series
                            || camera_type == PanasonicCameraDriver.CameraType.AwUe70Series || camera_type == PanasonicCameraDriver.CameraType.AwUe20Series
                            || camera_type == PanasonicCameraDriver.CameraType.AwUe80Series;

            var supports_color_temperature = camera_type == PanasonicCameraDriver.CameraType.AwHe40Series || camera_type == PanasonicCameraDriver.CameraType.AwHe42Series
                          || camera_type == PanasonicCameraDriver.CameraType.AwUe70Series || camera_type == PanasonicCameraDriver.CameraType.AwUe80Series;

            switch (mode)
            {
                case CameraWhiteBalanceType.Auto:
                    return "0";
                case CameraWhiteBalanceType.Manual:
                    return "2";
                case CameraWhiteBalanceType.Indoor:
                    return supports_indoor_outdoor ? "4" : "2";
                case CameraWhiteBalanceType.Outdoor:
                    return supports_indoor_outdoor ? "5" : "2";
                case CameraWhiteBalanceType.ColorTemperature:
                    return supports_color_temperature ? "9" : "2";
                default:
                    throw new ArgumentOutOfRangeException("mode", mode, null);
            }
        }

        /// <summary>
        /// The five series use RedGainControl. AwUe80Series, UnSupported and any other series, such
        /// as AwUe20Series, use Red39GainControl.
        /// </summary>
        public static PanasonicCommandType RedGainCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.RedGainControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.Red39GainControl;
            }
        }

        /// <summary>
        /// Blue gain follows the same split as red gain.
        /// </summary>
        public static PanasonicCommandType BlueGainCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.BlueGainControl;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.Blue3AGainControl;
            }
        }

        /// <summary>
        /// Turns a white-balance offset into the raw value sent to the camera. The five series add
        /// IRIS_INCREMENT (30), so an offset of 0 becomes 30. Other series add 2048, so −10 becomes
        /// 2038. OffsetFromOldWhiteBalanceGain and OffsetFromNewWhiteBalanceGain undo these, and
        /// the one matching the series must be used.
        /// </summary>
        public static int OffsetToCameraWhiteBalanceGain(this PanasonicCameraDriver.CameraType camera_type, int value)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return value + IRIS_INCREMENT;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return value + 2048; //0x0800
            }
        }

        /// <summary>
        /// The hex format for the raw gain is two uppercase digits for the five series and three
        /// for the others, so 30 prints as "1E" and 2048 as "800". The width is only a minimum, so
        /// larger values print with more digits.
        /// </summary>
        public static string WhiteBalanceGainFormat(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwHe50Series:
                case PanasonicCameraDriver.CameraType.AwHe60Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return "X2";
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return "X3";
            }
        }

        /// <summary>
        /// Reverses the five-series offset, so a raw 30 reads back as 0.
        /// </summary>
        public static int OffsetFromOldWhiteBalanceGain(this int value)
        {
            return value - IRIS_INCREMENT;
        }

        /// <summary>
        /// Reverses the other-series offset, so a raw 2048 reads back as 0 and 2038 as −10.
        /// </summary>
        public static int OffsetFromNewWhiteBalanceGain(this int value)
        {
            return value - 2048; //0x0800
        }

        /// <summary>
        /// HE40, HE42 and UE70 hold an index in 100 K steps from 2400 K, so index 10 shows "3400K".
        /// AwUe80Series already holds kelvin and prints it as is. Any other series shows not
        /// applicable.
        /// </summary>
        public static string ColorTempValueToString(this PanasonicCameraDriver.CameraType camera_type, int value)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return string.Format("{0}K", value * 100 +2400);
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                    return string.Format("{0}K", value);
                default:
                    return CameraState.NOT_APPLICABLE;
            }
        }

        /// <summary>
        /// HE40, HE42 and UE70 send value, increment and decrement through
        /// ColorTemperatureB1Control. Other series use separate value, increment and decrement
        /// commands, as this method and the next two show.
        /// </summary>
        public static PanasonicCommandType ColorTempValueCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ColorTemperatureB1Control;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ColorTemperatureOsiControl;
            }
        }

        public static PanasonicCommandType ColorTempIncCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ColorTemperatureB1Control;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ColorTemperatureOsiInc;
            }
        }

        public static PanasonicCommandType ColorTempDecCommandType(this PanasonicCameraDriver.CameraType camera_type)
        {
            switch (camera_type)
            {
                case PanasonicCameraDriver.CameraType.AwHe40Series:
                case PanasonicCameraDriver.CameraType.AwHe42Series:
                case PanasonicCameraDriver.CameraType.AwUe70Series:
                    return PanasonicCommandType.ColorTemperatureB1Control;
                case PanasonicCameraDriver.CameraType.UnSupported:
                case PanasonicCameraDriver.CameraType.AwUe80Series:
                default:
                    return PanasonicCommandType.ColorTemperatureOsiDec;
            }
        }
        #endregion
    }
}
