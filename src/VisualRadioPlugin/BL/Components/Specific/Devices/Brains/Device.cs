/*
 * Wraps one configured device and its optional camera driver. Preset requests go straight to the
 * driver. When the driver reports a command queue overflow, the device disposes it and builds and
 * starts a new one from the same config. If the overflowing command was a preset still in the
 * config, that preset is applied again on a background task. Dispose detaches the overflow handler
 * and releases the driver.
 */
using System;
using System.Linq;

using CommonUtils.Annotations;

using VisualRadioPlugin.BL.Components.Specific.Devices.Utils;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers;
using VisualRadioPlugin.Utils;

namespace VisualRadioPlugin.BL.Components.Specific.Devices.Brains
{
    public class Device : IDisposable
    {
        public DeviceConfig Config { get; }

        [CanBeNull] private BaseCameraDriver _cameraDriver;
        
        public Device(DeviceConfig config, [CanBeNull] BaseCameraDriver camera_driver)
        {
            Config        = config;
            _cameraDriver = camera_driver;

            if (_cameraDriver != null)
            {
                _cameraDriver.CameraCommandQueueOverflow += CameraCommandQueueOverflowHandler;
            }
        }

        #region Manage

        /// <summary>
        /// The old driver is detached before disposal so it cannot call this handler again.
        /// </summary>
        private void CameraCommandQueueOverflowHandler(object sender, CameraCommand command)
        {
            if (_cameraDriver != null)
            {
                _cameraDriver.CameraCommandQueueOverflow -= CameraCommandQueueOverflowHandler;
                _cameraDriver.Dispose();
            }

            // If the factory returns null, the device stays without a driver, and ApplyPreset
            // returns false from then on.
            _cameraDriver = DeviceDriverFactory.BuildAndStartBrainCameraDriver(Config);
            if (_cameraDriver == null)
                return;

            if (command is ApplyPresetCommand apply_preset_command)
            {
                var last_preset = apply_preset_command.Preset;
                // The preset is retried only if its id is still among the configured presets.
                var last_preset_config = Config.Presets.FirstOrDefault(x => x.Preset.Id == last_preset.Id);
                if (last_preset_config != null)
                {
                    PluginLog.LogWarning("Attempt to applying the last Preset after Camera Command Queue overflow");
                    System.Threading.Tasks.Task.Run(() => ApplyPreset(apply_preset_command.Preset));
                }
            }

            // The replacement driver gets the same handler, so a later overflow recovers the same
            // way.
            _cameraDriver.CameraCommandQueueOverflow += CameraCommandQueueOverflowHandler;
        }

        /// <summary>
        /// Only the presets are replaced; the connection settings in Config are kept, and
        /// DevicesBrain builds a new Device when those change.
        /// </summary>
        public void UpdatePresets(DeviceConfig device_config)
        {
            Config.Presets = device_config.Presets;
        }

        #endregion

        #region Devices commands

        /// <summary>
        /// True means the preset was handed to the driver; the driver's own outcome is not reported
        /// here.
        /// </summary>
        public bool ApplyPreset(BaseCameraPreset preset)
        {
            if (_cameraDriver == null || preset == null)
                return false;

            _cameraDriver.ApplyPreset(preset);
            return true;
        }

        #endregion

        public void Dispose()
        {
            if (_cameraDriver == null)
                return;

            _cameraDriver.CameraCommandQueueOverflow -= CameraCommandQueueOverflowHandler;
            _cameraDriver.Dispose();
        }
    }
}
