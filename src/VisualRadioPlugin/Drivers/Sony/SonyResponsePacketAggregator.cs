using System.Collections.Generic;
using System.Linq;

using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.Sony {
    /// <summary>
    /// As for wrapping packet at Sony format, we need to parse the data packet off and doing some padding.<para/>
    /// 1. FF 11 00 09 00 00 00 03 [41 B0 D1 42 AA 60 FF] Payload 7 bytes<para/>
    /// 2. FF 11 FF 00 00 00 00 02 [FF] Payload 1 byte<para/>
    /// 3. FF 11 00 03 00 00 00 02 [D0 00 01 FF] Packet type 0xFF<para/>
    /// 4. FF 11 FF 00 00 00 00 60405424 [30 50 FF] Payload 3 bytes<para/>
    /// 5. FF 11 FF 00 00 00 00 6041DED7 [49 04 06 03 FF] Payload 5 bytes
    /// 6. FF 02 00 01 00 00 00 01 [01] Connectivity Confirmation message
    /// 7. FF 02 00 01 00 00 00 02 [0F 01] Control error (Sequence)
    /// 8. FF 11 01 01 00 00 00 01 [51 90 FF] Visca message
    /// 9. FF 11 02 05 00 00 00 01 [61 41 00 00 03] Visca message
    /// 
    /// Basically, the camera sends some kind of control packet without payload.
    /// And then camera sends packet with payload (type 6).
    /// The Camera sends multiple packets within one action. In the example #5, it returns 5 bytes which are 
    /// separated into different two packets (#4 and #5).
    /// </summary>
    public class SonyResponsePacketAggregator {
        // -------------------------------------------------------------------------
        // Functions

        /// <summary>
        /// Handle aggregated package from camera.<para/>
        /// Now supports these cases. For data is a collection one of [1,2,5,6,7,8] packets.
        /// </summary>
        /// <param name="data"></param>
        public void Aggregate(byte[] data) {
            // Only the inner VISCA aggregator is reset per call. Packets stored in earlier calls
            // stay in _aggregatePacks until Clear, and the Get methods return the most recent
            // match.
            _viscaResponsePacketAggregator.Clear();
            // Only one of 5|6|7|8 packet, and maybe first bytes have not been arrived (only one packet is allowed)
            if ((data.Length < 9) || (data.Length > SonyPacket.MAX_MESSAGE_BUFFER_SIZE)) {
                // Fewer than 9 bytes cannot hold the 8-byte header plus one payload byte, and more
                // than 24 exceeds one packet. Such chunks are dropped and nothing is buffered for
                // a later call.
                return;
            }

            // Only control packets and VISCA replies are stored; commands, inquiries,
            // device-setting and Undefined types return at the end without being stored.
            var packet = new SonyResponsePacket {
                PayloadType = ParsePayloadType(data),
            };
            // The length field in bytes 2-3 is not read; every byte after the 8-byte header counts
            // as payload.
            packet.BytesPayload.AddRange(data.Skip(8));

            // Payload command state NETWORK_CHANGED or the camera is powered on.
            if (packet.PayloadType == SonyPayloadType.ControlCommand ||
                packet.PayloadType == SonyPayloadType.ControlReply) {
                // Control packets are stored as they are, with no sequence number parsed.
                _aggregatePacks.Add(packet);
                return;
            }
            // Visca completed/Error/Accepted
            if (packet.PayloadType == SonyPayloadType.ViscaReplay) {
                // Big-endian read of bytes 4-7; for example, 00 00 00 03 gives 3.
                packet.SequenceNumber = (((uint)data[4] << 0x18) + ((uint)data[5] << 0x10) + ((uint)data[6] << 0x8) + data[7]);

                _viscaResponsePacketAggregator.Aggregate(packet.BytesPayload.ToArray());
                // When one chunk yields several states, error takes precedence over accepted, and
                // accepted over completed.
                packet.ViscaPayload = _viscaResponsePacketAggregator.GetLastError()
                                    ?? _viscaResponsePacketAggregator.GetLastAccepted()
                                    ?? _viscaResponsePacketAggregator.GetLastCompleted();
                // Only ack for completed and error command.
                if (packet.ViscaPayload != null) {
                    // An accepted reply is also stored, but no getter here selects it.
                    _aggregatePacks.Add(packet);
                }
                return;
            }
        }

        /// <summary>
        /// Empties only the stored packets; the inner VISCA aggregator is reset by each Aggregate
        /// call instead.
        /// </summary>
        public void Clear() {
            _aggregatePacks = new List<SonyResponsePacket>();
        }

        public SonyResponsePacket GetLastControlCommandOrDefault()
            => _aggregatePacks.LastOrDefault(x => x.PayloadType == SonyPayloadType.ControlCommand);
        public SonyResponsePacket GetLastControlReplyOrDefault()
            => _aggregatePacks.LastOrDefault(x => x.PayloadType == SonyPayloadType.ControlReply);

        public SonyResponsePacket GetLastViscaCompletedOrDefault()
            => _aggregatePacks.LastOrDefault(x => x.PayloadType == SonyPayloadType.ViscaReplay &&
                                                  x.ViscaPayload?.CommandState == ViscaCommandState.Completed);

        public SonyResponsePacket GetLastViscaErrorOrDefault()
            => _aggregatePacks.LastOrDefault(x => x.PayloadType == SonyPayloadType.ViscaReplay &&
                                                  x.ViscaPayload?.CommandState == ViscaCommandState.Error);

        // -------------------------------------------------------------------------
        // Misc

        private static SonyPayloadType ParsePayloadType(byte[] data) {
            // Any unlisted combination of the first two bytes stays Undefined, which Aggregate
            // ignores. For example, 01 11 gives ViscaReplay and 02 01 gives ControlReply.
            var type = SonyPayloadType.Undefined;
            switch (data[0]) {
                case 0x01:
                    switch (data[1]) {
                        case 0x00:
                            type = SonyPayloadType.ViscaCommand;
                            break;
                        case 0x10:
                            type = SonyPayloadType.ViscaInquiry;
                            break;
                        case 0x11:
                            type = SonyPayloadType.ViscaReplay;
                            break;
                        case 0x20:
                            type = SonyPayloadType.ViscaDeviceSettingCommand;
                            break;
                    }
                    break;
                case 0x02:
                    switch (data[1]) {
                        case 0x00:
                            type = SonyPayloadType.ControlCommand;
                            break;
                        case 0x01:
                            type = SonyPayloadType.ControlReply;
                            break;
                    }
                    break;
            }

            return type;
        }

        private readonly ViscaResponsePacketAggregator _viscaResponsePacketAggregator = new ViscaResponsePacketAggregator(SonyPacket.CAMERA_ADDRESS);
        private List<SonyResponsePacket> _aggregatePacks = new List<SonyResponsePacket>();
    }
}
