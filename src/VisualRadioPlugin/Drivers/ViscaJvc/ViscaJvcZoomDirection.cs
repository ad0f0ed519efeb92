/*
 * Names the zoom actions for a JVC camera: stop, wide or tele, coded 0 to 2.
 */
namespace VisualRadioPlugin.Drivers.ViscaJvc {

    public enum ViscaJvcZoomDirection {
        Stop = 0x00,
        Wide = 0x01,
        Tele = 0x02
    }
}
