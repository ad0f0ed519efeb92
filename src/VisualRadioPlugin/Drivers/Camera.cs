/*
 * Camera control enumerations for engine channels, exposure, focus, gain, iris, movement, power
 * and shutter, all with explicit numeric values.
 */
namespace VisualRadioPlugin.Drivers
{
	/// <summary>
	/// Speed channels 0 to 4 come before value channels 5 to 14, so the number alone tells the two
	/// groups apart.
	/// </summary>
	public enum CameraEngineType
	{
		// самоходки
		PanSpeed   = 0,
		TiltSpeed  = 1,
		ZoomSpeed  = 2,
		FocusSpeed = 3,

		PresetSpeed = 4,

		// значения
		PanValue 	= 5,
		TiltValue 	= 6,
		ZoomValue 	= 7,
		FocusValue 	= 8,
		IrisValue 	= 9,
		ShutterValue= 10,
		GainValue 	= 11,
		ColorTempValue = 12,
		RedGainValue   = 13,
		BlueGainValue  = 14
	};

	public enum CameraExposureMode
	{
		Auto = 0,
		Manual = 1,
		IrisPriority  = 2,
		ShutterPriority = 3,
		FullAuto = 4
	};

	public enum CameraFocusType
	{
		Auto = 0,
		Manual = 1,
		Stop = 2,
		Up = 3,
		Down = 4
	};

	/// <summary>
	/// Gain, iris and shutter share the same five values, Auto 0 through Set 4.
	/// </summary>
	public enum CameraGainType
	{
		Auto = 0,
		Manual = 1,
		Up = 2,
		Down = 3,
		Set = 4
	};

	public enum CameraIrisType
	{
		Auto = 0,
		Manual = 1,
		Up = 2,
		Down = 3,
		Set = 4
	};

	public enum CameraMoveType
	{
		Stop = 0,
		Left = 1,
		Right = 2,
		Up = 3,
		Down = 4,
		Home = 5,
		AbsolutePosition = 6
	};

	public enum CameraPowerMode
	{ 
		Off = 0, 
		On = 1
	};

	public enum CameraShutterType
	{
		Auto = 0,
		Manual = 1,
		Up = 2,
		Down = 3,
		Set = 4
	};
}
