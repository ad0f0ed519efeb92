/*
 * Wraps the camera controller in typed calls. Each method builds a ViscaJvcCommandRequest named by
 * a ViscaJvcCommands value, adds a JObject of parameters when needed, and sends it with
 * QueryAsync. Getters return the response Data on success and null otherwise. Setters return the
 * query task without inspecting the response. Dispose disposes the controller, so the manager owns
 * it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VisualRadioPlugin.Drivers.ViscaJvc
{
	public class ViscaJvcCameraManager : IDisposable
	{
		private readonly ICameraController<ViscaJvcCommandRequest, ViscaJvcCommandResponse> _controller;

		public ViscaJvcCameraManager(ICameraController<ViscaJvcCommandRequest, ViscaJvcCommandResponse> controller)
		{
			// A null controller is rejected at construction, so later calls never check for it.
			_controller = controller ?? throw new ArgumentNullException(nameof(controller));
		}

		/// <summary>
		/// Returns null instead of throwing on an unsuccessful response;
		/// ExecuteCheckConnectionAsync turns that null into an error.
		/// </summary>
		public async Task<JObject> GetSystemInfoAsync(CancellationToken token)
		{
			var request = new ViscaJvcCommandRequest
			{
				Command = ViscaJvcCommands.GetSystemInfo.ToString()
			};
			ViscaJvcCommandResponse response = await _controller.QueryAsync(request, token);
			return response.IsSuccess ? response.Data : null;
		}

		/// <summary>
		/// Both axes go in one SetPTCtrl request, with positions and speeds passed as given. The
		/// response is not inspected, so only exceptions from QueryAsync reach the caller.
		/// </summary>
		public Task PanTiltAsync(
			ViscaJvcPanDirection pan_direction,
			int pan_pos,
			int pan_speed,
			ViscaJvcTiltDirection tilt_direction,
			int tilt_pos,
			int tilt_speed,
			CancellationToken token)
		{
			var body = new JObject
			{
				{ "PanDirection", pan_direction.ToString() },
				{ "PanPosition", pan_pos },
				{ "PanSpeed", pan_speed },

				{ "TiltDirection", tilt_direction.ToString() },
				{ "TiltPosition", tilt_pos },
				{ "TiltSpeed", tilt_speed }
			};

			var request = new ViscaJvcCommandRequest
			{
				Command = ViscaJvcCommands.SetPTCtrl.ToString(),
				Params = body
			};
			return _controller.QueryAsync(request, token);
		}

		public async Task<JObject> GetPanTiltAsync(CancellationToken token)
		{
			var request = new ViscaJvcCommandRequest
			{
				Command = ViscaJvcCommands.GetPTPosition.ToString()
			};
			ViscaJvcCommandResponse response = await _controller.QueryAsync(request, token);
			return response.IsSuccess ? response.Data : null;
		}

		/// <summary>
		/// The direction enum name (for example Tele, Wide or Stop) is sent as text together with
		/// the speed.
		/// </summary>
		public Task ZoomAsync(ViscaJvcZoomDirection direction, int speed, CancellationToken token)
		{
			var body = new JObject
			{
				{ "Direction", direction.ToString() },
				{ "Speed", speed }
			};

			var request = new ViscaJvcCommandRequest
			{
				Command = ViscaJvcCommands.ZoomSwitchOperation.ToString(),
				Params = body
			};
			return _controller.QueryAsync(request, token);
		}

		/// <summary>
		/// Absolute zoom is set through a slider event of kind "ZoomBar" at the given position.
		/// </summary>
		public Task SetZoomAsync(int position, CancellationToken token)
		{
			var body = new JObject
			{
				{ "Kind", "ZoomBar" },
				{ "Position", position }
			};

			var request = new ViscaJvcCommandRequest
			{
				Command = ViscaJvcCommands.SetWebSliderEvent.ToString(),
				Params = body
			};
			return _controller.QueryAsync(request, token);
		}

		/// <summary>
		/// Blue is sent as XPosition and red as YPosition, and the two are always sent together in
		/// one request.
		/// </summary>
		public Task SetWbBlueAndRedGainsAsync(int blue_gain, int red_gain, CancellationToken token)
		{
			var body = new JObject
			{
				{ "Kind", "WhPaintRB" },
				{ "XPosition", blue_gain },
				{ "YPosition", red_gain }
			};

			var request = new ViscaJvcCommandRequest
			{
				Command = ViscaJvcCommands.SetWebXYFieldEvent.ToString(),
				Params = body
			};
			return _controller.QueryAsync(request, token);
		}

		/// <summary>
		/// Marked obsolete with error set to true, so any call to this method fails to compile.
		/// </summary>
		[Obsolete("The content type of response is application/json, while response body is not a valid json string. Use GetCameraStatusAsync() instead", true)]
		public async Task<JObject> GetCameraStatusMinimumAsync(CancellationToken token)
		{
			var request = new ViscaJvcCommandRequest
			{
				Command = ViscaJvcCommands.GetCamStatusMinimum.ToString()
			};
			ViscaJvcCommandResponse response = await _controller.QueryAsync(request, token);
			return response.IsSuccess ? response.Data : null;
		}

		/// <summary>
		/// Its JSON is parsed by UpdateAlmostAllState; it returns null when the response is
		/// unsuccessful.
		/// </summary>
		public async Task<JObject> GetCameraStatusAsync(CancellationToken token)
		{
			var request = new ViscaJvcCommandRequest
			{
				Command = ViscaJvcCommands.GetCamStatus.ToString()
			};
			ViscaJvcCommandResponse response = await _controller.QueryAsync(request, token);
			return response.IsSuccess ? response.Data : null;
		}

		/// <param name="kind">Focus|Exposure|Whb|Shutter|Iris|Gain|(Pan,Tilt,Zoom)?</param>
		/// <param name="button">__(|Manual|Auto|None|Sync|Faw|5600k|3200k|[MF]One Push|)_</param>
		public Task SetWebButtonEventAsync(string kind, string button, CancellationToken token)
		{
			// Kind and button are passed through as text, so callers must use the exact names the
			// camera accepts.
			var body = new JObject
			{
				{ "Kind", kind },
				{ "Button", button }
			};

			var request = new ViscaJvcCommandRequest
			{
				Command = ViscaJvcCommands.SetWebButtonEvent.ToString(),
				Params = body
			};
			return _controller.QueryAsync(request, token);
		}

		/// <summary>
		/// Disposes the controller given to the constructor.
		/// </summary>
		public void Dispose()
		{
			_controller.Dispose();
		}
	}
}
