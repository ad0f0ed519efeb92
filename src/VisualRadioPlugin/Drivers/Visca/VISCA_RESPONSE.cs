/*
 * Holds the byte values for VISCA replies: address, acknowledge, completion and error codes. CLEAR
 * and ACK share the value 0x40.
 */
namespace VisualRadioPlugin.Drivers.Visca {

    public static class VISCA_RESPONSE {
        public const byte VISCA_RESPONSE_CLEAR = 0x40;
        public const byte VISCA_RESPONSE_ADDRESS = 0x30;
        public const byte VISCA_RESPONSE_ACK = 0x40;
        public const byte VISCA_RESPONSE_COMPLETED = 0x50;
        public const byte VISCA_RESPONSE_ERROR = 0x60;
    }
}
