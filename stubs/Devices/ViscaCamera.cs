// Stand-in for a VISCA PTZ camera: commands set a small state that inquiries read back; served over TCP, over UDP,
// and over UDP in Sony/Canon VISCA-over-IP framing, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Devices
{
    public class ViscaCamera
    {
        private const byte CATEGORY_INTERFACE = 0x00, CATEGORY_CAMERA = 0x04, CATEGORY_PAN_TILTER = 0x06;
        private const byte PT_ABSOLUTE = 0x02, PT_POSITION_INQ = 0x12, DEVICE_INFO = 0x02, COLOR_TEMP = 0x20;

        private readonly object _lock = new object();
        /// <summary>The last payload set for each (category, command) of the camera category, which inquiries read back.</summary>
        private readonly Dictionary<(byte, byte), byte[]> _registers = new Dictionary<(byte, byte), byte[]>();
        private readonly int _panNibbles;

        public int Pan { get; private set; }
        public int Tilt { get; private set; }

        /// <summary>pan_nibbles: 4 for PTZOptics-style cameras, 5 for Sony-style ones (pan/tilt absolute and its inquiry).</summary>
        public ViscaCamera(int pan_nibbles = 4)
        {
            _panNibbles = pan_nibbles;
        }

        /// <summary>The value last set by a camera-category command (04 cmd ...), its payload nibbles joined; null if never set.</summary>
        public int? Value(byte command)
        {
            lock (_lock)
                return _registers.TryGetValue((CATEGORY_CAMERA, command), out var payload) ? Join(payload) : null;
        }

        /// <summary>Answers one VISCA message "8x 01|09 category command payload FF" with the camera's replies.</summary>
        public List<byte[]> Handle(byte[] message)
        {
            var reply_header = (byte)(((message[0] & 0x07) + 8) << 4);
            if (message.Length < 4 || message[message.Length - 1] != 0xFF)
                return new List<byte[]> { new byte[] { reply_header, 0x60, 0x01, 0xFF } };

            var (type, category, command) = (message[1], message[2], message[3]);
            var payload = message.Skip(4).Take(message.Length - 5).ToArray();
            lock (_lock)
            {
                if (type == 0x01)
                {
                    Set(category, command, payload);
                    // Every command is acknowledged and completed at once on socket 1, even one
                    // that Set ignores; a VISCA camera sends the completion only after executing
                    // the command and answers unknown commands with a syntax error.
                    return new List<byte[]> { new byte[] { reply_header, 0x41, 0xFF }, new byte[] { reply_header, 0x51, 0xFF } };
                }

                var data = Inquire(category, command);
                if (type != 0x09 || data == null)
                    return new List<byte[]> { new byte[] { reply_header, 0x60, 0x02, 0xFF } };
                return new List<byte[]> { new[] { reply_header, (byte)0x50 }.Concat(data).Append((byte)0xFF).ToArray() };
            }
        }

        private void Set(byte category, byte command, byte[] payload)
        {
            if (category == CATEGORY_PAN_TILTER && command == PT_ABSOLUTE && payload.Length == 2 + _panNibbles + 4)
            {
                // Pan and Tilt jump straight to the commanded position, where a camera moves there
                // over time. The nibbles are joined unsigned, so FFFF is stored as 65535 rather
                // than a negative position.
                Pan = Join(payload.Skip(2).Take(_panNibbles));
                Tilt = Join(payload.Skip(2 + _panNibbles));
            }
            else if (category == CATEGORY_CAMERA && payload.Length > 0)
                _registers[(category, command)] = payload;
        }

        private byte[] Inquire(byte category, byte command)
        {
            if (category == CATEGORY_PAN_TILTER && command == PT_POSITION_INQ)
                return Split(Pan, _panNibbles).Concat(Split(Tilt, 4)).ToArray();
            if (category == CATEGORY_INTERFACE && command == DEVICE_INFO)
                return new byte[] { 0x00, 0x01, 0x05, 0x1D, 0x01, 0x00, 0x02 };   // vendor Sony, model, ROM, sockets
            if (category != CATEGORY_CAMERA)
                return null;
            // An inquiry on a camera register that was never set answers four zero nibbles
            // whatever the command, while a VISCA camera gives each inquiry a reply of its own
            // fixed length.
            var stored = _registers.TryGetValue((category, command), out var payload) ? payload : new byte[] { 0, 0, 0, 0 };
            // The colour temperature is set as two nibbles and read back as one byte.
            return command == COLOR_TEMP ? new[] { (byte)Join(stored) } : stored;
        }

        private static int Join(IEnumerable<byte> nibbles) => nibbles.Aggregate(0, (value, nibble) => (value << 4) | (nibble & 0x0F));

        private static IEnumerable<byte> Split(int value, int nibbles) =>
            Enumerable.Range(0, nibbles).Select(i => (byte)((value >> (4 * (nibbles - 1 - i))) & 0x0F));

        #region Transports

        public static int FreeUdpPort()
        {
            using var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        /// <summary>Serves VISCA over TCP on 127.0.0.1:port (0 = any free port); returns the port and a stopper.</summary>
        public (int Port, IDisposable Stop) ServeTcp(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => ServeStream(client));
                }
            });
            return (((IPEndPoint)listener.LocalEndpoint).Port, new Stopper(listener.Stop));
        }

        private async Task ServeStream(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var message = new List<byte>();
                var buffer = new byte[256];
                try
                {
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        foreach (var b in buffer.Take(read))
                        {
                            message.Add(b);
                            if (b != 0xFF) continue;
                            foreach (var reply in Handle(message.ToArray()))
                                await stream.WriteAsync(reply, 0, reply.Length);
                            message.Clear();
                        }
                }
                catch (Exception)
                {
                    // the client went away
                }
            }
        }

        /// <summary>Serves VISCA over UDP (sony_framing: in Sony/Canon VISCA-over-IP packets) on 127.0.0.1:port.</summary>
        public (int Port, IDisposable Stop) ServeUdp(int port, bool sony_framing)
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Task.Run(async () =>
            {
                while (true)
                {
                    UdpReceiveResult received;
                    try { received = await udp.ReceiveAsync(); }
                    catch (Exception) { return; }
                    var replies = sony_framing ? HandleSony(received.Buffer) : Handle(received.Buffer);
                    foreach (var reply in replies)
                        await udp.SendAsync(reply, reply.Length, received.RemoteEndPoint);
                }
            });
            return (((IPEndPoint)udp.Client.LocalEndPoint).Port, new Stopper(udp.Close));
        }

        /// <summary>Sony VISCA over IP: 8-byte header (type, length, sequence) + VISCA; replies "01 11" + the same sequence.</summary>
        private List<byte[]> HandleSony(byte[] packet)
        {
            if (packet.Length < 9)
                return new List<byte[]>();
            var sequence = packet.Skip(4).Take(4).ToArray();
            if (packet[0] == 0x02)   // control: reset of the sequence number, acknowledged
                return new List<byte[]> { new byte[] { 0x02, 0x01, 0x00, 0x01 }.Concat(sequence).Append((byte)0x01).ToArray() };
            if (packet[0] != 0x01 || (packet[1] != 0x00 && packet[1] != 0x10 && packet[1] != 0x20))
                return new List<byte[]> { new byte[] { 0x02, 0x01, 0x00, 0x02 }.Concat(sequence).Concat(new byte[] { 0x0F, 0x02 }).ToArray() };
            return Handle(packet.Skip(8).ToArray())
                   .Select(reply => new byte[] { 0x01, 0x11, (byte)(reply.Length >> 8), (byte)reply.Length }.Concat(sequence).Concat(reply).ToArray())
                   .ToList();
        }

        private sealed class Stopper : IDisposable
        {
            private readonly Action _stop;

            public Stopper(Action stop)
            {
                _stop = stop;
            }

            public void Dispose() => _stop();
        }

        #endregion
    }
}
