/*
 * Names each Panasonic camera command, grouped by area under the comments below: generic queries,
 * information, power, pan and tilt motor, zoom, focus, scenes, exposure and colors. Many settings
 * come as a Control and Query pair, one to set a value and one to read it back.
 */
namespace VisualRadioPlugin.Drivers.Panasonic {

    public enum PanasonicCommandType {
        //generic commands
        ModelNumberQuery,
        SoftwareVersionQuery,

        //information
        CameraInformation,

        //power
        PowerOnStandbyControl,
        PowerOnStandbyQuery,


        //motor
        PanTiltPositionControl,
        PanTiltPositionQuery,
        PanSpeedControl,
        TiltSpeedControl,
        PanAndTiltSpeedsControl,
        PanTiltWithSpeedControl,

        //zoom
        ZoomPositionControl,
        ZoomPositionQuery,
        ZoomSpeedControl,

        //focus
        FocusPositionControl,
        FocusPositionQuery,
        FocusSpeedControl,
        AutoFocusOnOffControl,
        AutoFocusOnOffQuery,

        //scenes
        SceneFileControl,
        SceneFileQuery,

        //exposure
        IrisPositionControl,
        IrisPositionQuery,
        AutoIrisOnOffControl,
        AutoIrisOnOffQuery,
        ShutterPositionControl,
        ShutterPositionQuery,
        ShutterSyncPositionControl,
        ShutterSyncPositionQuery,
        ShutterModeControl,
        ShutterModeQuery,
        /// <summary>
        /// The shutter step and synchro values can each be moved up or down one step, set directly,
        /// or queried.
        /// </summary>
        ShutterStepIncControl,
        ShutterStepDecControl,
        ShutterStepValControl,
        ShutterStepValQuery,
        ShutterSyncroIncControl,
        ShutterSyncroDecControl,
        ShutterSyncroValControl,
        ShutterSyncroValQuery,
        GainPositionControl,
        GainPositionQuery,

        //colors
        AwbModeControl,
        AwbModeQuery,
        BlueGainControl,
        BlueGainQuery,
        /// <summary>
        /// Blue and red gain each have a second control and query pair alongside the plain one.
        /// </summary>
        Blue3AGainControl,
        Blue3AGainQuery,
        RedGainControl,
        RedGainQuery,
        Red39GainControl,
        Red39GainQuery,

        ColorTemperatureB1Control,
        ColorTemperatureB1Query,

        ColorTemperatureOsiControl,
        ColorTemperatureOsiQuery,
        /// <summary>
        /// The OSI colour temperature can also be stepped up or down.
        /// </summary>
        ColorTemperatureOsiInc,
        ColorTemperatureOsiDec
    }
}
