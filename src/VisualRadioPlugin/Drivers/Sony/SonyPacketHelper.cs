/*
 * Builds the VISCA absolute pan/tilt command for Sony cameras. The speeds go in as single bytes
 * and the positions one nibble per byte, the reverse of SonyCameraDriver.GetPanTiltPosition.
 */
using System;
using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.Sony
{
    public static class SonyPacketHelper
    {
        public static ViscaPacket PrepareSetPanTiltPacket(int pan_speed, int tilt_speed, int pan_position, int tilt_position)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_PAN_TILTER, VISCA_COMMANDS.VISCA_PT_ABSOLUTE_POSITION);
            UInt32 temp_pan = (UInt32)pan_position, temp_tilt = (UInt32)tilt_position;

            packet.AppendByte(VISCA_COMMANDS.VISCA_PT_ABSOLUTE_POSITION);

            packet.AppendByte((byte)pan_speed);
            packet.AppendByte((byte)tilt_speed);

            // Pan takes five nibbles and tilt four, so pan 0x01234 is sent as 00 01 02 03 04.
            // Higher bits are dropped, and a negative position keeps its low two's-complement
            // bits.
            packet.AppendByte((byte)( (temp_pan & 0xf0000) >> 16 ));
            packet.AppendByte((byte)( (temp_pan & 0x0f000) >> 12 ));
            packet.AppendByte((byte)( (temp_pan & 0x00f00) >> 8  ));
            packet.AppendByte((byte)( (temp_pan & 0x000f0) >> 4  ));
            packet.AppendByte((byte)(temp_pan & 0x0000f));

            packet.AppendByte((byte)( (temp_tilt & 0x0f000) >> 12 ));
            packet.AppendByte((byte)( (temp_tilt & 0x00f00) >> 8  ));
            packet.AppendByte((byte)( (temp_tilt & 0x000f0) >> 4  ));
            packet.AppendByte((byte)(temp_tilt & 0x0000f));

            return packet;
        }

    }
}
