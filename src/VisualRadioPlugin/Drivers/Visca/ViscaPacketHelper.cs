/*
 * Builds an unaddressed ViscaPacket for each camera operation. Every builder passes a message type
 * (command or inquiry) and a category to the constructor, which stores both as the first two
 * bytes. It then appends a command byte and, for commands, any payload, while inquiry builders
 * stop after the command byte. The Command property is only a label used by ToFormatString and
 * does not always equal the appended byte, as in the zoom and focus speed builders. The caller
 * must run ViscaPacket.Prepare afterwards to add the address and terminator.
 */
using System;


namespace VisualRadioPlugin.Drivers.Visca
{
    public static class ViscaPacketHelper
    {
        /// <summary>
        /// Renders bytes as space-separated uppercase hex pairs, so {0x81, 0x01, 0xFF} becomes "81
        /// 01 FF"; an empty array gives an empty string.
        /// </summary>
        public static string ToFormatBytesString(this byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", " ") ?? "";
        }

        /// <summary>
        /// Yields four bytes: command type, camera category, the power byte and an on/off flag; any
        /// mode other than CameraPowerMode.On sends the off value.
        /// </summary>
        public static ViscaPacket PreparePowerPacket(CameraPowerMode power)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_POWER);
            packet.AppendByte(VISCA_COMMANDS.VISCA_POWER);

            // Add Payload.
            packet.AppendByte(power == CameraPowerMode.On ? VISCA_DEFINITIONS.VISCA_ON : VISCA_DEFINITIONS.VISCA_OFF);

            return packet;
        }

        /// <summary>
        /// Same layout as the power command but marked as an inquiry and with no flag byte, so only
        /// three bytes exist before Prepare.
        /// </summary>
        public static ViscaPacket PrepareGetPowerPacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_POWER);
            packet.AppendByte(VISCA_COMMANDS.VISCA_POWER);

            /* There is no payload. */

            return packet;
        }

        /// <summary>
        /// The only builder here using the interface category; otherwise it follows the three-byte
        /// inquiry layout.
        /// </summary>
        public static ViscaPacket PrepareCameraInfoPacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_INTERFACE, VISCA_COMMANDS.VISCA_DEVICE_INFO);
            packet.AppendByte(VISCA_COMMANDS.VISCA_DEVICE_INFO);

            /* There is no payload. */

            return packet;
        }

        /// <summary>
        /// Resets the iris with a two-byte tail: the iris command byte followed by the shared reset
        /// definition.
        /// </summary>
        public static ViscaPacket PrepareIrisResetPacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_IRIS);
            packet.AppendByte(VISCA_COMMANDS.VISCA_IRIS);
            packet.AppendByte(VISCA_DEFINITIONS.VISCA_RESET);

            return packet;
        }

        /// <summary>
        /// Mirrors the iris reset but with the aperture command byte.
        /// </summary>
        public static ViscaPacket PrepareApertureResetPacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_APERTURE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_APERTURE);
            packet.AppendByte(VISCA_DEFINITIONS.VISCA_RESET);

            return packet;
        }

        /// <summary>
        /// The packet is labelled with the aperture command, but the appended byte is the aperture
        /// value command, followed by four nibble bytes.
        /// </summary>
        public static ViscaPacket PrepareApertureValuePacket(int aperture)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_APERTURE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_APERTURE_VALUE);
            // Splits the low 16 bits into four bytes of one nibble each, most significant first:
            // 0x1234 becomes 01 02 03 04, and higher bits are dropped, so 0x12345 encodes as 02 03
            // 04 05.
            packet.AppendByte((byte)((aperture & 0xF000) >> 12));
            packet.AppendByte((byte)((aperture & 0xF00) >> 8));
            packet.AppendByte((byte)((aperture & 0xF0) >> 4));
            packet.AppendByte((byte)((aperture & 0xF) >> 0));

            return packet;
        }

        /// <summary>
        /// Asks for the value set by PrepareApertureValuePacket, using the same command byte.
        /// </summary>
        public static ViscaPacket PrepareGetApertureValuePacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_APERTURE_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_APERTURE_VALUE);

            /* There is no payload. */

            return packet;
        }

        /// <summary>
        /// Inquiry in the pan-tilter category; only the command byte is appended.
        /// </summary>
        public static ViscaPacket PrepareGetPanTiltMaxSpeedPacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_PAN_TILTER, VISCA_COMMANDS.VISCA_PT_MAXSPEED_INQ);
            packet.AppendByte(VISCA_COMMANDS.VISCA_PT_MAXSPEED_INQ);

            /* There is no payload. */

            return packet;
        }

        /// <summary>
        /// Home returns right after its command byte, with no speed or direction bytes; every other
        /// move type gets the drive byte, pan speed, tilt speed, then a horizontal byte and a
        /// vertical byte.
        /// </summary>
        public static ViscaPacket PrepareMovePacket(CameraMoveType move_type, int pan_speed, int tilt_speed)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_PAN_TILTER, move_type == CameraMoveType.Home ? VISCA_COMMANDS.VISCA_PT_HOME : VISCA_COMMANDS.VISCA_PT_DRIVE);
            if (move_type == CameraMoveType.Home)
            {
                packet.AppendByte(VISCA_COMMANDS.VISCA_PT_HOME);
                return packet;
            }
            else
            {
                packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE);
                // Casting to byte keeps the low eight bits, so a speed of 300 becomes 44; values
                // are not clamped here.
                packet.AppendByte((byte)pan_speed);
                packet.AppendByte((byte)tilt_speed);
            }

            // Each direction pairs one axis moving with the other stopped, and Stop halts both; a
            // move type matching no case gets no direction bytes, leaving a five-byte packet.
            switch (move_type)
            {
                case CameraMoveType.Up:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE_HORIZ_STOP);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE_VERT_UP);
                    break;

                case CameraMoveType.Down:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE_HORIZ_STOP);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE_VERT_DOWN);
                    break;

                case CameraMoveType.Left:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE_HORIZ_LEFT);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE_VERT_STOP);
                    break;

                case CameraMoveType.Right:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE_HORIZ_RIGHT);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE_VERT_STOP);
                    break;

                case CameraMoveType.Stop:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE_HORIZ_STOP);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_PT_DRIVE_VERT_STOP);
                    break;
            }

            return packet;
        }

        /// <summary>
        /// Speeds take one byte each and positions four nibble bytes each, pan first then tilt, so
        /// eleven bytes follow the category.
        /// </summary>
        public static ViscaPacket PrepareSetPanTiltPacket(int pan_speed, int tilt_speed, int pan_position, int tilt_position)
        {
            ViscaPacket packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_PAN_TILTER, VISCA_COMMANDS.VISCA_PT_ABSOLUTE_POSITION);
            // Casting to uint keeps the two's-complement bits, so a position of -1 encodes as 0F
            // 0F 0F 0F, the same as 0xFFFF.
            uint convert_to_u32_pan = (uint)pan_position;
            uint convert_to_u32_tilt = (uint)tilt_position;
            packet.AppendByte(VISCA_COMMANDS.VISCA_PT_ABSOLUTE_POSITION);
            packet.AppendByte((byte)pan_speed);
            packet.AppendByte((byte)tilt_speed);
            packet.AppendByte((byte)((convert_to_u32_pan & 0xF000) >> 12));   // pan
            packet.AppendByte((byte)((convert_to_u32_pan & 0xF00) >> 8));    // pan
            packet.AppendByte((byte)((convert_to_u32_pan & 0xF0) >> 4));   // pan
            packet.AppendByte((byte)((convert_to_u32_pan & 0xF) >> 0));  // pan
            packet.AppendByte((byte)((convert_to_u32_tilt & 0xF000) >> 12));  // tilt
            packet.AppendByte((byte)((convert_to_u32_tilt & 0xF00) >> 8));   // tilt
            packet.AppendByte((byte)((convert_to_u32_tilt & 0xF0) >> 4));  // tilt
            packet.AppendByte((byte)((convert_to_u32_tilt & 0xF) >> 0));   // tilt

            return packet;
        }

        /// <summary>
        /// Inquires for the current pan-tilt position with only the command byte.
        /// </summary>
        public static ViscaPacket PrepareGetPanTiltPacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_PAN_TILTER, VISCA_COMMANDS.VISCA_PT_POSITION_INQ);
            packet.AppendByte(VISCA_COMMANDS.VISCA_PT_POSITION_INQ);

            /* There is no payload. */

            return packet;
        }

        /// <summary>
        /// The label is the wide-speed constant, but the bytes are the zoom command byte followed
        /// by the wide-speed constant OR'd with the speed.
        /// </summary>
        public static ViscaPacket PrepareZoomWideSpeedPacket(int speed)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_ZOOM_WIDE_SPEED);
            packet.AppendByte(VISCA_COMMANDS.VISCA_ZOOM);
            // Only the low three bits of speed survive the mask, so speed 10 sends 2 and the
            // usable range is 0 to 7.
            packet.AppendByte((byte)(VISCA_COMMANDS.VISCA_ZOOM_WIDE_SPEED | (speed & 0x07)));

            return packet;
        }

        /// <summary>
        /// Same shape as the wide-speed builder with the tele-speed constant; speed is likewise
        /// masked to 0 to 7.
        /// </summary>
        public static ViscaPacket PrepareZoomTeleSpeedPacket(int speed)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_ZOOM_TELE_SPEED);
            packet.AppendByte(VISCA_COMMANDS.VISCA_ZOOM);
            packet.AppendByte((byte)(VISCA_COMMANDS.VISCA_ZOOM_TELE_SPEED | (speed & 0x07)));

            return packet;
        }

        /// <summary>
        /// Sends the zoom byte and then the stop byte with no speed, halting motion started by
        /// either speed builder.
        /// </summary>
        public static ViscaPacket PrepareZoomStopPacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_ZOOM_STOP);
            packet.AppendByte(VISCA_COMMANDS.VISCA_ZOOM);
            packet.AppendByte(VISCA_COMMANDS.VISCA_ZOOM_STOP);

            return packet;
        }

        /// <summary>
        /// Direct zoom position as four nibble bytes, encoded like the aperture value.
        /// </summary>
        public static ViscaPacket PrepareZoomValuePacket(int zoom)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_ZOOM_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_ZOOM_VALUE);
            packet.AppendByte((byte)((zoom & 0xF000) >> 12));
            packet.AppendByte((byte)((zoom & 0xF00) >> 8));
            packet.AppendByte((byte)((zoom & 0xF0) >> 4));
            packet.AppendByte((byte)((zoom & 0xF) >> 0));

            return packet;
        }

        /// <summary>
        /// Inquiry for the zoom position, using the same command byte as the setter.
        /// </summary>
        public static ViscaPacket PrepareGetZoomValuePacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_ZOOM_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_ZOOM_VALUE);

            /* There is no payload. */

            return packet;
        }

        // Focus Packet Packaging

        public static ViscaPacket PrepareFocusModePacket(bool set_auto_mode)
        {
            // Appends the focus mode byte, then the auto-on byte when set_auto_mode is true and
            // the auto-off byte otherwise.
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_FOCUS_MODE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_FOCUS_MODE);
            packet.AppendByte(set_auto_mode ? VISCA_COMMANDS.VISCA_FOCUS_AUTO_ON : VISCA_COMMANDS.VISCA_FOCUS_AUTO_OFF);

            return packet;
        }

        public static ViscaPacket PrepareGetFocusModePacket()
        {
            // Reads back the focus mode with the same command byte used to set it.
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_FOCUS_MODE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_FOCUS_MODE);

            /* There is no payload. */

            return packet;
        }

        /// <summary>
        /// As with zoom, the label and the appended bytes differ: the focus command byte comes
        /// first, then the far-speed constant OR'd with the speed masked to 0 to 7.
        /// </summary>
        public static ViscaPacket PrepareFocusFarSpeedPacket(int speed)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_FOCUS_FAR_SPEED);
            packet.AppendByte(VISCA_COMMANDS.VISCA_FOCUS);
            packet.AppendByte((byte)(VISCA_COMMANDS.VISCA_FOCUS_FAR_SPEED | (speed & 0x07)));

            return packet;
        }

        /// <summary>
        /// Near-direction twin of the far-speed builder; speed 8 masks to 0.
        /// </summary>
        public static ViscaPacket PrepareFocusNearSpeedPacket(int speed)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_FOCUS_NEAR_SPEED);
            packet.AppendByte(VISCA_COMMANDS.VISCA_FOCUS);
            packet.AppendByte((byte)(VISCA_COMMANDS.VISCA_FOCUS_NEAR_SPEED | (speed & 0x07)));

            return packet;
        }

        /// <summary>
        /// Sends the focus byte and then the stop byte, ending either continuous focus drive.
        /// </summary>
        public static ViscaPacket PrepareFocusStopPacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_FOCUS_STOP);
            packet.AppendByte(VISCA_COMMANDS.VISCA_FOCUS);
            packet.AppendByte(VISCA_COMMANDS.VISCA_FOCUS_STOP);

            return packet;
        }

        /// <summary>
        /// Manual focus position as four nibble bytes, most significant first, so 0x0A5F becomes 00
        /// 0A 05 0F.
        /// </summary>
        public static ViscaPacket PrepareFocusValuePacket(int focus)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_FOCUS_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_FOCUS_VALUE);
            packet.AppendByte((byte)((focus & 0xF000) >> 12));
            packet.AppendByte((byte)((focus & 0xF00) >> 8));
            packet.AppendByte((byte)((focus & 0xF0) >> 4));
            packet.AppendByte((byte)((focus & 0xF) >> 0));

            return packet;
        }

        public static ViscaPacket PrepareGetFocusValuePacket()
        {
            // Inquiry for the focus position.
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_FOCUS_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_FOCUS_VALUE);

            /* There is no payload. */

            return packet;
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Exposure Related Packet Preparation
        /// </summary>

        public static ViscaPacket PrepareGetStateModePacket()
        {
            // Asks for the exposure mode, sharing the auto-exposure command byte with
            // PrepareExposureModePacket.
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_AUTO_EXP);
            packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP);

            /* There is no payload. */

            return packet;
        }

        public static ViscaPacket PrepareExposureModePacket(CameraExposureMode exposureMode)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_AUTO_EXP);

            // Every case appends the auto-exposure byte followed by a mode byte; a mode outside
            // the four cases leaves only the type and category bytes.
            switch (exposureMode)
            {
                case CameraExposureMode.Auto:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP_FULL_AUTO);
                    break;

                case CameraExposureMode.Manual:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP_MANUAL);
                    break;

                case CameraExposureMode.IrisPriority:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP_IRIS_PRIORITY);
                    break;

                case CameraExposureMode.ShutterPriority:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP_SHUTTER_PRIORITY);
                    break;
            }

            return packet;
        }

        public static ViscaPacket PrepareIrisPacket(CameraIrisType irisType)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_IRIS);

            // Auto and Manual produce the same bytes as the matching exposure-mode cases despite
            // the iris label, while Up and Down step the iris with the shared direction
            // definitions; unmatched values leave only type and category.
            switch (irisType)
            {
                case CameraIrisType.Auto:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP_FULL_AUTO);
                    break;

                case CameraIrisType.Manual:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP);
                    packet.AppendByte(VISCA_COMMANDS.VISCA_AUTO_EXP_MANUAL);
                    break;

                case CameraIrisType.Up:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_IRIS);
                    packet.AppendByte(VISCA_DEFINITIONS.VISCA_UP);
                    break;

                case CameraIrisType.Down:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_IRIS);
                    packet.AppendByte(VISCA_DEFINITIONS.VISCA_DOWN);
                    break;
            }

            return packet;
        }

        /// <summary>
        /// Sets the iris position as four nibble bytes; values are not clamped, so only the low 16
        /// bits are encoded.
        /// </summary>
        public static ViscaPacket PrepareIrisValuePacket(int iris)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_IRIS_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_IRIS_VALUE);
            packet.AppendByte((byte)((iris & 0xF000) >> 12));
            packet.AppendByte((byte)((iris & 0xF00) >> 8));
            packet.AppendByte((byte)((iris & 0xF0) >> 4));
            packet.AppendByte((byte)((iris & 0xF) >> 0));

            return packet;
        }

        /// <summary>
        /// Inquiry for the iris position.
        /// </summary>
        public static ViscaPacket PrepareGetIrisValuePacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_IRIS_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_IRIS_VALUE);

            /* There is no payload. */

            return packet;
        }

        public static ViscaPacket PrepareShutterPacket(CameraShutterType shutterType)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_SHUTTER);
            
            // Only Up and Down are handled; other shutter types return a packet with just the type
            // and category bytes.
            switch (shutterType)
            {
                case CameraShutterType.Up:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_SHUTTER);
                    packet.AppendByte(VISCA_DEFINITIONS.VISCA_UP);
                    break;

                case CameraShutterType.Down:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_SHUTTER);
                    packet.AppendByte(VISCA_DEFINITIONS.VISCA_DOWN);
                    break;
            }
            return packet;
        }

        /// <summary>
        /// Inquiry for the shutter position.
        /// </summary>
        public static ViscaPacket PrepareGetShutterValuePacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_SHUTTER_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_SHUTTER_VALUE);

            /* There is no payload. */

            return packet;
        }

        /// <summary>
        /// Encodes the shutter like the other value setters, so 0x0015 becomes 00 00 01 05.
        /// </summary>
        public static ViscaPacket PrepareShutterValuePacket(int shutter)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_SHUTTER_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_SHUTTER_VALUE);
            packet.AppendByte((byte)((shutter & 0xF000) >> 12));
            packet.AppendByte((byte)((shutter & 0xF00) >> 8));
            packet.AppendByte((byte)((shutter & 0xF0) >> 4));
            packet.AppendByte((byte)((shutter & 0xF) >> 0));

            return packet;
        }

        public static ViscaPacket PrepareGainPacket(CameraGainType gainType)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_GAIN);

            // Steps gain up or down; other gain types add no bytes after the category.
            switch (gainType)
            {
                case CameraGainType.Up:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_GAIN);
                    packet.AppendByte(VISCA_DEFINITIONS.VISCA_UP);
                    break;

                case CameraGainType.Down:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_GAIN);
                    packet.AppendByte(VISCA_DEFINITIONS.VISCA_DOWN);
                    break;
            }
            return packet;
        }

        /// <summary>
        /// Inquiry for the gain position.
        /// </summary>
        public static ViscaPacket PrepareGetGainValuePacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_GAIN_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_GAIN_VALUE);

            /* There is no payload. */

            return packet;
        }

        /// <summary>
        /// Gain setter with the same four-nibble layout; 0xFF gives 00 00 0F 0F.
        /// </summary>
        public static ViscaPacket PrepareGainValuePacket(int gain)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_GAIN_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_GAIN_VALUE);
            packet.AppendByte((byte)((gain & 0xF000) >> 12));
            packet.AppendByte((byte)((gain & 0xF00) >> 8));
            packet.AppendByte((byte)((gain & 0xF0) >> 4));
            packet.AppendByte((byte)((gain & 0xF) >> 0));

            return packet;
        }

        // White Balance Packet Packaging

        public static ViscaPacket PrepareWhiteBalanceModePacket(CameraWhiteBalanceType wb_type)
        {
            // The white-balance byte is appended for every type, so an unmatched type yields a
            // three-byte packet with no mode byte.
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_WB);
            packet.AppendByte(VISCA_COMMANDS.VISCA_WB);

            switch (wb_type)
            {
                case CameraWhiteBalanceType.Auto:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_WB_AUTO);
                    break;

                case CameraWhiteBalanceType.Indoor:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_WB_INDOOR);
                    break;

                case CameraWhiteBalanceType.Outdoor:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_WB_OUTDOOR);
                    break;

                case CameraWhiteBalanceType.Manual:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_WB_MANUAL);
                    break;

                case CameraWhiteBalanceType.ColorTemperature:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_WB_COLOR_TEMP);
                    break;
            }

            return packet;
        }

        /// <summary>
        /// Inquiry for the white-balance mode.
        /// </summary>
        public static ViscaPacket PrepareGetWhiteBalanceModePacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_WB);
            packet.AppendByte(VISCA_COMMANDS.VISCA_WB);

            /* There is no payload. */

            return packet;
        }

        /// <summary>
        /// Blue gain as four nibble bytes, in the same layout as the red gain builder below.
        /// </summary>
        public static ViscaPacket PrepareBlueGainValuePacket(int value)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_BGAIN_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_BGAIN_VALUE);
            packet.AppendByte((byte)((value & 0xF000) >> 12));
            packet.AppendByte((byte)((value & 0xF00) >> 8));
            packet.AppendByte((byte)((value & 0xF0) >> 4));
            packet.AppendByte((byte)((value & 0xF) >> 0));

            return packet;
        }

        /// <summary>
        /// Red gain setter, identical to the blue one apart from its command byte.
        /// </summary>
        public static ViscaPacket PrepareRedGainValuePacket(int value)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_RGAIN_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_RGAIN_VALUE);
            packet.AppendByte((byte)((value & 0xF000) >> 12));
            packet.AppendByte((byte)((value & 0xF00) >> 8));
            packet.AppendByte((byte)((value & 0xF0) >> 4));
            packet.AppendByte((byte)((value & 0xF) >> 0));

            return packet;
        }

        /// <summary>
        /// Inquiry for blue gain.
        /// </summary>
        public static ViscaPacket PrepareGetBlueGainValuePacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_BGAIN_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_BGAIN_VALUE);

            /* There is no payload. */
            return packet;
        }

        /// <summary>
        /// Inquiry for red gain.
        /// </summary>
        public static ViscaPacket PrepareGetRedGainValuePacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_RGAIN_VALUE);
            packet.AppendByte(VISCA_COMMANDS.VISCA_RGAIN_VALUE);

            /* There is no payload. */
            return packet;
        }

        public static ViscaPacket PrepareColorTempPacket(CameraWhiteBalanceType wbType)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_WB_COLOR_TEMP);

            // Only High and Low are handled, each mapped to the shared up or down definition after
            // the colour-temperature byte; every other white-balance type, Auto included, returns
            // only type and category.
            switch (wbType)
            {
                case CameraWhiteBalanceType.High:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_WB_COLOR_TEMP);
                    packet.AppendByte(VISCA_DEFINITIONS.VISCA_UP);
                    break;

                case CameraWhiteBalanceType.Low:
                    packet.AppendByte(VISCA_COMMANDS.VISCA_WB_COLOR_TEMP);
                    packet.AppendByte(VISCA_DEFINITIONS.VISCA_DOWN);
                    break;
            }
            return packet;
        }

        /// <summary>
        /// Inquiry for the colour temperature, using the same byte as the step and value builders.
        /// </summary>
        public static ViscaPacket PrepareGetColorTempValuePacket()
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_INQUIRY, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_WB_COLOR_TEMP);
            packet.AppendByte(VISCA_COMMANDS.VISCA_WB_COLOR_TEMP);

            /* There is no payload. */

            return packet;
        }

        /// <summary>
        /// Unlike the other value setters, only two nibble bytes are sent, so just the low eight
        /// bits count: 0x20 becomes 02 00, and 0x120 also becomes 02 00.
        /// </summary>
        public static ViscaPacket PrepareColorTempValuePacket(int color_temp)
        {
            var packet = new ViscaPacket(VISCA_FORMATTING.VISCA_COMMAND, VISCA_FORMATTING.VISCA_CATEGORY_CAMERA1, VISCA_COMMANDS.VISCA_WB_COLOR_TEMP);
            packet.AppendByte(VISCA_COMMANDS.VISCA_WB_COLOR_TEMP);
            packet.AppendByte((byte)((color_temp & 0xF0) >> 4));
            packet.AppendByte((byte)((color_temp & 0xF) >> 0));

            return packet;
        }
    }
}
