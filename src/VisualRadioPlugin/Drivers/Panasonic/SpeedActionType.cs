/*
 * Names a speed control action: move left, stop, or move right.
 */
namespace VisualRadioPlugin.Drivers.Panasonic {
    public enum SpeedActionType {
        Left,
        Stop,
        Right
    }
}
