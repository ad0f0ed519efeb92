/*
 * Names the JVC camera commands: status queries, pan-tilt control, zoom switching, and web slider,
 * button and XY events.
 */
namespace VisualRadioPlugin.Drivers.ViscaJvc {

    public enum ViscaJvcCommands {
        GetSystemInfo,
        GetCamStatusMinimum,
        GetCamStatus,
        GetPTPosition,
        SetPTCtrl,
        ZoomSwitchOperation,
        SetWebSliderEvent,
        SetWebButtonEvent,
        SetWebXYFieldEvent,
    }
}
