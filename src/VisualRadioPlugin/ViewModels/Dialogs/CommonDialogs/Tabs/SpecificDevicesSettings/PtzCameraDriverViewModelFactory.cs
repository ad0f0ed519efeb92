/*
 * Builds the camera settings view model that matches a device's protocol type and starts the
 * device driver behind it. It returns null for a null config, for a null driver, or for a protocol
 * not listed. The driver is started only when a view model has been created.
 */
using System;
using System.Windows;
using VisualRadioPlugin.BL.Components.Specific.Devices.Utils;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.SpecificDevicesSettings
{
    public static class PtzCameraDriverViewModelFactory
    {
        public static BaseCameraDriverViewModel Build(PluginConfig plugin_config, DeviceConfig device_config, ModelIdProvider id_provider, Func<Window> get_current_window_func)
        {
            if (device_config == null) return null;

            // A new driver is built on each call and handed to the view model, which reads it from
            // then on.
            var device_driver = DeviceDriverFactory.BuildViewModelCameraDriver(device_config);
            if (device_driver == null) return null;

            BaseCameraDriverViewModel view_model = null;

            switch (device_config.ProtocolType)
            {
                // These six protocols all use the plain VISCA view model.
                case CameraProtocolType.Visca:
                case CameraProtocolType.ViscaJvc:
                case CameraProtocolType.TeleView:
                case CameraProtocolType.DataVideo:
                case CameraProtocolType.Canon:
                case CameraProtocolType.PtzOptics:
                    view_model = new ViscaCameraDriverViewModel(
                        plugin_config,
                        device_config,
                        id_provider,
                        get_current_window_func,
                        device_driver);
                    break;

                case CameraProtocolType.Panasonic:
                    view_model = new PanasonicCameraDriverViewModel(
                        plugin_config,
                        device_config,
                        id_provider,
                        get_current_window_func,
                        device_driver);
                    break;

                // Emulation uses the VISCA subclass that also shows pan, tilt, zoom and focus.
                case CameraProtocolType.Emulation:
                    view_model = new EmulationCameraDriverViewModel(
                        plugin_config,
                        device_config,
                        id_provider,
                        get_current_window_func,
                        device_driver);
                    break;
            }

            // For an unlisted protocol the built driver is never started and null is returned;
            // StartAsync's result is not awaited, so Build can return before the start finishes.
            if (view_model != null)
                device_driver.StartAsync();

            return view_model;
        }
    }
}
