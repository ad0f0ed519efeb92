/*
 * Holds one snapshot of a camera's connection flag, positions, exposure, gain and white-balance
 * settings and motion speeds as settable properties. Clone builds a new instance with every
 * property copied one by one.
 */
namespace VisualRadioPlugin.Drivers
{
	public class CameraState : ICameraState
	{
		public const string AUTO_LABEL = "Auto";
		/// <summary>
		/// The TeleView driver's shutter and iris text maps return this value for any code outside
		/// their tables.
		/// </summary>
		public const string NOT_APPLICABLE = "n/a";

		public bool IsConnected { get; set; }

		public int PanValue { get; set; }
		public int TiltValue { get; set; }

		public int ZoomValue { get; set; }

		public CameraFocusType FocusMode { get; set; }
		public int FocusValue { get; set; }

		public CameraExposureMode ExposureMode { get; set; }

		public CameraIrisType PanasonicIrisMode { get; set; }
		public int IrisValue { get; set; }

		public CameraShutterType PanasonicShutterMode { get; set; }
		public int ShutterValue { get; set; }
		public int SyncroScanValue { get; set; }

		public CameraGainType PanasonicGainMode { get; set; }
		public int GainValue { get; set; }

		public CameraWhiteBalanceType WhiteBalanceMode { get; set; }
		public int ColorTempValue { get; set; }

		public int RedGainValue { get; set; }
		public int BlueGainValue { get; set; }

		public int PanSpeed { get; set; }
		public int TiltSpeed { get; set; }
		public int ZoomSpeed { get; set; }
		public int FocusSpeed { get; set; }
		public int PresetSpeed { get; set; }

		/// <summary>
		/// Each property is copied by hand, so a property added to the class must also be added
		/// here, or the copy will keep its default value.
		/// </summary>
		public CameraState Clone()
			=> new CameraState
			{
				IsConnected = IsConnected,

				PanValue = PanValue,
				TiltValue = TiltValue,

				ZoomValue = ZoomValue,

				FocusMode = FocusMode,
				FocusValue = FocusValue,

				ExposureMode = ExposureMode,

				PanasonicIrisMode = PanasonicIrisMode,
				IrisValue = IrisValue,

				PanasonicShutterMode = PanasonicShutterMode,
				ShutterValue = ShutterValue,
				SyncroScanValue = SyncroScanValue,

				PanasonicGainMode = PanasonicGainMode,
				GainValue = GainValue,

				WhiteBalanceMode = WhiteBalanceMode,
				ColorTempValue = ColorTempValue,

				RedGainValue = RedGainValue,
				BlueGainValue = BlueGainValue,

				PanSpeed = PanSpeed,
				TiltSpeed = TiltSpeed,
				ZoomSpeed = ZoomSpeed,
				FocusSpeed = FocusSpeed,
				PresetSpeed = PresetSpeed
			};
	}
}
