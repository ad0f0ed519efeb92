/*
 * Drives a Panasonic camera's exposure controls and presets. Four commands ask the driver to
 * toggle scene (full auto or manual), iris, shutter and gain modes; they set no flags themselves.
 * Update maps each camera state back into mode flags, toggle captions and value strings. Full auto
 * overrides iris, and iris auto overrides shutter, and the CanExecute checks follow the same
 * order. Presets are added or edited through a dialog that takes a name and a playback speed from
 * the driver's PresetSpeed range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VisualRadioPlugin.BL.Components.Specific.Devices.Utils;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers;
using VisualRadioPlugin.Drivers.Panasonic;
using WpfUtils.Notifiers;
using Resources = VisualRadioPlugin.Properties.Resources;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.SpecificDevicesSettings
{
    public sealed class PanasonicCameraDriverViewModel : BaseCameraDriverViewModel
    {
        /// <summary>
        /// Every integer from the driver's PresetSpeed minimum to its maximum, inclusive, built
        /// once in the constructor.
        /// </summary>
        private readonly IReadOnlyList<int> _presetSpeedList;

        #region public properties

        /// <summary>
        /// The mode flags and captions start in auto, so the toggles read Auto until Update
        /// supplies a state.
        /// </summary>
        private bool _isIrisAutoMode = true;
        public bool IsIrisAutoMode
        {
            get => _isIrisAutoMode;
            set
            {
                if (value == _isIrisAutoMode) return;
                _isIrisAutoMode = value;
                OnPropertyChanged(nameof(IsIrisAutoMode));
            }
        }

        private string _irisToggleText = Resources.Auto;
        public string IrisToggleText
        {
            get => _irisToggleText;
            set
            {
                if (value == _irisToggleText) return;
                _irisToggleText = value;
                OnPropertyChanged(nameof(IrisToggleText));
            }
        }

        /// <summary>
        /// True means syncro scan while iris is manual; Update forces it true whenever iris or the
        /// whole scene is in auto.
        /// </summary>
        private bool _isShutterSyncroScanMode = true;
        public bool IsShutterSyncroScanMode
        {
            get => _isShutterSyncroScanMode;
            set
            {
                if (value == _isShutterSyncroScanMode) return;
                _isShutterSyncroScanMode = value;
                OnPropertyChanged(nameof(IsShutterSyncroScanMode));
            }
        }

        private string _shutterToggleText = Resources.Auto;
        public string ShutterToggleText
        {
            get => _shutterToggleText;
            set
            {
                if (value == _shutterToggleText) return;
                _shutterToggleText = value;
                OnPropertyChanged(nameof(ShutterToggleText));
            }
        }

        private bool _isGainAutoMode = true;
        public bool IsGainAutoMode
        {
            get => _isGainAutoMode;
            set
            {
                if (value == _isGainAutoMode) return;
                _isGainAutoMode = value;
                OnPropertyChanged(nameof(IsGainAutoMode));
            }
        }

        private string _gainToggleText = Resources.Auto;
        public string GainToggleText
        {
            get => _gainToggleText;
            set
            {
                if (value == _gainToggleText) return;
                _gainToggleText = value;
                OnPropertyChanged(nameof(GainToggleText));
            }
        }

        public ICommand PanasonicSceneCommand { get; }

        public ICommand PanasonicIrisModeCommand { get; }

        public ICommand PanasonicShutterModeCommand { get; }

        public ICommand PanasonicGainModeCommand { get; }

        #endregion public properties

        public PanasonicCameraDriverViewModel(PluginConfig plugin_config, DeviceConfig device_config, ModelIdProvider id_provider, Func<Window> get_current_window_func, BaseCameraDriver camera_driver)
            : base(plugin_config, device_config, id_provider, get_current_window_func, camera_driver)
        {
            PanasonicSceneCommand = new RelayCommand(SwitchSceneMode, CanSwitchSceneMode);
            PanasonicIrisModeCommand = new RelayCommand(SwitchIrisMode, CanSwitchIrisMode);
            PanasonicShutterModeCommand = new RelayCommand(SwitchShutterMode, CanSwitchShutterMode);
            PanasonicGainModeCommand = new RelayCommand(SwitchGainMode, CanSwitchGainMode);

            var speed_val = CameraDriver.GetEngineValue(CameraEngineType.PresetSpeed);
            // The count is Max - Min + 1 so both ends are included, e.g. Min 1 and Max 30 give
            // 1..30, 30 entries; Max equal to Min - 1 gives an empty list, and a lower Max makes
            // Enumerable.Range throw ArgumentOutOfRangeException.
            _presetSpeedList = Enumerable.Range(speed_val.Min, speed_val.Max - speed_val.Min + 1).ToList();
        }

        protected override void AddPreset()
        {
            // Default speed is the lowest entry, or 0 when the list is empty; default name is the
            // current local time in general format.
            var vm = new Dialogs.Configs.PresetEditDialogViewModel(Resources.AddCameraPreset, _presetSpeedList, _presetSpeedList.FirstOrDefault(), DateTime.Now.ToString("G"));
            // A false or null dialog result (cancelled or closed) adds nothing.
            if (!VisualRadioDialogManager.ShowDialog(vm, GetCurrentWindowFunc()).GetValueOrDefault()) return;

            var panasonic_preset = new DevicePresetConfig();
            panasonic_preset.Id = IdProvider.GenerateId(panasonic_preset);

            // The cast requires the factory to return a Panasonic preset for this device config;
            // any other type throws InvalidCastException.
            var panasonic_camera_preset = (PanasonicCameraPreset)DevicePresetFactory.Build(DeviceConfig);
            panasonic_preset.Preset = panasonic_camera_preset;
            // SavePreset receives the preset object before the name and speed below are assigned
            // to it.
            CameraDriver.SavePreset(panasonic_preset.Preset);

            panasonic_camera_preset.Name = vm.Name;
            panasonic_camera_preset.PlaybackSpeed = vm.SelectedSpeed;

            // The config entry is added before it is selected, so the selection refers to an item
            // already in the list.
            DeviceConfig.Presets.Add(panasonic_preset);

            SelectedPreset = panasonic_preset;
        }

        protected override void EditPreset()
        {
            // Requires a selected preset holding a Panasonic preset; a null selection or another
            // preset type throws.
            var preset = (PanasonicCameraPreset)SelectedPreset.Preset;
            var vm = new Dialogs.Configs.PresetEditDialogViewModel(Resources.EditCameraPreset, _presetSpeedList, preset.PlaybackSpeed, preset.Name)
            {
                WindowTitle = Resources.EditCameraPreset
            };
            if (!VisualRadioDialogManager.ShowDialog(vm, GetCurrentWindowFunc()).GetValueOrDefault()) return;

            preset.PlaybackSpeed = vm.SelectedSpeed;
            preset.Name = vm.Name;

            // Name and speed change in place on the inner preset, so the wrapper is told
            // explicitly to refresh its displayed name.
            SelectedPreset.ManualFirePropertyChanged(nameof(SelectedPreset.NameView));
        }

        protected override void Update(ICameraState state)
        {
            base.Update(state);

            // Full auto overrides every individual mode: all flags and captions reset to auto, all
            // three values show the auto label, and the state's per-mode fields are ignored.
            if (IsFullAutoMode)
            {
                IsIrisAutoMode = true;
                IrisToggleText = Resources.Auto;

                IsShutterSyncroScanMode = true;
                ShutterToggleText = Resources.Auto;

                IsGainAutoMode = true;
                GainToggleText = Resources.Auto;

                IrisValue = CameraState.AUTO_LABEL;
                ShutterValue = CameraState.AUTO_LABEL;
                GainValue = CameraState.AUTO_LABEL;

                return;
            }

            // Iris auto also forces the shutter display to auto, whatever the state's shutter mode
            // is.
            IsIrisAutoMode = state.PanasonicIrisMode == CameraIrisType.Auto;
            if (IsIrisAutoMode)
            {
                IsShutterSyncroScanMode = true;
                IrisToggleText = Resources.Auto;
                ShutterToggleText = Resources.Auto;

                IrisValue = CameraState.AUTO_LABEL;
                ShutterValue = CameraState.AUTO_LABEL;
            }
            else
            {
                IrisToggleText = Resources.Manual;

                // With manual iris, a shutter state of Auto is shown as Syncro and anything else
                // as Step.
                IsShutterSyncroScanMode = state.PanasonicShutterMode == CameraShutterType.Auto;
                ShutterToggleText = IsShutterSyncroScanMode ? Resources.Syncro : Resources.Step;

                IrisValue = CameraDriver.GetCustomValue(CameraEngineType.IrisValue, state.IrisValue);

                // Syncro mode reads SyncroScanValue and step mode reads ShutterValue; both are
                // formatted through the ShutterValue engine.
                ShutterValue = IsShutterSyncroScanMode
                    ? CameraDriver.GetCustomValue(CameraEngineType.ShutterValue, state.SyncroScanValue)
                    : CameraDriver.GetCustomValue(CameraEngineType.ShutterValue, state.ShutterValue);
            }

            // Gain is evaluated whatever the iris mode is; only full auto bypasses it.
            IsGainAutoMode = state.PanasonicGainMode == CameraGainType.Auto;
            GainToggleText = IsGainAutoMode ? Resources.Auto : Resources.Manual;
            GainValue = IsGainAutoMode
                ? CameraState.AUTO_LABEL
                : CameraDriver.GetCustomValue(CameraEngineType.GainValue, state.GainValue);
        }

        #region private methods

        private void SwitchSceneMode(object _)
        {
            // Requests the opposite of the current scene: full auto goes to manual, anything else
            // goes to full auto.
            CameraDriver.SetExposureMode(IsFullAutoMode ? CameraExposureMode.Manual : CameraExposureMode.FullAuto);
        }

        private bool CanSwitchSceneMode(object _)
        {
            return true;
        }

        private void SwitchIrisMode(object _)
        {
            // IsIrisAutoMode is not changed here; it follows the next state passed to Update.
            CameraDriver.SetIris(IsIrisAutoMode ? CameraIrisType.Manual : CameraIrisType.Auto);
        }

        private bool CanSwitchIrisMode(object _)
        {
            return !IsFullAutoMode;
        }

        private void SwitchShutterMode(object _)
        {
            // Shutter Auto is the syncro scan mode, so leaving syncro requests Manual (shown as
            // Step).
            CameraDriver.SetShutter(IsShutterSyncroScanMode ? CameraShutterType.Manual : CameraShutterType.Auto);
        }

        private bool CanSwitchShutterMode(object _)
        {
            // Allowed only with manual iris, matching Update, which forces the shutter to auto
            // under iris auto.
            return !IsFullAutoMode && !IsIrisAutoMode;
        }

        private void SwitchGainMode(object _)
        {
            CameraDriver.SetGain(IsGainAutoMode ? CameraGainType.Manual : CameraGainType.Auto);
        }

        private bool CanSwitchGainMode(object _)
        {
            return !IsFullAutoMode;
        }

        #endregion
    }
}
