/*
 * Names the result codes for a JVC command: zero means success, and values 1 to 7 each name a kind
 * of failure.
 */
namespace VisualRadioPlugin.Drivers.ViscaJvc {

    public enum ViscaJvcResultType {
        Success = 0x000,
        DisableError = 0x01,
        RequestedError = 0x02,
        FormatError = 0x03,
        CommandError = 0x04,
        SessionError = 0x05,
        DualExeError = 0x06,
        Failed = 0x07
    }
}
