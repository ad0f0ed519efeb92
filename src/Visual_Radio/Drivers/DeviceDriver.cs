using System;
using System.Threading;
using System.Threading.Tasks;
using CommonUtils.Data;
using Solrovan.Sys;
using Solrovan.UI.OilPanel;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.BL.Models.Device;
using VisualRadioPlugin.BL.Models.Device.Camera;

namespace VisualRadioPlugin.Drivers
{
	public enum DeviceCommand
	{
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

		CheckConnection,
		UpdateState
	}

	public abstract class DeviceDriver<TCommand, TInternalState> : IDeviceState
	{
		/// <summary>
		/// Конфиг устройства
		/// </summary>
		protected readonly DeviceConfig Config;

		/// <summary>
		/// Логгер
		/// </summary>
		protected readonly IDebugLog Logger;

		/// <summary>
		/// Таймаут запроса
		/// </summary>
		protected readonly int RequestTimeoutMs;

		/// <summary>
		/// Период опроса состояния устройства
		/// </summary>
		protected readonly TimeSpan UpdateStateTimeout;

		/// <summary>
		/// Период KeepAlive
		/// </summary>
		protected readonly TimeSpan KeepAliveTimeout;

		/// <summary>
		/// Внутреннее состояние устройства
		/// </summary>
		protected TInternalState State { get; private set; }

		/// <inheritdoc/>
		string IDeviceState.DeviceInfo => $@"{Config.VendorModelName}";

		/// <inheritdoc/>
		public abstract string ProtocolInfo { get; }

		protected DeviceDriver(DeviceConfig config, IDebugLog logger, int request_timeout_ms, TimeSpan update_state_timeout, TimeSpan keep_alive_timeout)
		{
			Config = config;
			Logger = logger;
			RequestTimeoutMs = request_timeout_ms;
			UpdateStateTimeout = update_state_timeout;
			KeepAliveTimeout = keep_alive_timeout;
		}

		/// <inheritdoc/>
		public virtual async Task StartAsync(CancellationToken token)
		{
			State = await GetCurrentStateForStartup(token);
		}

		/// <inheritdoc/>
		public Task ExecuteCommandAsync(DeviceCommandEvent command, Action success_action, Action<Exception> failure_action)
		{
			var token = command._token;
			if (!(command._command is VisualRadioDeviceCommand vr_command))
				throw new ArgumentException($"Wrong format of command. command = '{command._command}'");

			CameraCommand camera_command;
			switch (vr_command.DeviceCommandType)
			{
				case DeviceCommand.Move:
					camera_command = new PanTiltCommand(vr_command.GetArgument<CameraMoveType>());
					break;

				case DeviceCommand.Zoom:
					camera_command = new ZoomCommand(vr_command.GetArgument<CameraZoomType>());
					break;

				case DeviceCommand.Focus:
					camera_command = new FocusCommand(vr_command.GetArgument<CameraFocusType>());
					break;

				case DeviceCommand.ExposureMode:
					camera_command = new ExposureModeCommand(vr_command.GetArgument<CameraExposureMode>());
					break;

				case DeviceCommand.Iris:
					camera_command = new IrisCommand(vr_command.GetArgument<CameraIrisType>());
					break;

				case DeviceCommand.Shutter:
					camera_command = new ShutterCommand(vr_command.GetArgument<CameraShutterType>());
					break;

				case DeviceCommand.Gain:
					camera_command = new GainCommand(vr_command.GetArgument<CameraGainType>());
					break;

				case DeviceCommand.WhiteBalance:
					camera_command = new WhiteBalanceCommand(vr_command.GetArgument<CameraWhiteBalanceType>());
					break;

				case DeviceCommand.RedGain:
					camera_command = new RedGainCommand(vr_command.GetArgument<int>());
					break;

				case DeviceCommand.BlueGain:
					camera_command = new BlueGainCommand(vr_command.GetArgument<int>());
					break;

				case DeviceCommand.ApplyPreset:
					camera_command = new ApplyPresetCommand(vr_command.GetArgument<BaseCameraPreset>());
					break;

				case DeviceCommand.SavePreset:
					camera_command = new SavePresetCommand(vr_command.GetArgument<BaseCameraPreset>());
					break;

				case DeviceCommand.CheckConnection:
					camera_command = new CheckConnectionCommand();
					break;

				case DeviceCommand.UpdateState:
					camera_command = new UpdateStateCommand();
					break;

				default:
					throw new ArgumentException($"Wrong format of command. command = '{command._command}'");
			}

			return ExecuteAsync(camera_command, success_action, failure_action, token);
		}

		/// <summary>
		/// Выполнить команду
		/// </summary>
		/// <param name="command">Команда от клиента управления</param>
		/// <param name="success_action">Действие при успешном выполнении команды</param>
		/// <param name="failure_action">Действие при неуспешном выполнении команды</param>
		/// <param name="token">Токен отмены выполнения команды</param>
		protected virtual async Task ExecuteAsync(CameraCommand command, Action success_action, Action<Exception> failure_action, CancellationToken token)
		{
			try
			{
				switch (command.Type)
				{
					case DeviceCommand.Move:
						await ExecutePanTiltAsync(((PanTiltCommand)command).MoveType, token);
						break;

					case DeviceCommand.Zoom:
						await ExecuteZoomAsync(((ZoomCommand)command).ZoomType, token);
						break;

					case DeviceCommand.Focus:
						await ExecuteFocusAsync(((FocusCommand)command).FocusType, token);
						break;

					case DeviceCommand.ExposureMode:
						await ExecuteSetExposureModeAsync(((ExposureModeCommand)command).ExposureMode, token);
						break;

					case DeviceCommand.Iris:
						await ExecuteSetIrisModeAsync(((IrisCommand)command).IrisType, token);
						break;

					case DeviceCommand.Shutter:
						await ExecuteSetShutterModeAsync(((ShutterCommand)command).ShutterType, token);
						break;

					case DeviceCommand.Gain:
						await ExecuteSetGainModeAsync(((GainCommand)command).GainType, token);
						break;

					case DeviceCommand.WhiteBalance:
						await ExecuteSetWhiteBalanceModeAsync(((WhiteBalanceCommand)command).WbType, token);
						break;

					case DeviceCommand.RedGain:
						await ExecuteSetRedGainAsync(((RedGainCommand)command).RedGainValue, token);
						break;

					case DeviceCommand.BlueGain:
						await ExecuteSetBlueGainAsync(((BlueGainCommand)command).BlueGainValue, token);
						break;

					case DeviceCommand.ApplyPreset:
						await ExecuteApplyPresetAsync(((ApplyPresetCommand)command).Preset, token);
						break;

					case DeviceCommand.SavePreset:
						await ExecuteSavePresetAsync(((SavePresetCommand)command).Preset, token);
						break;

					case DeviceCommand.CheckConnection:
						if(!(command is CheckConnectionCommand check_connection_command))
							throw new ArgumentException($"Wrong format of command. command = '{command}'");

						await ExecuteCheckConnectionAsync(check_connection_command, token);
						break;

					case DeviceCommand.UpdateState:
						await ExecuteUpdateStateAsync(token);
						break;

					default:
						throw new ArgumentException($"{command.Type}");
				}

				try
				{
					success_action?.Invoke();
				}
				catch
				{
					// ignored
				}
			}
			catch (Exception ex)
			{
				try
				{
					failure_action?.Invoke(ex);
				}
				catch
				{
					// ignored
				}
			}
		}

		/// <summary>
		/// Выполнить команду для управления КАМЕРОЙ
		/// </summary>
		protected abstract Task ExecutePanTiltAsync(CameraMoveType move_type, CancellationToken token);

		/// <summary>
		/// Выполнить команду для изменения масштаба
		/// </summary>
		protected abstract Task ExecuteZoomAsync(CameraZoomType zoom_type, CancellationToken token);

		/// <summary>
		/// Выполнить команду для применения ФОКУСА
		/// </summary>
		protected abstract Task ExecuteFocusAsync(CameraFocusType focus_type, CancellationToken token);

		/// <summary>
		/// Выполнить команду для выставления РЕЖИМА ЭКСПОЗИЦИИ КАМЕРЫ
		/// </summary>
		protected abstract Task ExecuteSetExposureModeAsync(CameraExposureMode exposure_mode, CancellationToken token);

		/// <summary>
		/// Выполнить команду для выставления РЕЖИМА ДИАФРАГМЫ
		/// </summary>
		protected abstract Task ExecuteSetIrisModeAsync(CameraIrisType iris_type, CancellationToken token);

		/// <summary>
		/// Выполнить команду для выставления РЕЖИМА ЗАТВОРА
		/// </summary>
		protected abstract Task ExecuteSetShutterModeAsync(CameraShutterType shutter_type, CancellationToken token);

		/// <summary>
		/// Выполнить команду для выставления РЕЖИМА УСИЛЕНИЯ
		/// </summary>
		protected abstract Task ExecuteSetGainModeAsync(CameraGainType gain_type, CancellationToken token);

		/// <summary>
		/// Выполнить команду для выставления РЕЖИМА БАЛАНСА БЕЛОГО
		/// </summary>
		protected abstract Task ExecuteSetWhiteBalanceModeAsync(CameraWhiteBalanceType wb_type, CancellationToken token);

		/// <summary>
		/// Выполнить команду для выставления КОЭФФИЦИЕНТА УСИЛЕНИЯ КРАСНОГО
		/// </summary>
		protected abstract Task ExecuteSetRedGainAsync(int red_gain, CancellationToken token);

		/// <summary>
		/// Выполнить команду для выставления КОЭФФИЦИЕНТА УСИЛЕНИЯ СИНЕГО
		/// </summary>
		protected abstract Task ExecuteSetBlueGainAsync(int blue_gain, CancellationToken token);

		/// <summary>
		/// Выполнить команду для применения ПРЕСЕТА
		/// </summary>
		protected abstract Task ExecuteApplyPresetAsync(BaseCameraPreset preset,CancellationToken token);

		/// <summary>
		/// Выполнить команду для сохранения ПРЕСЕТА
		/// </summary>
		protected abstract Task ExecuteSavePresetAsync(BaseCameraPreset preset, CancellationToken token);

		/// <summary>
		/// Выполнить команду: получить состояние подключения от КАМЕРЫ
		/// </summary>
		protected abstract Task ExecuteCheckConnectionAsync(CheckConnectionCommand command, CancellationToken token);

		/// <summary>
		/// Выполнить команду: обновить текущее состояние от КАМЕРЫ
		/// </summary>
		protected abstract Task ExecuteUpdateStateAsync(CancellationToken token);

		/// <summary>
		/// Получить актуальное состояние устройства для его инициализации
		/// </summary>
		protected abstract Task<TInternalState> GetCurrentStateForStartup(CancellationToken token);
	}
}
