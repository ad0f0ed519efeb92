/*
 * Classifies Sony payloads as VISCA messages or as control commands and replies.
 */
namespace VisualRadioPlugin.Drivers.Sony
{

    public enum SonyPayloadType {
        Undefined,
        ViscaCommand,
        ViscaInquiry,
        ViscaReplay,
        ViscaDeviceSettingCommand,
        ControlCommand,
        ControlReply
    }
}
