/*
 * Drives Sony cameras on top of the shared VISCA base driver. It adds a connection check that
 * records the camera's version reply once, plus Sony's nibble-packed pan/tilt position format for
 * reading positions and for building absolute moves. Each connection check sends a camera-info
 * query, and only the first reply is parsed and logged. SonyPacketHelper builds the move packet in
 * the same layout that GetPanTiltPosition decodes.
 */
using System;
using System.Threading.Tasks;
using CommonUtils.Annotations;
using CommonUtils.Exceptions;
using Solrovan.Sys;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.Sony
{
    public class SonyCameraDriver : ViscaCameraDriver
    {
        /// <summary>
        /// Parses the version reply into one display string. A null packet or a reply under 10
        /// bytes gives not applicable. Byte pairs 2–3, 4–5 and 6–7 each become four hex digits and
        /// byte 8 two, and vendor "0001" is shown as SONY.
        /// </summary>
        private class CameraVersion
        {
            private const string SONY_VENDOR_ID = "0001";
            public string Info { get; }

            public CameraVersion([CanBeNull] ViscaPacket packet)
            {
                var bytes = packet?.Bytes;
                if (bytes == null || bytes.Count < 10)
                {
                    Info = CameraState.NOT_APPLICABLE;
                    return;
                }

                var vendor_id = bytes[2].ToString("x2") + bytes[3].ToString("x2");
                vendor_id = vendor_id == SONY_VENDOR_ID ? "SONY" : vendor_id;

                var model_id = bytes[4].ToString("x2") + bytes[5].ToString("x2");
                var rom = bytes[6].ToString("x2") + bytes[7].ToString("x2");
                var socket_number = bytes[8].ToString("x2");
                Info = "VENDOR ID:" + vendor_id + ", MODEL ID:" + model_id + ", ROM Version:" + rom + ", Max Socket Number:" + socket_number;
            }
        }

        [CanBeNull]
        private CameraVersion _cameraVersion;
        private readonly DeviceConfig _config;

        public SonyCameraDriver(DeviceConfig config, IDebugLog logger, int request_timeout_ms, TimeSpan update_state_timeout, TimeSpan keep_alive_timeout,
            ICameraController<ViscaPacket, ViscaPacket> controller)
            : base(config, logger, request_timeout_ms, update_state_timeout, keep_alive_timeout, controller)
        {
            _config = config;
        }

        protected override async Task ExecuteCheckConnectionAsync(System.Threading.CancellationToken token)
        {
            try
            {
                var view_packet = ViscaPacketHelper.PrepareCameraInfoPacket();
                var packet = await _controller.QueryAsync(view_packet, token);

                // The version is parsed only once per driver, so a null or short first reply stays
                // cached as not applicable. The query itself still runs on every check.
                if (_cameraVersion == null)
                {
                    _cameraVersion = new CameraVersion(packet);
                    _logger.DoDbgLog("SonyCameraDriver", "SonyCameraDriver", "Connected camera information: " + _cameraVersion.Info + ".", _config.ErrorLog ? EVT_LOG_TYPE.LOG_ERROR : EVT_LOG_TYPE.LOG_NO_CHOICE);
                }
            }
            catch (Exception e)
            {
                // Any failure, including cancellation through the token, is rethrown as
                // BusinessException with the original as the inner exception.
                throw new BusinessException("Check connection failed", e);
            }
        }

        protected override Tuple<int, int> GetPanTiltPosition(ViscaPacket result)
        {
            if (result?.Bytes == null || result.Bytes.Count < 12)
            {
                return new Tuple<int, int>(0, 0);
            }

            // Each reply byte carries four bits in its low nibble. Five bytes build a 20-bit pan
            // value and four bytes a 16-bit tilt value, so pan nibbles 0,1,2,3,4 give 0x01234 =
            // 4660. Replies under 12 bytes give (0, 0).
            var pan_position = ((result.Bytes[2] & 0x0f) << 16) + ((result.Bytes[3] & 0x0f) << 12) + ((result.Bytes[4] & 0x0f) << 8) + ((result.Bytes[5] & 0x0f) << 4) + (result.Bytes[6] & 0x0f);
            var tilt_position = ((result.Bytes[7] & 0x0f) << 12) + ((result.Bytes[8] & 0x0f) << 8) + ((result.Bytes[9] & 0x0f) << 4) + (result.Bytes[10] & 0x0f);
            return new Tuple<int, int>(pan_position, tilt_position);
        }

        protected override ViscaPacket PrepareSetPanTiltPacket(ViscaCameraPreset preset)
        {
            return SonyPacketHelper.PrepareSetPanTiltPacket(preset.PanSpeed, preset.TiltSpeed, preset.PanPosition, preset.TiltPosition);
        }
    }
}
