/*
 * Holds one parsed Sony camera reply: its payload type and bytes after the 8-byte header, plus,
 * for Visca replies, the sequence number and decoded Visca payload.
 */
using System.Collections.Generic;

using CommonUtils.Annotations;

using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.Sony {
    public class SonyResponsePacket {
        public uint? SequenceNumber { get;  set; }

        [CanBeNull]
        public ViscaResponsePacket ViscaPayload { get; set; }

        public SonyPayloadType PayloadType { get; set; }

        public List<byte> BytesPayload { get; } = new List<byte>();
    }
}
