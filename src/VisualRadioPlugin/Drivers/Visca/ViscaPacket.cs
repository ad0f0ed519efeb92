/*
 * Holds the byte list of one VISCA message: the constructor seeds the type and category bytes, the
 * builders append a command byte and payload, and Prepare wraps the result with an address byte
 * and a terminator.
 */
using System.Collections.Generic;

namespace VisualRadioPlugin.Drivers.Visca
{
    public class ViscaPacket
    {
        public const int MAX_PAYLOAD_BUFFER_SIZE = 16;

        public VISCA_FORMATTING ViscaType { get; }

        public VISCA_FORMATTING ViscaCategory { get; }

        public byte Command { get; }

        public List<byte> Bytes { get; private set; } = new List<byte>();

        public ViscaPacket(
            VISCA_FORMATTING visca_type,
            VISCA_FORMATTING visca_category,
            byte command)
        {
            ViscaType = visca_type;
            ViscaCategory = visca_category;
            Command = command;
            Bytes.Add((byte)visca_type);
            Bytes.Add((byte)visca_category);
        }

        public void AppendByte(byte b)
        {
            Bytes.Add(b);
        }

        public void SetBytes(byte[] bytes)
        {
            Bytes = new List<byte>(bytes);
        }

        /// <summary>
        /// Call once, after all payload is appended; camera address 1 gives a leading 0x81.
        /// </summary>
        public void Prepare(int camera_address)
        {
            // Prepend address.
            Bytes.Insert(0, (byte)(0x80 + camera_address));

            // Append termination byte.
            Bytes.Add((byte)0xFF);
        }

        public string ToFormatString()
        {
            string packet = $"{ViscaType}|{ViscaCategory}|0x{Command:X2}";
            // More than three bytes means there is payload beyond type, category and one command
            // byte, or an address and terminator added by Prepare.
            if (Bytes.Count > 3)
            {
                packet += "(0x" + Bytes.ToArray().ToFormatBytesString() + ")";
            }
            return packet;
        }
    }
}
