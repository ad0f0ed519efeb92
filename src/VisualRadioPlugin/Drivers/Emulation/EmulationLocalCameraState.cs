/*
 * Emulates camera lens motors by moving values in a dictionary that the caller supplies. A
 * background loop runs every 50 ms: it reads the current MoveType, ZoomType and FocusType and
 * steps the matching EngineValue, using the matching speed entry as the step size. Because the
 * dictionary is changed in place, anyone holding it sees the moving values. StartAsync starts the
 * loop once. StopAsync cancels it and waits for it to end, and Dispose cancels and releases the
 * token source.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VisualRadioPlugin.Drivers.Emulation
{
	/// <summary>
	/// Класс внутреннего состояния эмуляции для ВИЗКИСА камеры
	/// </summary>
	public sealed class EmulationLocalCameraState : IDisposable
	{
		/// <summary>
		/// Идентификатор плохого соединения. Используется в тестах.
		/// </summary>
		public const string TEST_BAD_CONNECTION = "test_bad_connection";

		/// <summary>
		/// Дефолтное значение для индукции ПТЗ действий
		/// </summary>
		public const int DEFAULT_VALUE = 0x1388;

		/// <summary>
		/// Must contain every motor key and speed key used by the loop, or the indexer throws
		/// KeyNotFoundException inside the loop and faults the background task.
		/// </summary>
		private readonly IReadOnlyDictionary<CameraEngineType, EngineValue> _engineValues;

		/// <summary>
		/// Read on every tick, so a value stays in effect, and keeps moving the motor, until it is
		/// set to something else.
		/// </summary>
		public CameraMoveType MoveType { get; set; }

		public CameraZoomType ZoomType { get; set; }

		public CameraFocusType FocusType { get; set; }

		public EngineValue GetEngineValue(CameraEngineType engine_type) => _engineValues[engine_type];

		/// <summary>
		/// Token для остановки бекграунд работы
		/// </summary>
		private readonly CancellationTokenSource _stopTokenSource;

		/// <summary>
		/// Cсстояние для доступа к объекту
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Бекгроунд задача
		/// </summary>
		private Task _backgroundTask;

		public EmulationLocalCameraState(IReadOnlyDictionary<CameraEngineType, EngineValue> engine_values)
		{
			_engineValues = engine_values ?? throw new ArgumentNullException(nameof(engine_values));

			_stopTokenSource = new CancellationTokenSource();
		}

		/// <summary>
		/// Запуск имитации состояния внутренних параметров объектива
		/// </summary>
		public Task StartAsync()
		{
			// The task is created only once, so after a stop the same finished task is returned
			// and the loop is not started again.
			if (_backgroundTask == null)
			{
				_backgroundTask = ChangeInnerStateTask(50, _stopTokenSource.Token);
			}

			// A loop that has already ended is returned so the caller can await its outcome; a
			// running loop never ends on its own, so a completed task is returned instead.
			if (_backgroundTask.IsCompleted)
			{
				return _backgroundTask;
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// Остановка имитации состояния внутренних параметров объектива
		/// </summary>
		public async Task StopAsync(CancellationToken token)
		{
			if (_backgroundTask == null)
			{
				return;
			}

			try
			{
				_stopTokenSource.Cancel();
			}
			finally
			{
				// The delay task finishes only when the caller's token is cancelled, so this waits
				// for the loop to end or gives up on the caller's cancellation. WhenAny does not
				// rethrow the loop's cancellation.
				await Task.WhenAny(_backgroundTask, Task.Delay(Timeout.Infinite, token));
			}
		}
		
		/// <summary>
		/// Each tick applies motion, then zoom, then focus, and then waits. Cancellation during the
		/// wait makes Task.Delay throw, which ends the task as cancelled.
		/// </summary>
		private async Task ChangeInnerStateTask(int delay, CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				switch (MoveType)
				{
					case CameraMoveType.Left:
					case CameraMoveType.Right:
					{
						// Right raises pan and Left lowers it. For example, PanSpeed 3 with
						// PanValue 10 gives 13 after one tick, clamped to the motor's Max.
						var change_type = MoveType == CameraMoveType.Right ? ValueChangeType.Increment : ValueChangeType.Decrement;
						// The speed entry's current Value becomes the step size and is written
						// into IncrementValue before the motor is stepped.
						var increment_value = GetEngineValue(CameraEngineType.PanSpeed).Value;

						var pan_engine_value = GetEngineValue(CameraEngineType.PanValue);
						pan_engine_value.IncrementValue = increment_value;
						pan_engine_value.ChangeValue(change_type);
					}
						break;

					case CameraMoveType.Up:
					case CameraMoveType.Down:
					{
						var change_type = MoveType == CameraMoveType.Up ? ValueChangeType.Increment : ValueChangeType.Decrement;
						var increment_value = GetEngineValue(CameraEngineType.TiltSpeed).Value;

						var tilt_engine_value = GetEngineValue(CameraEngineType.TiltValue);
						tilt_engine_value.IncrementValue = increment_value;
						tilt_engine_value.ChangeValue(change_type);
					}
						break;

					// This is written on every tick while MoveType stays Home, and it sets the
					// value directly without clamping it to Min or Max.
					case CameraMoveType.Home:
						_engineValues[CameraEngineType.PanValue].Value = DEFAULT_VALUE;
						_engineValues[CameraEngineType.TiltValue].Value = DEFAULT_VALUE;
						_engineValues[CameraEngineType.ZoomValue].Value = DEFAULT_VALUE;
						break;

					case CameraMoveType.Stop:
						break;

					// An unknown value throws here and faults the background loop.
					default:
						throw new ArgumentOutOfRangeException();
				}

				switch (ZoomType)
				{
					case CameraZoomType.Stop:
						break;

					case CameraZoomType.In:
					case CameraZoomType.Out:
					{
						var change_type = ZoomType == CameraZoomType.In ? ValueChangeType.Increment : ValueChangeType.Decrement;
						var increment_value = GetEngineValue(CameraEngineType.ZoomSpeed).Value;

						var zoom_engine_value = GetEngineValue(CameraEngineType.ZoomValue);
						zoom_engine_value.IncrementValue = increment_value;
						zoom_engine_value.ChangeValue(change_type);
					}
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}

				switch (FocusType)
				{
					// Auto, Manual and Stop leave the focus value as it is.
					case CameraFocusType.Auto:
						break;

					case CameraFocusType.Manual:
						break;

					case CameraFocusType.Stop:
						break;

					case CameraFocusType.Up:
					case CameraFocusType.Down:
					{
						var change_type = FocusType == CameraFocusType.Up ? ValueChangeType.Increment : ValueChangeType.Decrement;
						var increment_value = GetEngineValue(CameraEngineType.FocusSpeed).Value;

						var focus_engine_value = GetEngineValue(CameraEngineType.FocusValue);
						focus_engine_value.IncrementValue = increment_value;
						focus_engine_value.ChangeValue(change_type);
					}
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}

				await Task.Delay(delay, token);
			}
		}

		/// <summary>
		/// Cancels the loop but does not wait for it. A second call returns at once, and any
		/// exception from cancelling or disposing is swallowed.
		/// </summary>
		public void Dispose()
		{
			if(_disposed)
				return;
			
			_disposed = true;

			try
			{
				_stopTokenSource.Cancel(false);
				_stopTokenSource.Dispose();
			}
			catch
			{
				// ignored
			}
		}
	}
}
