namespace VisualRadioPlugin.Drivers.Panasonic {

    /// <summary>
    /// Internal, so only this assembly can use it. Undefined is zero, the value of an unset field.
    /// </summary>
    internal enum PanasonicCameraParameterInfoType {
        Undefined,
        PowerOnOffStatus,           // Power On/Off
        ModelName,                  // Model Name
        Frequency,
        ZoomPosition,               // Zoom position
        FocusAutoManual,            // Focus Auto/Manual 
        FocusMode,                  // Focus Mode (Far/Near/Normal)
        FocusPosition,              // Focus Position Info
        Scene,                      // Scene File
        IrisAutoManual,             // Iris Auto/Manual
        IrisMode,                   // Iris Mode - Step:17Steps/Continuous:225Steps
        IrisPosition,               // Iris Position Info
        ShutterPosition,            // Shutter Position Info
        ShutterSyncPosition,        // Shutter Synchro Position Info
        ShutterMode,                // Shutter Mode (Position/Speed/EL/SyncroScan)
        /// <summary>
        /// Shutter step values are fractions of a second, so 1/2000 is the shortest step.
        /// </summary>
        ShutterStepValue,           // Shutter Step Value - 1/1～1/2000
        /// <summary>
        /// The sync value is a plain count from 1 to 4096, unlike the fractional step value.
        /// </summary>
        ShutterSyncValue,           // Shutter Sync Value 1～4096
        Gain,                       // Gain The actual value that was set during gain switching
        AwbMode,                    // AWB mode
        BGain,                      // BGain
        RGain,                      // RGain
        /// <summary>
        /// Pairs with the Red39 and Blue3A gain commands in PanasonicCommandType.
        /// </summary>
        RGain39,
        BGain3A,                 // BGain 2byte
        ColorTemperatureOsdB1,      // Read the value of the OSD display during White Balance mode B1
        ColorTemperatureOsi20     // Gets the color temperature sensor information
    }
}
