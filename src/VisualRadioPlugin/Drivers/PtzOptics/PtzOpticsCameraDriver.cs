using System;

using Solrovan.Sys;

using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers.Visca;

namespace VisualRadioPlugin.Drivers.PtzOptics {
    /// <summary>
    /// Camera driver for PtzOptics models.
    /// </summary>
    public class PtzOpticsCameraDriver : ViscaCameraDriver {
        /// <summary>
        /// Creates and initializes Camera driver for PtzOptics cameras.
        /// </summary>
        /// <param name="config">Camera device config.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="request_timeout_ms">Request timeout in milliseconds.</param>
        /// <param name="update_state_timeout">Update state timeout.</param>
        /// <param name="keep_alive_timeout">Keep alive timeout.</param>
        /// <param name="controller">Camera controller.</param>
        public PtzOpticsCameraDriver(DeviceConfig config, IDebugLog logger, 
            int request_timeout_ms, TimeSpan update_state_timeout, TimeSpan keep_alive_timeout, 
            ICameraController<ViscaPacket, ViscaPacket> controller) 
            : base(config, logger, request_timeout_ms, update_state_timeout, keep_alive_timeout, controller) { }

        /// <summary>
        /// Protocol info.
        /// </summary>
        public override string ProtocolInfo => Properties.Resources.PtzOpticsProtocolInfo;
    }
}
