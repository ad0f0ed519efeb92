/*
 * Sends VISCA packets to a camera over TCP, opening a fresh connection for each call and closing
 * it at the end, so the controller holds no connection between calls. QueryAsync writes the packet
 * and reads until a completion or error reply arrives or the stream ends. It then passes the bytes
 * to ViscaPacketAggregator.Aggregate and writes the chosen reply back into the same packet object.
 * SendAsync only writes. Both bound each call by a linked token that fires on the caller's token
 * or after the configured timeout.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CommonUtils.Exceptions;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;

namespace VisualRadioPlugin.Drivers.Visca
{
    public class ViscaTcpController : ICameraController<ViscaPacket, ViscaPacket>, IDisposable
    {
        private readonly TimeSpan _timeout;
        private readonly string _host;
        private readonly int _port;
        private readonly int _cameraAddress;

        /// <summary>
        /// The timeout applies to each call separately and starts just before that call opens its
        /// connection.
        /// </summary>
        public ViscaTcpController(DeviceConfig config, TimeSpan timeout)
        {
            _timeout = timeout;
            _host = config.IpAddress;
            _port = Convert.ToInt32(config.Port);
            _cameraAddress = config.CameraId;
        }

        public async Task<ViscaPacket> QueryAsync(ViscaPacket packet, CancellationToken external_token)
        {
            // Prepare receives the camera address before the bytes are sent. The same packet
            // object is later filled with the reply and returned.
            packet.Prepare(_cameraAddress);
            // internal_cts fires after _timeout. Linking it with the caller's token gives one
            // token that ends the call on whichever comes first.
            using (var internal_cts = new CancellationTokenSource(_timeout))
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(external_token, internal_cts.Token))
            {
                var token = cts.Token;
                try
                {
                    // This TcpClient constructor connects synchronously, before the cancellation
                    // registration below exists. A linger option of zero seconds makes Close drop
                    // the connection at once rather than wait for unsent data.
                    using var client = new TcpClient(_host, _port) { LingerState = new LingerOption(true, 0) };
                    // On cancellation the client is closed, which makes a pending write or read
                    // fail. The catch clauses below turn those failures into a BusinessException.
                    using (token.Register(client.Close))
                    {
                        var stream = client.GetStream();
                        await stream.WriteAsync(packet.Bytes.ToArray(), 0, packet.Bytes.Count, token);

                        byte[] buffer;
                        using (var ms = new MemoryStream())
                        {
                            // the camera keeps the connection open: read up to its completion or error reply
                            var chunk = new byte[16];
                            int read;
                            while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, token)) > 0)
                            {
                                ms.Write(chunk, 0, read);
                                buffer = ms.ToArray();
                                // This finds the start of the latest reply: one past the last 0xFF
                                // before the final byte, or 0 if there is none. The length guard
                                // keeps the LastIndexOf start index from being -1 for a one-byte
                                // buffer. For example, 90 41 FF 90 51 FF gives a start of 3.
                                var reply_start = buffer.Length > 1 ? Array.LastIndexOf(buffer, (byte)0xFF, buffer.Length - 2) + 1 : 0;
                                // The loop stops only on a complete reply longer than two bytes
                                // whose type nibble is 0x5 or 0x6; in the example, byte 0x51 ends
                                // it. An acknowledgement with 0x4 keeps the loop reading, and a
                                // read of 0 bytes, when the peer closes, also ends it.
                                if (buffer[buffer.Length - 1] == 0xFF && buffer.Length - reply_start > 2 && (buffer[reply_start + 1] & 0xF0) is 0x50 or 0x60)
                                    break;
                            }
                            buffer = ms.ToArray();
                        }

                        // An empty buffer means the peer closed the stream without sending
                        // anything.
                        if (buffer == null
                            || !buffer.Any())
                        {
                            throw new BusinessException("Stream ends without Terminator (0xFF)");
                        }

                        stream.Close();
                        client.Close();

                        // Aggregate picks the last completed reply, or throws on a known error
                        // reply or when no reply completed.
                        var response = ViscaPacketAggregator.Aggregate(_cameraAddress, buffer);
                        packet.SetBytes(response);
                        return packet;
                    }
                }
                catch (NullReferenceException ex) 
                    when (token.IsCancellationRequested)
                {
                    // These exceptions are wrapped only when the token has fired, meaning the
                    // timeout or the caller ended the call. The same types thrown without
                    // cancellation propagate unchanged, as does any OperationCanceledException.
                    throw new BusinessException($"Tcp socket error for host:'{_host}' and port:'{_port}'.", ex);
                }
                catch (ObjectDisposedException ex) 
                    when (token.IsCancellationRequested)
                {
                    throw new BusinessException($"Tcp socket error for host:'{_host}' and port:'{_port}'.", ex);
                }
                catch (SocketException ex) 
                    when (token.IsCancellationRequested)
                {
                    throw new BusinessException($"Tcp socket error for host:'{_host}' and port:'{_port}'.", ex);
                }
            }
        }

        /// <summary>
        /// Writes the packet without reading any reply, under the same per-call timeout and
        /// cancellation rules as QueryAsync.
        /// </summary>
        public async Task SendAsync(ViscaPacket packet, CancellationToken external_token)
        {
            packet.Prepare(_cameraAddress);
            using (var internal_cts = new CancellationTokenSource(_timeout))
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(external_token, internal_cts.Token))
            {
                var token = cts.Token;
                try
                {
                    using var client = new TcpClient(_host, _port) { LingerState = new LingerOption(true, 0) };
                    using (token.Register(client.Close))
                    {
                        var stream = client.GetStream();
                        await stream.WriteAsync(packet.Bytes.ToArray(), 0, packet.Bytes.Count, token);

                        stream.Close();
                        client.Close();
                    }
                }
                catch (NullReferenceException ex) 
                    when (token.IsCancellationRequested)
                {
                    throw new BusinessException($"Tcp socket error for host:'{_host}' and port:'{_port}'.", ex);
                }
                catch (ObjectDisposedException ex) 
                    when (token.IsCancellationRequested)
                {
                    throw new BusinessException($"Tcp socket error for host:'{_host}' and port:'{_port}'.", ex);
                }
                catch (SocketException ex) 
                    when (token.IsCancellationRequested)
                {
                    throw new BusinessException($"Tcp socket error for host:'{_host}' and port:'{_port}'.", ex);
                }
            }
        }

        /// <summary>
        /// There is nothing to release, because each call creates and disposes its own connection.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
