namespace VisualRadioPlugin.Drivers
{
	/// <summary>
	/// Базовый класс всех команд для КАМЕРЫ и для ПТЗ КАМЕРЫ
	/// </summary>
	public abstract class CameraCommand
	{
		/// <summary>
		/// Способ команды у драйвера
		/// </summary>
		public DeviceCommand Type { get; }

		/// <summary>
		/// Type has no setter, so each subclass fixes its DeviceCommand only through this call.
		/// Every subclass here passes a different value, so Type alone identifies the concrete
		/// command.
		/// </summary>
		protected CameraCommand(DeviceCommand type)
		{
			Type = type;
		}
	}

	/// <summary>
	/// Команда: Получить/Применить Действие ПТЗ для КАМЕРЫ
	/// </summary>
	public class PanTiltCommand : CameraCommand
	{
		public CameraMoveType MoveType { get; }

		/// <summary>
		/// Pan and tilt share the single Move command type, and the direction is carried only in
		/// MoveType.
		/// </summary>
		public PanTiltCommand(CameraMoveType move_type)
			: base(DeviceCommand.Move)
		{
			MoveType = move_type;
		}
	}

	/// <summary>
	/// Команда: Получить/Применить Действие ZOOM (масштабирование) для КАМЕРЫ
	/// </summary>
	public class ZoomCommand : CameraCommand
	{
		public CameraZoomType ZoomType { get; }

		public ZoomCommand(CameraZoomType zoom_type)
			: base(DeviceCommand.Zoom)
		{
			ZoomType = zoom_type;
		}
	}

	/// <summary>
	/// Команда: Получить/Применить Действие FOCUS (фокус) для КАМЕРЫ
	/// </summary>
	public class FocusCommand : CameraCommand
	{
		public CameraFocusType FocusType { get; }

		public FocusCommand(CameraFocusType focus_type)
			: base(DeviceCommand.Focus)
		{
			FocusType = focus_type;
		}
	}

	/// <summary>
	/// Команда: Получить/Применить РЕЖИМ ЭКСПОЗИЦИИ для КАМЕРЫ
	/// </summary>
	public class ExposureModeCommand : CameraCommand
	{
		public CameraExposureMode ExposureMode { get; }

		public ExposureModeCommand(CameraExposureMode exposure_mode) : 
			base(DeviceCommand.ExposureMode)
		{
			ExposureMode = exposure_mode;
		}
	}

	/// <summary>
	/// Команда: Получить/Применить ТИП ДИАФРАГМЫ для КАМЕРЫ
	/// </summary>
	public class IrisCommand : CameraCommand
	{
		public CameraIrisType IrisType { get; }

		public IrisCommand(CameraIrisType iris_type)
			: base(DeviceCommand.Iris)
		{
			IrisType = iris_type;
		}
	}

	/// <summary>
	/// Команда: Получить/Применить ТИП ЗАТВОРА для КАМЕРЫ
	/// </summary>
	public class ShutterCommand : CameraCommand
	{
		public CameraShutterType ShutterType { get; }

		public ShutterCommand(CameraShutterType shutter_type)
			: base(DeviceCommand.Shutter)
		{
			ShutterType = shutter_type;
		}
	}

	/// <summary>
	/// Команда: Получить/Применить ТИП УСИЛЕНИЯ для КАМЕРЫ
	/// </summary>
	public class GainCommand : CameraCommand
	{
		public CameraGainType GainType { get; }

		public GainCommand(CameraGainType gain_type)
			: base(DeviceCommand.Gain)
		{
			GainType = gain_type;
		}
	}

	/// <summary>
	/// Команда: Получить/Применить ТИП БАЛАНСА БЕЛОГО для КАМЕРЫ
	/// </summary>
	public class WhiteBalanceCommand : CameraCommand
	{
		public CameraWhiteBalanceType WbType { get; }

		public WhiteBalanceCommand(CameraWhiteBalanceType  wb_type)
			: base(DeviceCommand.WhiteBalance)
		{
			WbType = wb_type;
		}
	}

	/// <summary>
	/// Команда: Получить/Применить КОЭФФИЦИЕНТ УСИЛЕНИЯ КРАСНОГО для КАМЕРЫ
	/// </summary>
	public class RedGainCommand : CameraCommand
	{
		public int RedGainValue { get; }

		/// <summary>
		/// The value is stored as given, with no range check here.
		/// </summary>
		public RedGainCommand(int red_gain_value)
			: base(DeviceCommand.RedGain)
		{
			RedGainValue = red_gain_value;
		}
	}

	/// <summary>
	/// Команда: Получить/Применить КОЭФФИЦИЕНТ УСИЛЕНИЯ СИНЕГО для КАМЕРЫ
	/// </summary>
	public class BlueGainCommand : CameraCommand
	{
		public int BlueGainValue { get; }

		/// <summary>
		/// The value is stored as given, with no range check here.
		/// </summary>
		public BlueGainCommand(int blue_gain_value)
			: base(DeviceCommand.BlueGain)
		{
			BlueGainValue = blue_gain_value;
		}
	}

	/// <summary>
	/// Команда: Применить ПРЕСЕТ для КАМЕРЫ
	/// </summary>
	public class ApplyPresetCommand : CameraCommand
	{
		public BaseCameraPreset Preset { get; }

		/// <summary>
		/// The preset is kept by reference, not copied, so changes made to that object after
		/// construction are seen when the command is handled.
		/// </summary>
		public ApplyPresetCommand(BaseCameraPreset preset)
			: base(DeviceCommand.ApplyPreset)
		{
			Preset = preset;
		}
	}

	/// <summary>
	/// Команда: Сохранить ПРЕСЕТ для КАМЕРЫ
	/// </summary>
	public class SavePresetCommand : CameraCommand
	{
		public BaseCameraPreset Preset { get; }

		/// <summary>
		/// As in ApplyPresetCommand, the preset is held by reference, not copied.
		/// </summary>
		public SavePresetCommand(BaseCameraPreset preset)
			: base(DeviceCommand.SavePreset)
		{
			Preset = preset;
		}
	}

	/// <summary>
	/// Команда: Получить состояние подключения от КАМЕРЫ
	/// </summary>
	public class CheckConnectionCommand : CameraCommand
	{
		/// <summary>
		/// Carries no data, and Type is the whole request.
		/// </summary>
		public CheckConnectionCommand()
			: base(DeviceCommand.CheckConnection)
		{

		}
	}

	/// <summary>
	/// Команда: Обновить текущее состояние от КАМЕРЫ
	/// </summary>
	public class UpdateStateCommand : CameraCommand
	{
		/// <summary>
		/// Carries no data, and Type is the whole request.
		/// </summary>
		public UpdateStateCommand()
			: base(DeviceCommand.UpdateState)
		{

		}
	}
}
