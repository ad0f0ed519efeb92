/*
 * Collects the byte constants for VISCA camera commands, grouped by feature: power, zoom, focus,
 * white balance, exposure, picture effects, memory, display and pan-tilt. It also holds error
 * codes with their texts and a few shared on/off values. Many bytes repeat across groups, so a
 * value only has meaning together with the command group it belongs to. ToText turns an error byte
 * into its message and returns null for any byte it does not list.
 */
namespace VisualRadioPlugin.Drivers.Visca
{
    /// <summary>
    /// Значения команд протокола Visca
    /// </summary>
    public static class VISCA_COMMANDS
    {
        /// <summary>
        /// These are static fields, not constants, so unlike the error codes below they cannot be
        /// used as switch case labels.
        /// </summary>
        public static byte VISCA_POWER = 0x00;

        public static byte VISCA_DEVICE_INFO = 0x02;

        public static byte VISCA_KEYLOCK = 0x17;

        public static byte VISCA_ID = 0x22;

        // zoom control
        public static byte VISCA_ZOOM = 0x07;

        /// <summary>
        /// STOP, TELE and WIDE use 0x00, 0x02 and 0x03, the same bytes the focus group uses for
        /// STOP, FAR and NEAR.
        /// </summary>
        public static byte VISCA_ZOOM_STOP = 0x00;

        public static byte VISCA_ZOOM_TELE = 0x02;

        public static byte VISCA_ZOOM_WIDE = 0x03;

        /// <summary>
        /// The speed forms differ from the plain ones in the high nibble: TELE_SPEED is 0x20 and
        /// WIDE_SPEED is 0x30, and FOCUS_FAR_SPEED and FOCUS_NEAR_SPEED repeat that pattern.
        /// </summary>
        public static byte VISCA_ZOOM_TELE_SPEED = 0x20;

        public static byte VISCA_ZOOM_WIDE_SPEED = 0x30;

        /// <summary>
        /// This and VISCA_ZOOM_FOCUS_VALUE share 0x47, so a received byte cannot be told apart by
        /// value alone.
        /// </summary>
        public static byte VISCA_ZOOM_VALUE = 0x47; // 4 byte value

        public static byte VISCA_ZOOM_FOCUS_VALUE = 0x47; // 4 byte value

        /// <summary>
        /// Digital zoom ON 0x02 and OFF 0x03 follow the same pair as VISCA_DEFINITIONS.VISCA_ON and
        /// VISCA_OFF.
        /// </summary>
        public static byte VISCA_DZOOM = 0x06;

        public static byte VISCA_DZOOM_OFF = 0x03;

        public static byte VISCA_DZOOM_ON = 0x02;

        public static byte VISCA_DZOOM_LIMIT = 0x26;

        /// <summary>
        /// The limit choices run 0x00 to 0x05 in the same order as their magnifications, from 1X up
        /// to 12X.
        /// </summary>
        public static byte VISCA_DZOOM_1X = 0x00;

        public static byte VISCA_DZOOM_1_5X = 0x01;

        public static byte VISCA_DZOOM_2X = 0x02;

        public static byte VISCA_DZOOM_4X = 0x03;

        public static byte VISCA_DZOOM_8X = 0x04;

        public static byte VISCA_DZOOM_12X = 0x05;

        public static byte VISCA_DZOOM_MODE = 0x36;

        public static byte VISCA_DZOOM_COMBINE = 0x00;

        public static byte VISCA_DZOOM_SEPARATE = 0x01;

        // focus control
        public static byte VISCA_FOCUS = 0x08;

        public static byte VISCA_FOCUS_STOP = 0x00;

        public static byte VISCA_FOCUS_FAR = 0x02;

        public static byte VISCA_FOCUS_NEAR = 0x03;

        public static byte VISCA_FOCUS_FAR_SPEED = 0x20;

        public static byte VISCA_FOCUS_NEAR_SPEED = 0x30;

        public static byte VISCA_FOCUS_VALUE = 0x48; // 4 byte value

        /// <summary>
        /// AUTO_MAN is 0x10, the same byte as VISCA_DISPLAY_TOGGLE, VISCA_IRRECEIVE_ONOFF and
        /// VISCA_PT_DATASCREEN_ONOFF.
        /// </summary>
        public static byte VISCA_FOCUS_MODE = 0x38;

        public static byte VISCA_FOCUS_AUTO_ON = 0x02; // same as VISCA_ZOOM_TELE

        public static byte VISCA_FOCUS_AUTO_OFF = 0x03; // same as VISCA_ZOOM_WIDE

        public static byte VISCA_FOCUS_AUTO_MAN = 0x10;

        public static byte VISCA_FOCUS_ONE_PUSH = 0x18;

        public static byte VISCA_FOCUS_ONE_PUSH_TRIG = 0x01;

        public static byte VISCA_FOCUS_ONE_PUSH_INF = 0x02;

        /// <summary>
        /// The sensitivity values HIGH and LOW reuse the 0x02 and 0x03 pair.
        /// </summary>
        public static byte VISCA_FOCUS_AUTO_SENSE = 0x58;

        public static byte VISCA_FOCUS_AUTO_SENSE_HIGH = 0x02;

        public static byte VISCA_FOCUS_AUTO_SENSE_LOW = 0x03;

        public static byte VISCA_FOCUS_NEAR_LIMIT = 0x28;

        // white balance control
        public static byte VISCA_WB = 0x35;

        /// <summary>
        /// The white balance modes run 0x00 to 0x05. MANUAL is 0x05, the same byte as
        /// VISCA_WB_ONE_PUSH_TRIG, which sits with VISCA_WB_TRIGGER (0x10) rather than with
        /// VISCA_WB.
        /// </summary>
        public static byte VISCA_WB_AUTO = 0x00;

        public static byte VISCA_WB_INDOOR = 0x01;

        public static byte VISCA_WB_OUTDOOR = 0x02;

        public static byte VISCA_WB_ONE_PUSH = 0x03;

        public static byte VISCA_WB_ATW = 0x04;

        public static byte VISCA_WB_MANUAL = 0x05;

        public static byte VISCA_WB_TRIGGER = 0x10;

        public static byte VISCA_WB_ONE_PUSH_TRIG = 0x05;

        public static byte VISCA_WB_COLOR_TEMP = 0x20;

        /// <summary>
        /// Each value byte is its base byte plus 0x40: RGAIN 0x03 gives 0x43, BGAIN 0x04 gives
        /// 0x44, and the same step links zoom 0x07/0x47, focus 0x08/0x48, shutter 0x0A/0x4A, iris
        /// 0x0B/0x4B, gain 0x0C/0x4C, bright 0x0D/0x4D and aperture 0x02/0x42.
        /// </summary>
        public static byte VISCA_RGAIN = 0x03;

        public static byte VISCA_RGAIN_VALUE = 0x43; // 4 byte value

        public static byte VISCA_BGAIN = 0x04;

        public static byte VISCA_BGAIN_VALUE = 0x44; // 4 byte value

        // exposure
        public static byte VISCA_AUTO_EXP = 0x39;

        /// <summary>
        /// The priority modes and BRIGHT, 0x0A through 0x0D, are the same bytes as VISCA_SHUTTER,
        /// VISCA_IRIS, VISCA_GAIN and VISCA_BRIGHT below.
        /// </summary>
        public static byte VISCA_AUTO_EXP_FULL_AUTO = 0x00;

        public static byte VISCA_AUTO_EXP_MANUAL = 0x03;

        public static byte VISCA_AUTO_EXP_SHUTTER_PRIORITY = 0x0A;

        public static byte VISCA_AUTO_EXP_IRIS_PRIORITY = 0x0B;

        public static byte VISCA_AUTO_EXP_GAIN_PRIORITY = 0x0C;

        public static byte VISCA_AUTO_EXP_BRIGHT = 0x0D;

        /// <summary>
        /// Each AUTO mode is 0x10 above its priority mode, for example 0x0A + 0x10 = 0x1A.
        /// </summary>
        public static byte VISCA_AUTO_EXP_SHUTTER_AUTO = 0x1A;

        public static byte VISCA_AUTO_EXP_IRIS_AUTO = 0x1B;

        public static byte VISCA_AUTO_EXP_GAIN_AUTO = 0x1C;

        public static byte VISCA_SLOW_SHUTTER = 0x5A;

        public static byte VISCA_SLOW_SHUTTER_AUTO = 0x02; // same as VISCA_ZOOM_TELE

        public static byte VISCA_SLOW_SHUTTER_MANUAL = 0x03; // same as VISCA_ZOOM_WIDE

        public static byte VISCA_SHUTTER = 0x0A;

        public static byte VISCA_SHUTTER_VALUE = 0x4A;

        public static byte VISCA_IRIS = 0x0B;

        public static byte VISCA_IRIS_VALUE = 0x4B;

        public static byte VISCA_GAIN = 0x0C;

        public static byte VISCA_GAIN_VALUE = 0x4C;

        public static byte VISCA_BRIGHT = 0x0D;

        public static byte VISCA_BRIGHT_VALUE = 0x4D;

        /// <summary>
        /// The three exposure compensation bytes 0x0E, 0x3E and 0x4E share the low nibble E.
        /// </summary>
        public static byte VISCA_EXP_COMP = 0x0E;

        public static byte VISCA_EXP_COMP_POWER = 0x3E;

        public static byte VISCA_EXP_COMP_VALUE = 0x4E;

        public static byte VISCA_BACKLIGHT_COMP = 0x33;

        public static byte VISCA_SPOT_AE = 0x59;

        /// <summary>
        /// Spot AE uses the shared 0x02/0x03 on/off pair.
        /// </summary>
        public static byte VISCA_SPOT_AE_ON = 0x02;

        public static byte VISCA_SPOT_AE_OFF = 0x03;

        public static byte VISCA_SPOT_AE_POSITION = 0x29;

        // video presentation
        public static byte VISCA_APERTURE = 0x02;

        /// <summary>
        /// VISCA_APERTURE at 0x02 is the same byte as VISCA_DEVICE_INFO and
        /// VISCA_PT_ABSOLUTE_POSITION.
        /// </summary>
        public static byte VISCA_APERTURE_VALUE = 0x42; // 4 byte value

        public static byte VISCA_ZERO_LUX = 0x01;

        public static byte VISCA_IR_LED = 0x31;

        public static byte VISCA_WIDE_MODE = 0x60;

        public static byte VISCA_WIDE_MODE_OFF = 0x00;

        public static byte VISCA_WIDE_MODE_CINEMA = 0x01;

        public static byte VISCA_WIDE_MODE_16_9 = 0x02;

        /// <summary>
        /// Mirror and IR LED define no on/off values of their own here. The shared pair lives in
        /// VISCA_DEFINITIONS.
        /// </summary>
        public static byte VISCA_MIRROR = 0x61;

        public static byte VISCA_FREEZE = 0x62;

        public static byte VISCA_FREEZE_ON = 0x02;

        public static byte VISCA_FREEZE_OFF = 0x03;

        /// <summary>
        /// OFF is 0x00, and the eight effects follow as 0x01 through 0x08.
        /// </summary>
        public static byte VISCA_PICTURE_EFFECT = 0x63;

        public static byte VISCA_PICTURE_EFFECT_OFF = 0x00;

        public static byte VISCA_PICTURE_EFFECT_PASTEL = 0x01;

        public static byte VISCA_PICTURE_EFFECT_NEGATIVE = 0x02;

        public static byte VISCA_PICTURE_EFFECT_SEPIA = 0x03;

        public static byte VISCA_PICTURE_EFFECT_BW = 0x04;

        public static byte VISCA_PICTURE_EFFECT_SOLARIZE = 0x05;

        public static byte VISCA_PICTURE_EFFECT_MOSAIC = 0x06;

        public static byte VISCA_PICTURE_EFFECT_SLIM = 0x07;

        public static byte VISCA_PICTURE_EFFECT_STRETCH = 0x08;

        public static byte VISCA_DIGITAL_EFFECT = 0x64;

        public static byte VISCA_DIGITAL_EFFECT_OFF = 0x00;

        public static byte VISCA_DIGITAL_EFFECT_STILL = 0x01;

        public static byte VISCA_DIGITAL_EFFECT_FLASH = 0x02;

        public static byte VISCA_DIGITAL_EFFECT_LUMI = 0x03;

        public static byte VISCA_DIGITAL_EFFECT_TRAIL = 0x04;

        /// <summary>
        /// LEVEL at 0x65 is the byte right after VISCA_DIGITAL_EFFECT 0x64.
        /// </summary>
        public static byte VISCA_DIGITAL_EFFECT_LEVEL = 0x65;

        public static byte VISCA_CAM_STABILIZER = 0x34;

        public static byte VISCA_CAM_STABILIZER_ON = 0x02;

        public static byte VISCA_CAM_STABILIZER_OFF = 0x03;

        public static byte VISCA_MEMORY = 0x3F;

        /// <summary>
        /// RESET, SET and RECALL choose the action, and MEMORY_RESET shares 0x00 with
        /// VISCA_DEFINITIONS.VISCA_RESET.
        /// </summary>
        public static byte VISCA_MEMORY_RESET = 0x00;

        public static byte VISCA_MEMORY_SET = 0x01;
        public static byte VISCA_MEMORY_RECALL = 0x02;

        /// <summary>
        /// Each slot constant equals its slot number, so slot 3 is byte 0x03. MEMORY_CUSTOM at 0x7F
        /// lies well outside this run.
        /// </summary>
        public static byte VISCA_MEMORY_0 = 0x00;
        public static byte VISCA_MEMORY_1 = 0x01;
        public static byte VISCA_MEMORY_2 = 0x02;
        public static byte VISCA_MEMORY_3 = 0x03;
        public static byte VISCA_MEMORY_4 = 0x04;
        public static byte VISCA_MEMORY_5 = 0x05;

        public static byte VISCA_MEMORY_CUSTOM = 0x7F;

        // display control
        public static byte VISCA_DISPLAY = 0x15;
        public static byte VISCA_DISPLAY_ON = 0x02;

        public static byte VISCA_DISPLAY_OFF = 0x03;

        public static byte VISCA_DISPLAY_TOGGLE = 0x10;

        /// <summary>
        /// The date/time, date, time, title set and title display bytes run 0x70 to 0x74 in that
        /// order.
        /// </summary>
        public static byte VISCA_DATE_TIME_SET = 0x70;

        public static byte VISCA_DATE_DISPLAY = 0x71;

        public static byte VISCA_TIME_DISPLAY = 0x72;

        public static byte VISCA_TITLE_DISPLAY = 0x74;

        /// <summary>
        /// Title display adds CLEAR 0x00 next to the usual 0x02/0x03 on/off pair.
        /// </summary>
        public static byte VISCA_TITLE_DISPLAY_CLEAR = 0x00;

        public static byte VISCA_TITLE_DISPLAY_ON = 0x02;

        public static byte VISCA_TITLE_DISPLAY_OFF = 0x03;

        public static byte VISCA_TITLE_SET = 0x73;

        public static byte VISCA_TITLE_SET_PARAMS = 0x00;

        public static byte VISCA_TITLE_SET_PART1 = 0x01;

        public static byte VISCA_TITLE_SET_PART2 = 0x02;

        /// <summary>
        /// VISCA_IRRECEIVE shares 0x08 with VISCA_FOCUS.
        /// </summary>
        public static byte VISCA_IRRECEIVE = 0x08;

        public static byte VISCA_IRRECEIVE_ON = 0x02;

        public static byte VISCA_IRRECEIVE_OFF = 0x03;

        public static byte VISCA_IRRECEIVE_ONOFF = 0x10;

        //============================================================================
        // PTZ driver specific commands
        //
        // most of these (except for limits and data screen are VISCA pan tilt
        // specific
        //============================================================================

        public static byte VISCA_PT_DRIVE = 0x01;
        /// <summary>
        /// The horizontal and vertical directions use the same bytes: 1 for left/up, 2 for
        /// right/down and 3 for stop. The value alone does not tell which axis is meant.
        /// </summary>
        public static byte VISCA_PT_DRIVE_HORIZ_LEFT = 0x01;
        public static byte VISCA_PT_DRIVE_HORIZ_RIGHT = 0x02;
        public static byte VISCA_PT_DRIVE_HORIZ_STOP = 0x03;
        public static byte VISCA_PT_DRIVE_VERT_UP = 0x01;
        public static byte VISCA_PT_DRIVE_VERT_DOWN = 0x02;
        public static byte VISCA_PT_DRIVE_VERT_STOP = 0x03;

        /// <summary>
        /// The absolute, relative, home and reset moves take consecutive bytes 0x02 to 0x05.
        /// </summary>
        public static byte VISCA_PT_ABSOLUTE_POSITION = 0x02;
        public static byte VISCA_PT_RELATIVE_POSITION = 0x03;
        public static byte VISCA_PT_HOME = 0x04;

        public static byte VISCA_PT_RESET = 0x05;

        public static byte VISCA_PT_LIMITSET = 0x07;
        /// <summary>
        /// SET 0x00 and CLEAR 0x01 are the same bytes as SET_DL 0x00 and SET_UR 0x01.
        /// </summary>
        public static byte VISCA_PT_LIMITSET_SET = 0x00;
        public static byte VISCA_PT_LIMITSET_CLEAR = 0x01;
        public static byte VISCA_PT_LIMITSET_SET_UR = 0x01;
        public static byte VISCA_PT_LIMITSET_SET_DL = 0x00;

        public static byte VISCA_PT_DATASCREEN = 0x06;
        public static byte VISCA_PT_DATASCREEN_ON = 0x02;
        public static byte VISCA_PT_DATASCREEN_OFF = 0x03;
        public static byte VISCA_PT_DATASCREEN_ONOFF = 0x10;

        /// <summary>
        /// DATASCREEN_INQ repeats VISCA_PT_DATASCREEN (0x06). The mode, max speed and position
        /// inquiries run 0x10 to 0x12.
        /// </summary>
        public static byte VISCA_PT_VIDEOSYSTEM_INQ = 0x23;
        public static byte VISCA_PT_MODE_INQ = 0x10;
        public static byte VISCA_PT_MAXSPEED_INQ = 0x11;
        public static byte VISCA_PT_POSITION_INQ = 0x12;
        public static byte VISCA_PT_DATASCREEN_INQ = 0x06;
    }

    /// <summary>
    /// Значения ответов отправки команд протокола Visca
    /// </summary>
    public static class VISCA_RESPONSE_ERRORS
    {
        /// <summary>
        /// These are const so ToText can switch on them. Codes 0x01 to 0x05 run in sequence, and
        /// COMMAND_NOT_EXECUTABLE stands apart at 0x41.
        /// </summary>
        public const byte MESSAGE_LENGTH_ERROR = 0x01;
        public const byte SYNTAX_ERROR = 0x02;
        public const byte COMMAND_BUFFER_FULL = 0x03;
        public const byte COMMAND_CANCELED = 0x04;
        public const byte NO_SOCKET = 0x05;
        public const byte COMMAND_NOT_EXECUTABLE = 0x41;

        /// <summary>
        /// Each text below belongs to the code of the same name above.
        /// </summary>
        public const string MESSAGE_LENGTH_ERROR_TEXT = "Message length error";
        public const string SYNTAX_ERROR_TEXT = "Syntax Error";
        public const string COMMAND_BUFFER_FULL_TEXT = "Command buffer full";
        public const string COMMAND_CANCELED_TEXT = "Command canceled";
        public const string NO_SOCKET_TEXT = "No socket (to be canceled)";
        public const string COMMAND_NOT_EXECUTABLE_TEXT = "Command not executable";

        /// <summary>
        /// Looks up the text for one error byte; for example, 0x03 gives "Command buffer full". Any
        /// byte not listed, such as 0x00 or 0x06, returns null, so callers must check the result
        /// before using it.
        /// </summary>
        public static string ToText(byte error_byte)
        {
            switch (error_byte)
            {
                case MESSAGE_LENGTH_ERROR:
                    return MESSAGE_LENGTH_ERROR_TEXT;
                case SYNTAX_ERROR:
                    return SYNTAX_ERROR_TEXT;
                case COMMAND_BUFFER_FULL:
                    return COMMAND_BUFFER_FULL_TEXT;
                case COMMAND_CANCELED:
                    return COMMAND_CANCELED_TEXT;
                case NO_SOCKET:
                    return NO_SOCKET_TEXT;
                case COMMAND_NOT_EXECUTABLE:
                    return COMMAND_NOT_EXECUTABLE_TEXT;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Значения определений протокола Visca
    /// </summary>
    public static class VISCA_DEFINITIONS
    {
        /// <summary>
        /// ON 0x02 and OFF 0x03 match the on/off pairs in VISCA_COMMANDS, such as VISCA_FREEZE_ON
        /// and VISCA_FREEZE_OFF.
        /// </summary>
        public static byte VISCA_ON = 0x02;

        public static byte VISCA_OFF = 0x03;

        public static byte VISCA_RESET = 0x00;

        /// <summary>
        /// UP 0x02 and DOWN 0x03 differ from VISCA_PT_DRIVE_VERT_UP 0x01 and
        /// VISCA_PT_DRIVE_VERT_DOWN 0x02.
        /// </summary>
        public static byte VISCA_UP = 0x02;

        public static byte VISCA_DOWN = 0x03;
    }
}
