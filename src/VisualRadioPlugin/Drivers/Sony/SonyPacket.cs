using System;
using System.Collections.Generic;
using System.Linq;

using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.Sony {
    /// <summary>
    /// Representing VISCA-like control data packet between Sony cameras and control unit.<para/>
    /// There are five payload types for the message.<para/>
    /// 1. Control Command Packet<para/>
    /// 2. Control Reply Packet<para/>
    /// 3. Visca Command Packet*<para/>
    /// 4. Visca Inquiry Packet*<para/>
    /// 5. Visca Reply Packet*<para/>
    /// * Data format is same as Visca data format.<para/>
    /// For detailed information, refer to section 1.7 Command set - Messaging in VISCA
    /// command specification (https://static.sony.net/pro/upload/2020/06/VISCA_over_IP.pdf).
    /// </summary>
    public class SonyPacket {
        // -------------------------------------------------------------------------
        // Functions

        /// <summary>
        /// Return Sony reset packet.
        /// </summary>
        public static SonyPacket BuildResetPacket() {
            // Header of type 02 00, length 00 01, sequence 0, followed by one payload byte; the
            // length field matches that single byte.
            return new SonyPacket() {
                Bytes = {
                    0x02, // Payload type: control
                    0x00, // Payload type: command
                    0x00, // Payload length
                    0x01,
                    0x00, // Sequence number
                    0x00,
                    0x00,
                    0x00,
                    0x01, // Reset
                },
            };
        }

        /// <summary>
        /// Initializes Sony packet from Visca packet and sequence number.
        /// <exception cref="ArgumentOutOfRangeException"/>
        /// </summary>
        /// <param name="visca_packet">Visca packet.</param>
        /// <param name="sequence_number">Sequence number.</param>
        public SonyPacket(ViscaPacket visca_packet, uint sequence_number) {
            SequenceNumber = sequence_number;

            switch (visca_packet.ViscaType) {
                case VISCA_FORMATTING.VISCA_COMMAND:
                    // Header type by payload: 01 00 for commands, 01 10 for inquiries, and 01 20
                    // for inquiries in the interface category. SonyResponsePacketAggregator parses
                    // 01 20 as ViscaDeviceSettingCommand.
                    Bytes.Add(0x01);
                    Bytes.Add(0x00);
                    break;

                case VISCA_FORMATTING.VISCA_INQUIRY:
                    if (visca_packet.ViscaCategory == VISCA_FORMATTING.VISCA_CATEGORY_INTERFACE) {
                        Bytes.Add(0x01);
                        Bytes.Add(0x20);
                    }
                    else {
                        Bytes.Add(0x01);
                        Bytes.Add(0x10);
                    }

                    break;

                default:
                    // Replies and other VISCA types cannot be wrapped; the exception is thrown
                    // before any length is written.
                    throw new ArgumentOutOfRangeException("ViscaType", visca_packet.ViscaType, "Not supported type");
            }

            // Packet size
            int len = visca_packet.Bytes.Count;
            // An 8-byte header plus at most 16 payload bytes stays within MAX_MESSAGE_BUFFER_SIZE
            // of 24.
            if (len > 16) {
                throw new ArgumentOutOfRangeException("Count", visca_packet.Bytes.Count, "Too large payload");
            }

            // Length and sequence number are written big-endian: a 7-byte payload gives 00 07, and
            // sequence 258 gives 00 00 01 02. Because of the check above, the high length byte is
            // always 0.
            Bytes.Add((byte)((len & 0xFF00u) >> 8));
            Bytes.Add((byte)(len & 0xFF));

            // Sequence number
            Bytes.Add((byte)((sequence_number & 0xFF000000u) >> 24));
            Bytes.Add((byte)((sequence_number & 0x00FF0000u) >> 16));
            Bytes.Add((byte)((sequence_number & 0x0000FF00u) >> 8));
            Bytes.Add((byte)((sequence_number & 0x000000FFu) >> 0));

            // Payload
            Bytes.AddRange(visca_packet.Bytes);
        }

        // -------------------------------------------------------------------------
        // Params

        public const int CAMERA_ADDRESS = 1;
        /// <summary>
        /// 8-byte header plus up to 16 payload bytes; also the receive buffer size in SocketClient.
        /// </summary>
        public const int MAX_MESSAGE_BUFFER_SIZE = 24;

        public uint SequenceNumber { get; }
        public List<byte> Bytes { get; } = new List<byte>();
        // -------------------------------------------------------------------------
        // Misc

        private SonyPacket() { }
    }
}
