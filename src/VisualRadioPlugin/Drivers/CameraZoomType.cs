/*
 * Names the zoom actions: stop, zoom in, zoom out, or move to an absolute position.
 */
namespace VisualRadioPlugin.Drivers { 
    public enum CameraZoomType {
        Stop,
        In,
        Out,
        AbsolutePosition
    }
}
