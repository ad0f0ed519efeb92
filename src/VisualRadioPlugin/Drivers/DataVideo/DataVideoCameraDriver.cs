using System;
using System.Linq;

using Solrovan.Sys;

using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers.Sony;
using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.DataVideo {
    /// <summary>
    /// Camera driver for DataVideo models.
    /// </summary>
    public sealed class DataVideoCameraDriver : ViscaCameraDriver {
        /// <summary>
        /// Creates and initializes Camera driver for DataVideo cameras.
        /// </summary>
        /// <param name="config">Camera device config.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="request_timeout_ms">Request timeout in milliseconds.</param>
        /// <param name="update_state_timeout">Update state timeout.</param>
        /// <param name="keep_alive_timeout">Keep alive timeout.</param>
        /// <param name="controller">Camera controller.</param>
        public DataVideoCameraDriver(DeviceConfig config, IDebugLog logger, 
            int request_timeout_ms, TimeSpan update_state_timeout, TimeSpan keep_alive_timeout, 
            ICameraController<ViscaPacket, ViscaPacket> controller) 
            : base(config, logger, request_timeout_ms, update_state_timeout, keep_alive_timeout, controller) { }

        /// <summary>
        /// Null replies and replies under 12 bytes give (0, 0) instead of throwing, so a short
        /// reply reads the same as a camera reporting zero on both axes.
        /// </summary>
        protected override Tuple<int, int> GetPanTiltPosition(ViscaPacket result) {
            if ((result == null) || (result.Bytes == null) || (result.Bytes.Count < 12)) {
                return new Tuple<int, int>(0, 0);
            }

            // Only the low nibble of each byte counts. Pan is five nibbles from bytes 2..6 and
            // tilt is four from bytes 7..10; for example, pan nibbles 0,1,2,3,4 give 0x01234 =
            // 4660.
            int pan = ((result.Bytes[2] & 0x0F) << 16) + ((result.Bytes[3] & 0x0F) << 12) + ((result.Bytes[4] & 0x0F) << 8) + ((result.Bytes[5] & 0x0F) << 4) + (result.Bytes[6] & 0x0F);
            int tilt = ((result.Bytes[7] & 0x0F) << 12) + ((result.Bytes[8] & 0x0F) << 8) + ((result.Bytes[9] & 0x0F) << 4) + (result.Bytes[10] & 0x0F);

            return new Tuple<int, int>(pan, tilt);
        }

        /// <summary>
        /// Uses the Sony packet builder, with arguments in the order pan speed, tilt speed, pan
        /// position, tilt position.
        /// </summary>
        protected override ViscaPacket PrepareSetPanTiltPacket(ViscaCameraPreset preset) => SonyPacketHelper.PrepareSetPanTiltPacket(
            preset.PanSpeed,
            preset.TiltSpeed,
            preset.PanPosition,
            preset.TiltPosition
            );

        /// <summary>
        /// Protocol info.
        /// </summary>
        public override string ProtocolInfo => Properties.Resources.DataVideoProtocolInfo;
    }
}
