/*
 * Names the camera operations, from connection checks to presets; Undefined is the zero value, so
 * an unset field reads as Undefined.
 */
namespace VisualRadioPlugin.Drivers {
    
    public enum DeviceCommand {
        Undefined,
        CheckConnection,
        Move,
        Zoom,
        Focus,
        ExposureMode,
        Iris,
        Shutter,
        Gain,
        WhiteBalance,
        RedGain,
        BlueGain,
        ApplyPreset,
        SavePreset,
        UpdateState
    }
}
