using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CommonUtils.Exceptions;

using Solrovan.Sys;

using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.Sony {
    /// <summary>
    /// Communication interface with UDP-driven Sony cameras.
    /// </summary>
    public class SonyUdpController : ICameraController<ViscaPacket, ViscaPacket>, IDisposable {
        /// <summary>
        /// The last time that the sequence was sent, spans [0 to 65535].
        /// </summary>
        private int _sequenceNumber = 0;

        // -------------------------------------------------------------------------
        // Functions

        /// <summary>
        /// Return the next serial number.
        /// </summary>
        private uint IncrementSequenceNumber() {
            // Interlocked keeps this consistent with the zeroing done from the receive callback.
            // Increment returns the new value, so the first packet after construction or after
            // that zeroing carries 1. The int result is reinterpreted as uint.
            return (uint)(Interlocked.Increment(ref _sequenceNumber));
        }

        /// <summary>
        /// Initializes Sony UDP controller from device config and request timeout.
        /// </summary>
        /// <param name="config">Camera device config.</param>
        /// <param name="request_timeout_ms">Request timeout in milliseconds.</param>
        /// <param name="logger">The logger.</param>
        public SonyUdpController(DeviceConfig config, int request_timeout_ms, IDebugLog logger) {
            _requestTimeoutMs = request_timeout_ms;
            _logger = logger;
            _responsePacketAggregator = new SonyResponsePacketAggregator();

            _cameraIpAddress = config.IpAddress;
            // Convert.ToInt32 throws if config.Port can't be converted to an int.
            _cameraPort = Convert.ToInt32(config.Port);
            // Connect is only called from CheckConnection, so the socket is first connected on the
            // first request.
            _socketClient = new SocketClient(_cameraIpAddress, _cameraPort, SocketProtocol.UDP);
            // Handlers belong to one SocketClient. Wherever the client is replaced, they are
            // detached from the old one and attached to the new one.
            _socketClient.OnReceiveData += OnReceiveData; // Init callback for receiving data from camera
            _socketClient.OnErrorMessage += OnErrorMessage; // Init callback for error information from socket
        }

        /// <summary>
        /// Checks if the socket is connected to the camera. And trying to connect if the socket client is not connected.
        /// </summary>
        private bool CheckConnection() {
            // A reconnect is attempted on every request while the client reports not connected. A
            // false result makes the caller fail with "Can't connect." without sending.
            if (_socketClient.IsConnected) {
                return true;
            }

            // Try to connect to camera.
            else if (_socketClient.Connect()) {
                return true;
            }
            else {
                // Can't connect.
                return false;
            }
        }

        /// <summary>
        /// Sending packet via socket and not waiting for response.
        /// </summary>
        /// <param name="packet">Packet to send.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>Promise.</returns>
        public Task SendAsync(ViscaPacket packet, CancellationToken token) {
            // Nothing here waits for the reply or resets _autoEvent, so a late reply can leave the
            // event signalled until the next QueryAsync resets it. The token is not consulted.
            lock (_syncObj) {
                _exception = null;
                // Separate copies from viscaPacket to avoid parallel read-write.
                _viscaResult = new ViscaPacket(packet.ViscaType, packet.ViscaCategory, packet.Command);
                _responsePacketAggregator.Clear();
                if (!CheckConnection()) {
                    return Task.FromException(new Exception("Can't connect."));
                }

                // Sony framing always uses the fixed SonyPacket.CAMERA_ADDRESS, not
                // config.CameraId.
                packet.Prepare(SonyPacket.CAMERA_ADDRESS);

                // The sequence number is taken before sending, so a failed send still uses one up.
                var sonyPacket = new SonyPacket(packet, IncrementSequenceNumber());
                if (!_socketClient.SendData(sonyPacket.Bytes.ToArray(), sonyPacket.Bytes.Count)) {
                    return Task.FromException(new Exception("Can't send command."));
                }

                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Send a request packet to camera.
        /// <exception cref="BusinessException"/>
        /// <exception cref="Exception"/>
        /// </summary>
        /// <param name="packet">Packet to send.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>Promise that result runs and returns Visca response.</returns>
        public Task<ViscaPacket> QueryAsync(ViscaPacket packet, CancellationToken token) {
            // Task cancelled
            if (token.IsCancellationRequested) {
                return Task.FromException<ViscaPacket>(new OperationCanceledException(token));
            }

            // Everything below runs synchronously under _syncObj, including the wait for the
            // reply. Requests are therefore serialized and the returned task is always already
            // completed. The token is only checked above and does not cut the wait short.
            lock (_syncObj) {
                // Reset
                _exception = null;
                // Separate copies from viscaPacket to avoid parallel read-write.
                _viscaResult = new ViscaPacket(packet.ViscaType, packet.ViscaCategory, packet.Command);
                _responsePacketAggregator.Clear();
                // Reset before sending. A signal left by an earlier send would otherwise end this
                // wait at once, and a reset after the send could wipe a reply that had already
                // arrived.
                _autoEvent.Reset();
                // Check connection
                if (!CheckConnection()) {
                    return Task.FromException<ViscaPacket>(new Exception("Can't connect."));
                }

                // Prepare visca packet
                packet.Prepare(SonyPacket.CAMERA_ADDRESS);
                // Prepare and append sony packet
                var sonyPacket = new SonyPacket(packet, IncrementSequenceNumber());

                // Sending data to camera
                if (!_socketClient.SendData(sonyPacket.Bytes.ToArray(), sonyPacket.Bytes.Count)) {
                    return Task.FromException<ViscaPacket>(new Exception("Can't send command."));
                }

                // Waiting for camera reaction
                if (!_autoEvent.WaitOne(_requestTimeoutMs * 5)) {
                    // Cancellation token
                    _socketClient.OnErrorMessage -= OnErrorMessage; // Deinit callback for error information
                    _socketClient.OnReceiveData -= OnReceiveData; // Deinit callback for receiving data
                    // Handlers were detached first, so the disposed client can no longer write
                    // _exception or signal _autoEvent.
                    _socketClient.Dispose();
                    _socketClient = new SocketClient(_cameraIpAddress, _cameraPort, SocketProtocol.UDP);
                    _socketClient.OnReceiveData += OnReceiveData; // Init callback for receiving data from camera
                    _socketClient.OnErrorMessage += OnErrorMessage; // Init callback for error information from socket

                    // The wait above is five times _requestTimeoutMs, e.g. 1000 ms configured
                    // gives 5000 ms. A timeout reaches the caller as OperationCanceledException
                    // carrying the given token.
                    return Task.FromException<ViscaPacket>(new OperationCanceledException(token));
                }

                // Error
                if (_exception != null) {
                    // Either callback sets this before signalling, and it takes precedence over
                    // any bytes written into _viscaResult.
                    return Task.FromException<ViscaPacket>(_exception);
                }

                // Ok
                return Task.FromResult(_viscaResult);
            }
        }

        /// <summary>
        /// Sends the reset packet from inside the receive callback. It clears _exception and nulls
        /// _viscaResult, which is why the callbacks use ?. on _viscaResult and why the caller
        /// assigns its error only after this returns. The local counter is not changed here.
        /// </summary>
        private bool ResetSequenceNumber() {
            // Reset
            _exception = null;
            _viscaResult = null;

            // No _syncObj here: this runs in the receive callback while a query holds the lock waiting for this very reply.
            _responsePacketAggregator.Clear();
            // Check connection
            if (!CheckConnection()) {
                return false;
            }

            var sonyPacket = SonyPacket.BuildResetPacket();

            // Sending data to camera
            return _socketClient.SendData(sonyPacket.Bytes.ToArray(), sonyPacket.Bytes.Count);
        }

        /// <summary>
        /// Callback of receiving responses from cameras.<para/>
        /// It will continuously receive responses from the cameras. The received packets may be aggregated
        /// together. So they need padding first.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="data">Response data from camera.</param>
        private void OnReceiveData(object sender, byte[] data) {
            // Drops data arriving after Dispose, when _autoEvent is already disposed and Set would
            // throw ObjectDisposedException.
            if (_disposed) {
                return;
            }

            // Each datagram is added to the aggregator, and the checks below look at what it has
            // collected since the last Clear.
            _responsePacketAggregator.Aggregate(data);

            // ControlCommand or ControlReply
            var packet = _responsePacketAggregator.GetLastControlCommandOrDefault()
                        ?? _responsePacketAggregator.GetLastControlReplyOrDefault();

            // Precedence is Sony control packets first, then VISCA errors, then VISCA completion,
            // and each of them signals the waiting query. Anything else leaves the event
            // unsignalled.
            if (packet != null) {
                var payload = packet.BytesPayload;

                var error_message = "SonyError:";
                // A single 0x01 payload zeroes the counter, so the next packet goes out as
                // sequence 1. No error is recorded, so a waiting query completes with its result
                // packet as it stands.
                if (payload.Count == 1 && payload[0] == 0x01) {
                    // Disconnect. Camera requires reconnection.
                    Interlocked.Exchange(ref _sequenceNumber, 0);
                }
                else if (payload.Count == 2 && payload[0] == 0x0F) {
                    switch (payload[1]) {
                        // Abnormality in the sequence number. Reset command.
                        case 0x01:
                            error_message += ' ' + "Abnormality in the sequence number. Reset command";

                            // ResetSequenceNumber clears _exception, so the BusinessException
                            // below has to be assigned after this call.
                            var result = ResetSequenceNumber() ? "sent" : "not sent";
                            error_message += ' ' + result; //update submessage
                            break;

                        // Abnormality in the message (message type).
                        case 0x02:
                            error_message += ' ' + "Abnormality in the message (message type)";
                            break;

                        default:
                            error_message = $"{error_message} Unexpected payload for sony error: {payload[1]}";
                            break;
                    }

                    _exception = new BusinessException(error_message);
                }
                else {
                    _exception = new BusinessException("Unexpected payload for Control command: " + payload.ToArray().ToFormatBytesString());
                }

                _autoEvent.Set();
            }
            else {
                packet = _responsePacketAggregator.GetLastViscaErrorOrDefault();
                if (packet != null) {
                    _exception = new BusinessException("ViscaError: '" + packet.ViscaPayload.ToErrorString() + "' for command: '" + _viscaResult?.ToFormatString() + "'.");
                    _autoEvent.Set();
                }
                else {
                    packet = _responsePacketAggregator.GetLastViscaCompletedOrDefault();
                    if (packet != null) {
                        // ?. is needed because a sequence reset may have nulled _viscaResult. The
                        // reply bytes are copied into the packet the query returns.
                        _viscaResult?.SetBytes(packet.ViscaPayload.Bytes.ToArray());
                        _autoEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Callback of receiving error information from socket.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="exception">Exception from socket.</param>
        private void OnErrorMessage(object sender, Exception exception) {
            if (_disposed) {
                return;
            }

            // Transfer exception to caller
            _exception = exception;
            // Socket errors wake the waiting query, which then returns this exception.
            _autoEvent.Set();
        }

        // -------------------------------------------------------------------------
        // Misc

        public void Dispose() {
            if (_disposed) {
                return;
            }

            // Set first so callbacks starting after this point return before the event is
            // disposed.
            _disposed = true;
            _socketClient.OnErrorMessage -= OnErrorMessage; // Deinit callback for error information
            _socketClient.OnReceiveData -= OnReceiveData; // Deinit callback for receiving data
            _socketClient.Dispose();
            _autoEvent.Dispose();
        }

        // -------------------------------------------------------------------------
        // private params

        /// <summary>
        /// Lock member for synchronization.
        /// </summary>
        private readonly object _syncObj = new object();

        private readonly AutoResetEvent _autoEvent = new AutoResetEvent(initialState: false);

        private readonly int _requestTimeoutMs;

        private readonly IDebugLog _logger;

        private readonly string _cameraIpAddress;
        private readonly int _cameraPort;
        private SocketClient _socketClient;

        private readonly SonyResponsePacketAggregator _responsePacketAggregator;

        private bool _disposed = false;

        // When response from camera arrived, this field is not null for request, waiting exactly one of those.
        private ViscaPacket _viscaResult;

        // case: Query -> SocketError (IP/Port); Socket.OError(Exception) -> exception; ok -> _exception==null.
        // case: Query -> Camera no response; Socket.OReceiveData -> OResponse, exceptions=Error  -> exception.
        // case: Query -> Camera non-expected response exception.
        private Exception _exception;
    }
}
