/*
 * Turns a camera's exposure mode into three mutually exclusive flags and decides which of iris,
 * shutter and gain show a formatted number or the auto label. Full auto clears all three flags.
 * Iris priority shows only iris, shutter priority only shutter, and manual shows all three. The
 * class is left unsealed so the emulation view model can extend Update.
 */
using System;
using System.Windows;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.SpecificDevicesSettings
{
    public class ViscaCameraDriverViewModel : BaseCameraDriverViewModel
    {
        private bool _isManualMode;
        public bool IsManualMode
        {
            get => _isManualMode;
            set
            {
                if (value == _isManualMode) return;
                _isManualMode = value;
                OnPropertyChanged(nameof(IsManualMode));
            }
        }

        private bool _isIrisPriorityMode;
        public bool IsIrisPriorityMode
        {
            get => _isIrisPriorityMode;
            set
            {
                if (value == _isIrisPriorityMode) return;
                _isIrisPriorityMode = value;
                OnPropertyChanged(nameof(IsIrisPriorityMode));
            }
        }

        private bool _isShutterPriorityMode;
        public bool IsShutterPriorityMode
        {
            get => _isShutterPriorityMode;
            set
            {
                if (value == _isShutterPriorityMode) return;
                _isShutterPriorityMode = value;
                OnPropertyChanged(nameof(IsShutterPriorityMode));
            }
        }

        public ViscaCameraDriverViewModel(PluginConfig plugin_config, DeviceConfig device_config, ModelIdProvider id_provider, Func<Window> get_current_window_func, BaseCameraDriver camera_driver)
            : base(plugin_config, device_config, id_provider, get_current_window_func, camera_driver)
        {

        }

        protected override void Update(ICameraState state)
        {
            base.Update(state);

            // Full auto is checked first and returns early, so the state's exposure mode is not
            // consulted here.
            if (IsFullAutoMode)
            {
                IsIrisPriorityMode = false;
                IsShutterPriorityMode = false;
                IsManualMode = false;
                IrisValue = CameraState.AUTO_LABEL;
                ShutterValue = CameraState.AUTO_LABEL;
                GainValue = CameraState.AUTO_LABEL;

                return;
            }

            // The three checks are independent; a mode other than these three, with full auto off,
            // leaves the flags and values from the previous update unchanged.
            if (state.ExposureMode == CameraExposureMode.IrisPriority)
            {
                IsIrisPriorityMode = true;
                IsShutterPriorityMode = false;
                IsManualMode = false;

                // In a priority mode only the chosen parameter is shown as a number; the camera
                // sets the other two, so they show the auto label.
                IrisValue = CameraDriver.GetCustomValue(CameraEngineType.IrisValue, state.IrisValue);
                ShutterValue = CameraState.AUTO_LABEL;
                GainValue = CameraState.AUTO_LABEL;
            }

            if (state.ExposureMode == CameraExposureMode.ShutterPriority)
            {
                IsIrisPriorityMode = false;
                IsShutterPriorityMode = true;
                IsManualMode = false;

                IrisValue = CameraState.AUTO_LABEL;
                ShutterValue = CameraDriver.GetCustomValue(CameraEngineType.ShutterValue, state.ShutterValue);
                GainValue = CameraState.AUTO_LABEL;
            }

            if (state.ExposureMode == CameraExposureMode.Manual)
            {
                IsIrisPriorityMode = false;
                IsShutterPriorityMode = false;
                IsManualMode = true;

                // Manual mode formats all three values from the state through their engines.
                IrisValue = CameraDriver.GetCustomValue(CameraEngineType.IrisValue, state.IrisValue);
                ShutterValue = CameraDriver.GetCustomValue(CameraEngineType.ShutterValue, state.ShutterValue);
                GainValue = CameraDriver.GetCustomValue(CameraEngineType.GainValue, state.GainValue);
            }
        }
    }
}
