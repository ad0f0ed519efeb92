/*
 * Exposes a read-only view of a camera's state: whether it is connected, its pan, tilt, zoom and
 * focus positions, its exposure, shutter, gain and white balance settings, and the speeds used for
 * movement and presets.
 */
namespace VisualRadioPlugin.Drivers
{
    public interface ICameraState {
        bool IsConnected { get; }
        int PanValue { get; }
        int TiltValue { get; }
        int ZoomValue { get; }
        CameraFocusType FocusMode { get; }
        int FocusValue { get; }
        CameraExposureMode ExposureMode { get; }
        CameraIrisType PanasonicIrisMode { get; }
        int IrisValue { get; }
        CameraShutterType PanasonicShutterMode { get; }
        int ShutterValue { get; }
        /// <summary>
        /// Kept as a reading separate from ShutterValue for the synchro scan shutter setting.
        /// </summary>
        int SyncroScanValue { get; }
        CameraGainType PanasonicGainMode { get; }
        int GainValue { get; }
        CameraWhiteBalanceType WhiteBalanceMode { get; }
        int ColorTempValue { get; }
        int RedGainValue { get; }
        int BlueGainValue { get; }

        //speeds 
        int PanSpeed { get; }
        int TiltSpeed { get; }
        int ZoomSpeed { get; }
        int FocusSpeed { get; }
        int PresetSpeed { get; }
    }
}
