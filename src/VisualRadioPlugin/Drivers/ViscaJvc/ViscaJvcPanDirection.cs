/*
 * Names the pan actions for a JVC camera, coded from 0 (stop) to 4 (position).
 */
namespace VisualRadioPlugin.Drivers.ViscaJvc {

    public enum ViscaJvcPanDirection {
        Stop = 0x00,
        Left = 0x01,
        Right = 0x02,
        Home = 0x03,
        Position = 0x04,
    }
}
