/*
 * Sends VISCA packets to a camera over a socket and, for queries, blocks until a reply or an error
 * arrives or the timeout passes. QueryAsync and SendAsync both take the lock, reset the shared
 * result, exception and aggregator state, connect on demand, address the packet and send it. The
 * socket client's events feed incoming bytes into the aggregator and signal the wait handle that
 * QueryAsync blocks on. Dispose detaches the handlers and releases the socket and the wait handle.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommonUtils.Exceptions;
using Solrovan.Sys;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;

namespace VisualRadioPlugin.Drivers.Visca;

public class ViscaController : ICameraController<ViscaPacket, ViscaPacket>, IDisposable
{
	private readonly object _syncObj = new object();

	private readonly int _requestTimeoutMs;

	private readonly IDebugLog _logger;

	private readonly SocketProtocol _socketProtocol;

	private readonly int _cameraAddress;

	private readonly string _cameraIpAddress;

	private readonly int _cameraPort;

	private SocketClient _socketClient;

	private readonly ViscaResponsePacketAggregator _responsePacketAggregator;

	/// <summary>
	/// Set by either event handler to wake a waiting QueryAsync; QueryAsync resets it before
	/// sending so a stale signal cannot end the new query early.
	/// </summary>
	private readonly AutoResetEvent _autoEvent = new AutoResetEvent (false);

	private bool _disposed;

	/// <summary>
	/// Starts as a copy of the request's type, category and command, gets the reply bytes on
	/// completion, and is quoted in error messages.
	/// </summary>
	private ViscaPacket _viscaResult;

	private Exception _exception;

	public ViscaController (DeviceConfig config,
							int request_timeout_ms,
							IDebugLog logger,
							SocketProtocol socket_protocol)
	{
		_requestTimeoutMs = request_timeout_ms;
		_logger = logger;
		_socketProtocol = socket_protocol;
		_cameraAddress = config.CameraId;
		_responsePacketAggregator = new ViscaResponsePacketAggregator (_cameraAddress);

		_cameraIpAddress = config.IpAddress;
		_cameraPort = Convert.ToInt32 (config.Port);
		_socketClient = new SocketClient (_cameraIpAddress, _cameraPort, _socketProtocol);
		_socketClient.OnReceiveData += OnReceiveData;
		_socketClient.OnErrorMessage += OnErrorMessage;
	}

	/// <summary>
	/// Tries Connect once when not connected, with no retry.
	/// </summary>
	private bool CheckConnection ()
	{
		if (_socketClient.IsConnected) {
			return true;
		}
		if (_socketClient.Connect ()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs synchronously despite returning a Task: the caller blocks for up to _requestTimeoutMs
	/// while holding the lock, so concurrent calls wait their turn.
	/// </summary>
	public Task<ViscaPacket> QueryAsync (ViscaPacket packet, CancellationToken token)
	{
		if (token.IsCancellationRequested) {
			return Task.FromException<ViscaPacket> (new OperationCanceledException (token));
		}

		lock (_syncObj) {
			_exception = null;
			_viscaResult = new ViscaPacket (packet.ViscaType, packet.ViscaCategory, packet.Command);
			_responsePacketAggregator.Clear ();
			_autoEvent.Reset ();

			if (!CheckConnection ()) {
				return Task.FromException<ViscaPacket> (new Exception ("Can't connect."));
			}

			packet.Prepare (_cameraAddress);

			if (!_socketClient.SendData (packet.Bytes.ToArray (), packet.Bytes.Count)) {
				return Task.FromException<ViscaPacket> (new Exception ("Can't send command."));
			}

			// On timeout the socket client is replaced by a new one wired to the same handlers, so
			// the next call reconnects; the timeout is reported as cancellation.
			if (!_autoEvent.WaitOne (_requestTimeoutMs)) {
				_socketClient.OnErrorMessage -= OnErrorMessage;
				_socketClient.OnReceiveData -= OnReceiveData;
				_socketClient.Dispose ();
				_socketClient = new SocketClient (_cameraIpAddress, _cameraPort, _socketProtocol);
				_socketClient.OnReceiveData += OnReceiveData;
				_socketClient.OnErrorMessage += OnErrorMessage;

				return Task.FromException<ViscaPacket> (new OperationCanceledException (token));
			}

			// An error reply or socket error takes precedence over any result.
			if (_exception != null) {
				return Task.FromException<ViscaPacket> (_exception);
			}

			return Task.FromResult (_viscaResult);
		}
	}

	/// <summary>
	/// Does not reset or wait on the event, so a reply that arrives later only updates
	/// _viscaResult.
	/// </summary>
	public Task SendAsync (ViscaPacket packet, CancellationToken token)
	{
		lock (_syncObj) {
			_exception = null;
			_viscaResult = new ViscaPacket (packet.ViscaType, packet.ViscaCategory, packet.Command);
			_responsePacketAggregator.Clear ();

			if (!CheckConnection ()) {
				return Task.FromException<ViscaPacket> (new Exception ("Can't connect."));
			}

			packet.Prepare (_cameraAddress);
			if (!_socketClient.SendData (packet.Bytes.ToArray (), packet.Bytes.Count)) {
				return Task.FromException (new Exception ("Can't send command."));
			}
			return Task.CompletedTask;
		}
	}

	private void OnReceiveData (object sender, byte[] data)
	{
		if (_disposed) {
			return;
		}
		_responsePacketAggregator.Aggregate (data);

		// Errors are checked first, so data holding both an error and a completion is reported as
		// an error.
		var response = _responsePacketAggregator.GetLastError ();
		if (response != null) {
			_exception = new BusinessException ($"ViscaError: '{response.ToErrorString ()}' for command: '{_viscaResult.ToFormatString ()}'.");
			_autoEvent.Set ();
			return;
		}
		response = _responsePacketAggregator.GetLastCompleted ();
		if (response != null) {
			_viscaResult.SetBytes (response.Bytes.ToArray ());
			_autoEvent.Set ();
		}
	}

	private void OnErrorMessage (object sender, Exception exception)
	{
		if (_disposed) {
			return;
		}
		_exception = exception;
		_autoEvent.Set ();
	}

	/// <summary>
	/// Repeat calls do nothing, and the handlers check _disposed so late events are ignored.
	/// </summary>
	public void Dispose ()
	{
		if (_disposed) {
			return;
		}
		_disposed = true;

		_socketClient.OnErrorMessage -= OnErrorMessage;
		_socketClient.OnReceiveData -= OnReceiveData;
		_socketClient.Dispose ();
		_autoEvent.Dispose ();
	}
}
