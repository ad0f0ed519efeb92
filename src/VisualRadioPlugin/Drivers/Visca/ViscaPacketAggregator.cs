/*
 * Splits raw VISCA reply bytes into packets and classifies each one by the high nibble of its
 * second byte: 0x4_ means Accepted, 0x5_ means Completed and 0x6_ means an error. A packet starts
 * at the camera's reply header byte or at 0x90 and ends at 0xFF; bytes outside a packet are
 * skipped. The static Aggregate handles one whole buffer, throws on known error codes and returns
 * the last completed packet. ViscaResponsePacketAggregator keeps its packet list and parse state
 * between calls, so a reply split across reads is joined up, and it marks errors for the caller to
 * query instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonUtils.Exceptions;

namespace VisualRadioPlugin.Drivers.Visca
{
    internal static class ViscaPacketAggregator
    {
        private enum ProcessAggregateState
        {
            None,
            Read
        }

        /// <summary>
        /// Returns the bytes of the last Completed packet in the buffer. A known error code throws
        /// at once, even if a completed reply follows later in the same buffer. An error with any
        /// other code keeps the CommandState it was created with and is passed over.
        /// </summary>
        public static byte[] Aggregate(int camera_address, byte[] bytes)
        {
            // The reply header byte is (address + 8) * 16, so address 1 gives 144 (0x90) and
            // address 2 gives 160 (0xA0); the cast keeps only the low byte. 0x90 is also accepted
            // below, whatever the address.
            var camera_standard_address = (byte)((camera_address + 8) * 16);
            var list = new List<ViscaResponsePacket>();
            var state = ProcessAggregateState.None;

            foreach (var b in bytes)
            {
                switch (state)
                {
                    case ProcessAggregateState.None:
                        // A header byte opens a new packet. While in Read state, a header value is
                        // just another payload byte, because only 0xFF ends a packet.
                        if (b == camera_standard_address || b == 0x90)
                        {
                            state = ProcessAggregateState.Read;
                            list.Add(new ViscaResponsePacket());
                            list[list.Count - 1].AppendByte(b);
                        }
                        break;
                    case ProcessAggregateState.Read:

                        var last_packet = list[list.Count - 1];
                        last_packet.AppendByte(b);

                        if (b == 0xFF)
                        {
                            state = ProcessAggregateState.None;

                            // Bytes[1] exists here because at least the header and this terminator
                            // have been appended. A packet made of only a header and 0xFF has 0xF0
                            // in this position and matches no case.
                            var cmd = (byte)(last_packet.Bytes[1] & 0xF0);

                            switch (cmd)
                            {
                                case 0x40:
                                    list[list.Count - 1].CommandState = ViscaCommandState.Accepted;
                                    break;
                                case 0x50:
                                    list[list.Count - 1].CommandState = ViscaCommandState.Completed;
                                    break;
                                case 0x60:
                                    // Bytes[2] exists because a second byte with high nibble 0x6
                                    // is not 0xFF, so the terminator arrived later.
                                    switch (last_packet.Bytes[2])
                                    {
                                        case 0x01:
                                            throw new BusinessException("Message length error");
                                        case 0x02:
                                            throw new BusinessException("Syntax Error");
                                        case 0x03:
                                            throw new BusinessException("Command buffer full");
                                        case 0x04:
                                            throw new BusinessException("Command canceled");
                                        case 0x05:
                                            throw new BusinessException("No socket (to be canceled)");
                                        case 0x41:
                                            throw new BusinessException(
                                                "Command not executable (due to current conditions)");
                                    }
                                    break;
                            }
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // A trailing packet with no 0xFF is never classified, so it cannot be chosen. When
            // there is no completed packet, the whole input buffer goes into the error text.
            var camera_packet = list.LastOrDefault(x => x.CommandState == ViscaCommandState.Completed);
            if (camera_packet == null)
            {
                throw new BusinessException("Visca protocol error. Camera sent: "
                                            + ViscaPacketHelper.ToFormatBytesString(bytes));
            }

            return camera_packet.Bytes.ToArray();
        }
    }

    /// <summary>
    /// Holds one reply as received, with the header and terminator included. The aggregators set
    /// CommandState once the terminator arrives.
    /// </summary>
    public class ViscaResponsePacket
    {
        public List<byte> Bytes { get; } = new List<byte>();

        public ViscaCommandState CommandState { get; set; }

        public void AppendByte(byte b)
        {
            Bytes.Add(b);
        }

        public string ToErrorString()
        {
            // Readable error text is used only for the four-byte error shape: header, 0x6_, code,
            // 0xFF. Any other shape, or a code with no text, falls back to the raw bytes in hex
            // after a 0x prefix.
            const int err_bytes_count = 4;
            if (Bytes.Count == err_bytes_count && (Bytes[1] & 0xF0) == 0x60)
            {
                var text = VISCA_RESPONSE_ERRORS.ToText(Bytes[2]);
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }

            return "0x" + ViscaPacketHelper.ToFormatBytesString(Bytes.ToArray());
        }
    }

    public class ViscaResponsePacketAggregator
    {
        private enum ProcessAggregateState
        {
            None,
            Read
        }

        private readonly byte _startReceivePacketByte;
        /// <summary>
        /// Parse state carried between Aggregate calls. Read means a packet is open and the next
        /// bytes belong to it.
        /// </summary>
        private ProcessAggregateState _aggregateState;

        /// <summary>
        /// Grows with every packet until Clear is called. The GetLast methods search it from the
        /// end.
        /// </summary>
        private List<ViscaResponsePacket> _aggregatePacks = new List<ViscaResponsePacket>();

        public ViscaResponsePacketAggregator(int camera_address)
        {
            _startReceivePacketByte = (byte)((camera_address + 8) * 16);
        }

        public void Aggregate(byte[] bytes)
        {
            foreach (var b in bytes)
            {
                switch (_aggregateState)
                {
                    case ProcessAggregateState.None:
                        if (b == _startReceivePacketByte || b == 0x90)
                        {
                            _aggregateState = ProcessAggregateState.Read;
                            _aggregatePacks.Add(new ViscaResponsePacket());
                            _aggregatePacks[_aggregatePacks.Count - 1].AppendByte(b);
                        }

                        break;
                    case ProcessAggregateState.Read:
                        var last_packet = _aggregatePacks[_aggregatePacks.Count - 1];
                        last_packet.AppendByte(b);

                        if (b == 0xFF)
                        {
                            _aggregateState = ProcessAggregateState.None;


                            var cmd = (byte)(last_packet.Bytes[1] & 0xF0);

                            switch (cmd)
                            {
                                case 0x40:
                                    _aggregatePacks[_aggregatePacks.Count - 1].CommandState = ViscaCommandState.Accepted;
                                    break;
                                case 0x50:
                                    _aggregatePacks[_aggregatePacks.Count - 1].CommandState = ViscaCommandState.Completed;
                                    break;
                                case 0x60:
                                    // Unlike the static Aggregate, this only marks errors and
                                    // never throws; callers read them through GetLastError.
                                    _aggregatePacks[_aggregatePacks.Count - 1].CommandState = ViscaCommandState.Error;
                                    break;
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Drops every packet, including a half-read one, so later GetLast calls see only bytes
        /// aggregated after this call.
        /// </summary>
        public void Clear()
        {
            _aggregatePacks = new List<ViscaResponsePacket>();
            _aggregateState = ProcessAggregateState.None;
        }

        /// <summary>
        /// Returns null when no packet in that state has been seen; the same holds for
        /// GetLastCompleted and GetLastError.
        /// </summary>
        public ViscaResponsePacket GetLastAccepted()
        {
            return _aggregatePacks.LastOrDefault(x => x.CommandState == ViscaCommandState.Accepted);
        }

        public ViscaResponsePacket GetLastCompleted()
        {
            return _aggregatePacks.LastOrDefault(x => x.CommandState == ViscaCommandState.Completed);
        }

        public ViscaResponsePacket GetLastError()
        {
            return _aggregatePacks.LastOrDefault(x => x.CommandState == ViscaCommandState.Error);
        }
    }
}
