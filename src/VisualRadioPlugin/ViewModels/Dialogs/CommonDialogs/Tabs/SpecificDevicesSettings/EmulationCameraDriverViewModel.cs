/*
 * Shows an emulated camera's pan, tilt, zoom and focus as display strings, on top of the VISCA
 * exposure handling it inherits. The constructor seeds pan, tilt and zoom from the driver's stored
 * engine values. Update then recomputes all four from each camera state after the inherited update
 * has run. Each setter raises a change notification only when the text actually differs, so
 * repeated identical states cause no UI churn.
 */
using System;
using System.Windows;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.SpecificDevicesSettings
{
    public sealed class EmulationCameraDriverViewModel : ViscaCameraDriverViewModel
    {
        public EmulationCameraDriverViewModel(PluginConfig plugin_config, DeviceConfig device_config, ModelIdProvider id_provider, Func<Window> get_current_window_func, BaseCameraDriver camera_driver)
            : base(plugin_config, device_config, id_provider, get_current_window_func, camera_driver)
        {
            // Runs after the base constructor has stored the driver, so CameraDriver can be read
            // here; focus is not seeded and keeps its initializer.
            InitValues();
        }

        #region public properties

        private string _panValue;
        public string PanValue
        {
            get => _panValue;
            set
            {
                if (value == _panValue) return;
                _panValue = value;
                OnPropertyChanged(nameof(PanValue));
            }
        }

        private string _tiltValue;
        public string TiltValue
        {
            get => _tiltValue;
            set
            {
                if (value == _tiltValue) return;
                _tiltValue = value;
                OnPropertyChanged(nameof(TiltValue));
            }
        }

        private string _zoomValue;
        public string ZoomValue
        {
            get => _zoomValue;
            set
            {
                if (value == _zoomValue) return;
                _zoomValue = value;
                OnPropertyChanged(nameof(ZoomValue));
            }
        }

        /// <summary>
        /// Starts as the shared auto label because InitValues leaves focus untouched.
        /// </summary>
        private string _focusValue = CameraState.AUTO_LABEL;
        public string FocusValue
        {
            get => _focusValue;
            set
            {
                if (value == _focusValue) return;
                _focusValue = value;
                OnPropertyChanged(nameof(FocusValue));
            }
        }

        #endregion

        protected override void Update(ICameraState state)
        {
            // The inherited exposure update runs first; the emulation fields below are then
            // derived from the same state.
            base.Update(state);

            // GetCustomValue turns the raw state number into the display text for that engine.
            PanValue = CameraDriver.GetCustomValue(CameraEngineType.PanValue, state.PanValue);
            TiltValue = CameraDriver.GetCustomValue(CameraEngineType.TiltValue, state.TiltValue);
            ZoomValue = CameraDriver.GetCustomValue(CameraEngineType.ZoomValue, state.ZoomValue);

            // In auto focus the numeric focus in the state is ignored and the auto label is shown
            // instead.
            FocusValue = IsFocusAutoMode
                ? CameraState.AUTO_LABEL
                : CameraDriver.GetCustomValue(CameraEngineType.FocusValue, state.FocusValue);
        }

        private void InitValues()
        {
            // Uses the engine's raw Value with ToString rather than GetCustomValue, so the first
            // text shown may be formatted differently from what Update later produces.
            PanValue = CameraDriver.GetEngineValue(CameraEngineType.PanValue).Value.ToString();
            TiltValue = CameraDriver.GetEngineValue(CameraEngineType.TiltValue).Value.ToString();
            ZoomValue = CameraDriver.GetEngineValue(CameraEngineType.ZoomValue).Value.ToString();
        }
    }
}
