/*
 * Names the tilt actions for a JVC camera, coded from 0 (stop) to 4 (position).
 */
namespace VisualRadioPlugin.Drivers.ViscaJvc {

    public enum ViscaJvcTiltDirection {
        Stop = 0x00,
        Up = 0x01,
        Down = 0x02,
        Home = 0x03,
        Position = 0x04
    }
}
