/*
 * Holds the VISCA byte markers: message type bytes, the 0xFF terminator, and category bytes for
 * interface, camera and pan-tilter.
 */
namespace VisualRadioPlugin.Drivers.Visca {
    public enum VISCA_FORMATTING : byte {
        VISCA_COMMAND = 0x01,
        VISCA_INQUIRY = 0x09,
        VISCA_TERMINATOR = 0xFF,
        VISCA_CATEGORY_INTERFACE = 0x00,
        VISCA_CATEGORY_CAMERA1 = 0x04,
        VISCA_CATEGORY_PAN_TILTER = 0x06,
        VISCA_CATEGORY_CAMERA2 = 0x07,

    }
}
