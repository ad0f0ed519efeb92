/*
 * Backs a WPF camera settings tab. It exposes the speeds, focus, exposure, white balance and
 * red/blue gain of one BaseCameraDriver as bindable properties and commands, and it manages the
 * device's camera presets. User edits travel one way: a property setter or command calls the
 * matching driver method. Driver reports travel the other way: StateChanged is marshalled to the
 * captured UI dispatcher, and Update writes backing fields directly, so reported values refresh
 * the view without being sent back to the camera. Ranges and starting values are read from the
 * driver once in the constructor, and Dispose detaches from the driver and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using CommonUtils;
using VisualRadioPlugin.BL.Components.Specific.Devices.Utils;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers;
using VisualRadioPlugin.Properties;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using WpfUtils.Windows.Helpers;
using Application = System.Windows.Application;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.SpecificDevicesSettings
{
    /// <summary>
    /// Abstract base for camera tabs. Derived classes can override Update, AddPreset, EditPreset
    /// and Dispose(bool) to extend state handling, preset creation and cleanup.
    /// </summary>
    public abstract class BaseCameraDriverViewModel : BaseNotifier, IDisposable
    {
        /// <summary>
        /// A new list is built on every read. High and Low are left out, so a selector bound here
        /// offers only five modes, though CameraWhiteBalanceCommand still accepts High and Low.
        /// </summary>
        public static List<CameraWhiteBalanceType> WhiteBalanceTypeList => new List<CameraWhiteBalanceType>
        {
            CameraWhiteBalanceType.Auto,
            CameraWhiteBalanceType.Indoor,
            CameraWhiteBalanceType.Outdoor,
            CameraWhiteBalanceType.Manual,
            CameraWhiteBalanceType.ColorTemperature
        };

        #region driver subscribe

        /// <summary>
        /// Captured in the constructor from Application.Current, so the view model must be created
        /// where a WPF Application exists. Driver events from any thread are then queued onto this
        /// dispatcher.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _uiDispatcher;

        private readonly PluginConfig _pluginConfig;
        /// <summary>
        /// Supplies ids for new DevicePresetConfig objects created in AddPreset.
        /// </summary>
        protected readonly ModelIdProvider IdProvider;
        /// <summary>
        /// Called each time a dialog is shown, so the owner window is resolved at that moment
        /// rather than at construction.
        /// </summary>
        protected readonly Func<Window> GetCurrentWindowFunc;

        public BaseCameraDriver CameraDriver { get; }

        /// <summary>
        /// Wires every command to its handler, subscribes to driver state changes, and then loads
        /// ranges and starting values from the driver.
        /// </summary>
        protected BaseCameraDriverViewModel(PluginConfig plugin_config, DeviceConfig device_config, ModelIdProvider id_provider,
            Func<Window> get_current_window_func, BaseCameraDriver camera_driver)
        {
            _uiDispatcher = Application.Current.Dispatcher;

            _pluginConfig = plugin_config;
            DeviceConfig = device_config;
            IdProvider = id_provider;
            GetCurrentWindowFunc = get_current_window_func;
            // Only the driver is null-checked here. The other arguments are used later without
            // checks, so a null config or id provider surfaces only when a preset action runs.
            CameraDriver = camera_driver ?? throw new ArgumentNullException(nameof(camera_driver));


            ShowProtocolInfoCommand = new RelayCommand(ShowProtocolInfo);
            // The can-execute lambda checks the parameter's type before the execute lambda casts
            // it, so a command bound with a wrong or null parameter stays disabled instead of
            // throwing. The same pattern repeats for the zoom, focus, exposure, iris, shutter,
            // gain and white-balance commands.
            CameraMoveCommand = new RelayCommand(x => CameraMove((CameraMoveType)x), x => x is CameraMoveType type && CanCameraMove(type));
            CameraZoomCommand = new RelayCommand(x => CameraZoom((CameraZoomType)x), x => x is CameraZoomType type && CanCameraZoom(type));
            // Requests the opposite of the current focus mode but does not flip IsFocusAutoMode
            // itself. The flag and FocusToggleText change only when the driver reports the new
            // state through Update.
            CameraToggleFocusAutoModeCommand = new RelayCommand(_ => CameraFocus(IsFocusAutoMode ? CameraFocusType.Manual : CameraFocusType.Auto), _ => CanCameraFocus(IsFocusAutoMode ? CameraFocusType.Manual : CameraFocusType.Auto));
            CameraFocusCommand = new RelayCommand(x => CameraFocus((CameraFocusType)x), x => x is CameraFocusType type && CanCameraFocus(type));
            CameraExposureModeCommand = new RelayCommand(x => CameraExposureMode((CameraExposureMode)x), x => x is CameraExposureMode type && CanCameraExposureMode(type));
            CameraIrisCommand = new RelayCommand(x => CameraIris((CameraIrisType)x), x => x is CameraIrisType type && CanCameraIris(type));
            CameraShutterCommand = new RelayCommand(x => CameraShutter((CameraShutterType)x), x => x is CameraShutterType type && CanCameraShutter(type));
            CameraGainCommand = new RelayCommand(x => CameraGain((CameraGainType)x), x => x is CameraGainType type && CanCameraGain(type));
            CameraWhiteBalanceCommand =
                new RelayCommand(x => CameraWhiteBalance((CameraWhiteBalanceType)x), x => x is CameraWhiteBalanceType type && CanCameraWhiteBalance(type));
            AddPresetCommand = new RelayCommand(AddPreset);
            // The delete, edit, apply and rewrite commands are enabled only while SelectedPreset
            // is non-null. Their handlers read SelectedPreset.Preset without a further null check.
            DeletePresetCommand = new RelayCommand(DeletePreset, SomePresetSelected);
            EditPresetCommand = new RelayCommand(EditPreset, SomePresetSelected);
            ApplyPresetCommand = new RelayCommand(ApplyPreset, SomePresetSelected);
            RewritePresetCommand = new RelayCommand(SaveStateToPreset, SomePresetSelected);

            CameraDriver.StateChanged += OnCameraStateChanged;
            // InitValues runs after the subscription and fills the speed and gain fields through
            // UpdateUpDownValue, so construction sends no speed or gain commands to the camera.
            InitValues();
        }

        private void ShowProtocolInfo()
        {
            MessageBox.Show(CameraDriver.ProtocolInfo, Resources.Information);
        }


        /// <summary>
        /// A null state means the camera is gone. IsOn is cleared at once on the raising thread,
        /// while a real state is applied later on the UI thread through InvokeAsync.
        /// </summary>
        private void OnCameraStateChanged(object sender, ICameraState state)
        {
            if (state == null)
            {
                IsOn = false;
                return;
            }

            _uiDispatcher.InvokeAsync(() => { Update(state); });
        }

        /// <summary>
        /// Sends the current value of one speed property to the driver. Types other than the four
        /// speeds leave speed_value at 0 and send nothing. For example, setting PanSpeed to 5 calls
        /// SetSpeed(PanSpeed, 5), while setting it to 0 stores 0 and sends no command.
        /// </summary>
        private void CameraSpeed(CameraEngineType type)
        {
            int speed_value = 0;
            switch (type)
            {
                case CameraEngineType.PanSpeed:
                    speed_value = PanSpeed;
                    break;
                case CameraEngineType.TiltSpeed:
                    speed_value = TiltSpeed;
                    break;
                case CameraEngineType.ZoomSpeed:
                    speed_value = ZoomSpeed;
                    break;
                case CameraEngineType.FocusSpeed:
                    speed_value = FocusSpeed;
                    break;
            }

            if (speed_value == 0)
                return;

            CameraDriver.SetSpeed(type, speed_value);
        }

        /// <summary>
        /// Every Can… method in this class returns true, so each typed command is enabled whenever
        /// its parameter has the right enum type.
        /// </summary>
        private bool CanCameraMove(CameraMoveType move_type)
        {
            return true;
        }

        private void CameraMove(CameraMoveType move_type)
        {
            CameraDriver.Move(move_type);
        }

        private bool CanCameraZoom(CameraZoomType zoom_type)
        {
            return true;
        }

        private void CameraZoom(CameraZoomType zoom_type)
        {
            CameraDriver.Zoom(zoom_type);
        }

        private bool CanCameraFocus(CameraFocusType focus_type)
        {
            return true;
        }

        private void CameraFocus(CameraFocusType focus_type)
        {
            CameraDriver.SetFocus(focus_type);
        }

        private bool CanCameraExposureMode(CameraExposureMode exposure_mode)
        {
            return true;
        }

        private void CameraExposureMode(CameraExposureMode exposure_mode)
        {
            CameraDriver.SetExposureMode(exposure_mode);
        }

        private bool CanCameraIris(CameraIrisType iris_type)
        {
            return true;
        }

        private void CameraIris(CameraIrisType iris_type)
        {
            CameraDriver.SetIris(iris_type);
        }

        private bool CanCameraShutter(CameraShutterType shutter_type)
        {
            return true;
        }

        private void CameraShutter(CameraShutterType shutter_type)
        {
            CameraDriver.SetShutter(shutter_type);
        }

        private bool CanCameraGain(CameraGainType gain_type)
        {
            return true;
        }

        private void CameraGain(CameraGainType gain_type)
        {
            CameraDriver.SetGain(gain_type);
        }

        private bool CanCameraWhiteBalance(CameraWhiteBalanceType white_balance)
        {
            return true;
        }

        /// <summary>
        /// Auto, Indoor and Outdoor update the mode field directly and raise the notification, then
        /// send once. Going through the WhiteBalanceType setter would send the same mode to the
        /// driver twice. Manual is sent every time, even when already selected. High and Low are
        /// sent without changing the stored mode. Any other value, ColorTemperature included,
        /// reaches the default branch and throws.
        /// </summary>
        private void CameraWhiteBalance(CameraWhiteBalanceType white_balance)
        {
            switch (white_balance)
            {
                case CameraWhiteBalanceType.Auto:
                case CameraWhiteBalanceType.Indoor:
                case CameraWhiteBalanceType.Outdoor:
                    _whiteBalanceType = white_balance;
                    OnPropertyChanged(nameof(WhiteBalanceType));
                    CameraDriver.SetWhiteBalance(white_balance);
                    break;
                case CameraWhiteBalanceType.Manual:
                    if (WhiteBalanceType != CameraWhiteBalanceType.Manual)
                    {
                        _whiteBalanceType = white_balance;
                        OnPropertyChanged(nameof(WhiteBalanceType));
                    }
                    CameraDriver.SetWhiteBalance(white_balance);
                    break;
                case CameraWhiteBalanceType.High:
                case CameraWhiteBalanceType.Low:
                    CameraDriver.SetWhiteBalance(white_balance);
                    break;


                default:
                    throw new ArgumentOutOfRangeException(nameof(white_balance), white_balance, null);
            }
        }


        #endregion

        /// <summary>
        /// Set once by Dispose(bool), so repeated Dispose calls do nothing.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// These twelve range bounds raise no change notification. They are written only by
        /// InitMinMaxUpDownValue during construction and hold whatever Min and Max the driver
        /// reported then.
        /// </summary>
        public int PanSpeedMin { get; private set; }
        public int PanSpeedMax { get; private set; }
        public int TiltSpeedMin { get; private set; }
        public int TiltSpeedMax { get; private set; }
        public int ZoomSpeedMin { get; private set; }
        public int ZoomSpeedMax { get; private set; }
        public int FocusSpeedMin { get; private set; }
        public int FocusSpeedMax { get; private set; }
        public int RedGainValueMin { get; private set; }
        public int RedGainValueMax { get; private set; }
        public int BlueGainValueMin { get; private set; }
        public int BlueGainValueMax { get; private set; }

        /// <summary>
        /// Uses Equals rather than reference comparison, so assigning an equal preset raises no
        /// notification. Setting it to null disables the four selection-gated preset commands.
        /// </summary>
        public DevicePresetConfig SelectedPreset
        {
            get => _selectedPreset;
            set
            {
                if (Equals(value, _selectedPreset)) return;
                _selectedPreset = value;
                OnPropertyChanged(nameof(SelectedPreset));
            }
        }

        public DeviceConfig DeviceConfig { get; }

        #region props

        private bool _isConnected;

        /// <summary>
        /// Backed by _isConnected. Set from the reported state in Update, or to false when the
        /// driver reports a null state.
        /// </summary>
        public bool IsOn
        {   
            get => _isConnected;
            set
            {   
                if (value == _isConnected) return;
                _isConnected = value;
                OnPropertyChanged(nameof(IsOn));
            }
        }

        private int _panSpeed;

        /// <summary>
        /// The new value is stored before CameraSpeed runs, because CameraSpeed reads the property.
        /// The driver is called before the notification, and the same order holds for the other
        /// three speed setters.
        /// </summary>
        public int PanSpeed
        {
            get => _panSpeed;
            set
            {
                if (value == _panSpeed) return;
                _panSpeed = value;
                CameraSpeed(CameraEngineType.PanSpeed);
                OnPropertyChanged(nameof(PanSpeed));
            }
        }

        private int _tiltSpeed;

        public int TiltSpeed
        {
            get => _tiltSpeed;
            set
            {
                if (value == _tiltSpeed) return;
                _tiltSpeed = value;
                CameraSpeed(CameraEngineType.TiltSpeed);
                OnPropertyChanged(nameof(TiltSpeed));
            }
        }

        private int _zoomSpeed;

        public int ZoomSpeed
        {
            get => _zoomSpeed;
            set
            {
                if (value == _zoomSpeed) return;
                _zoomSpeed = value;
                CameraSpeed(CameraEngineType.ZoomSpeed);
                OnPropertyChanged(nameof(ZoomSpeed));
            }
        }

        private int _focusSpeed;

        public int FocusSpeed
        {
            get => _focusSpeed;
            set
            {
                if (value == _focusSpeed) return;
                _focusSpeed = value;
                CameraSpeed(CameraEngineType.FocusSpeed);
                OnPropertyChanged(nameof(FocusSpeed));
            }
        }

        private bool _isFocusAutoMode = true;

        /// <summary>
        /// Display flag only: setting it sends nothing to the camera. Focus changes go through the
        /// focus commands.
        /// </summary>
        public bool IsFocusAutoMode
        {
            get => _isFocusAutoMode;
            set
            {
                if (value == _isFocusAutoMode) return;
                _isFocusAutoMode = value;
                OnPropertyChanged(nameof(IsFocusAutoMode));
            }
        }

        private string _focusToggleText = Resources.Auto;

        public string FocusToggleText
        {
            get => _focusToggleText;
            set
            {
                if (value == _focusToggleText) return;
                _focusToggleText = value;
                OnPropertyChanged(nameof(FocusToggleText));
            }
        }

        private int _redGainValue;

        /// <summary>
        /// Each change calls SetRedGain with the new value whatever the current white balance mode.
        /// BlueGainValue follows the same pattern with SetBlueGain.
        /// </summary>
        public int RedGainValue
        {
            get => _redGainValue;
            set
            {
                if (value == _redGainValue) return;
                _redGainValue = value;
                ExecuteRedGain();
                OnPropertyChanged(nameof(RedGainValue));
            }
        }

        private int _blueGainValue;

        public int BlueGainValue
        {
            get => _blueGainValue;
            set
            {
                if (value == _blueGainValue) return;
                _blueGainValue = value;
                ExecuteBlueGain();
                OnPropertyChanged(nameof(BlueGainValue));
            }
        }

        private bool _isFullAutoMode = true;

        /// <summary>
        /// Like IsFocusAutoMode, this and FullAutoText are refreshed from the reported exposure
        /// mode in Update and send nothing to the driver.
        /// </summary>
        public bool IsFullAutoMode
        {
            get => _isFullAutoMode;
            set
            {
                if (value == _isFullAutoMode) return;
                _isFullAutoMode = value;
                OnPropertyChanged(nameof(IsFullAutoMode));
            }
        }

        private string _fullAutoText = Resources.FullAuto;

        public string FullAutoText
        {
            get => _fullAutoText;
            set
            {
                if (value == _fullAutoText) return;
                _fullAutoText = value;
                OnPropertyChanged(nameof(FullAutoText));
            }
        }

        /// <summary>
        /// IrisValue, ShutterValue and GainValue start at CameraState.AUTO_LABEL. No method in this
        /// class assigns them afterwards, so they change only through their public setters.
        /// </summary>
        private string _irisValue = CameraState.AUTO_LABEL;

        public string IrisValue
        {
            get => _irisValue;
            set
            {
                if (value == _irisValue) return;
                _irisValue = value;
                OnPropertyChanged(nameof(IrisValue));
            }
        }

        private string _shutterValue = CameraState.AUTO_LABEL;

        public string ShutterValue
        {
            get => _shutterValue;
            set
            {
                if (value == _shutterValue) return;
                _shutterValue = value;
                OnPropertyChanged(nameof(ShutterValue));
            }
        }


        private string _gainValue = CameraState.AUTO_LABEL;

        public string GainValue
        {
            get => _gainValue;
            set
            {
                if (value == _gainValue) return;
                _gainValue = value;
                OnPropertyChanged(nameof(GainValue));
            }
        }

        private CameraWhiteBalanceType _whiteBalanceType;

        /// <summary>
        /// The public setter sends the new mode to the driver. Internal updates from the camera or
        /// from CameraWhiteBalance write _whiteBalanceType directly to avoid a second send.
        /// </summary>
        public CameraWhiteBalanceType WhiteBalanceType
        {
            get => _whiteBalanceType;
            set
            {
                if (value == _whiteBalanceType) return;
                _whiteBalanceType = value;
                ExecuteWhiteBalanceMode();
                OnPropertyChanged(nameof(WhiteBalanceType));
            }
        }

        /// <summary>
        /// Display text for the white balance mode. Update fills it from the mode name, or from the
        /// driver's custom colour-temperature text.
        /// </summary>
        private string _whiteBalanceValue = CameraState.AUTO_LABEL;

        public string WhiteBalanceValue
        {
            get => _whiteBalanceValue;
            set
            {
                if (value == _whiteBalanceValue) return;
                _whiteBalanceValue = value;
                OnPropertyChanged(nameof(WhiteBalanceValue));
            }
        }

        #endregion

        #region touched

        /// <summary>
        /// Called only from the WhiteBalanceType setter, after the field already holds the new
        /// mode.
        /// </summary>
        private void ExecuteWhiteBalanceMode()
        {
            CameraDriver.SetWhiteBalance(WhiteBalanceType);
        }

        private void ExecuteRedGain()
        {
            CameraDriver.SetRedGain(RedGainValue);
        }

        private void ExecuteBlueGain()
        {
            CameraDriver.SetBlueGain(BlueGainValue);
        }

        #endregion

        #region presets

        /// <summary>
        /// The name dialog defaults to the current date and time in general ("G") format and
        /// accepts only non-blank names. Only a true dialog result continues; false or null cancels
        /// with nothing created. The preset object comes from DevicePresetFactory for this device,
        /// the driver then stores the camera's current state into it, and only then is it named,
        /// added to DeviceConfig.Presets and selected.
        /// </summary>
        protected virtual void AddPreset()
        {
            var dialog = new StringEditDialogViewModel(Resources.AddCameraPreset, DateTime.Now.ToString("G"), Resources.NameDD,
                s => !string.IsNullOrWhiteSpace(s));
            if (VisualRadioDialogManager.ShowDialog(dialog, GetCurrentWindowFunc.Invoke()) != true) return;

            var config = new DevicePresetConfig();
            config.Id = IdProvider.GenerateId(config);
            config.Preset = DevicePresetFactory.Build(DeviceConfig);
            CameraDriver.SavePreset(config.Preset);
            config.Preset.Name = dialog.Value;
            DeviceConfig.Presets.Add(config);
            SelectedPreset = config;
        }

        /// <summary>
        /// Renames the selected preset in place. The manual "NameView" notification lets views
        /// showing that name refresh, since setting Preset.Name alone does not raise it here.
        /// </summary>
        protected virtual void EditPreset()
        {
            var dialog = new StringEditDialogViewModel(Resources.EditCameraPreset, SelectedPreset.Preset.Name,
                Resources.NameDD, s => !string.IsNullOrWhiteSpace(s));
            if (VisualRadioDialogManager.ShowDialog(dialog, GetCurrentWindowFunc.Invoke()) != true) return;

            SelectedPreset.Preset.Name = dialog.Value;
            SelectedPreset.ManualFirePropertyChanged("NameView");
        }

        /// <summary>
        /// Checks again for a null preset or one already removed from this device. Then the user
        /// confirms through up to three prompts: scenes that use the preset, external actions that
        /// use it, and the final delete question. Stopping at any prompt leaves the list unchanged.
        /// Removal and clearing the selection happen only inside the confirmed action.
        /// </summary>
        private void DeletePreset()
        {
            var config = SelectedPreset;
            if (config == null || !DeviceConfig.Presets.Contains(config)) return;
            if (!MessageBoxHelper.AskToContinueIfErrors(Resources.ThisPresetIsUsedInScenesDD, _pluginConfig.GetRelationScenes(config)))
                return;
            if (!MessageBoxHelper.AskToContinueIfErrors(Resources.ThisPresetIsUsedInExternalActionsDD, _pluginConfig.GetRelationExternalActions(config)))
                return;
            MessageBoxHelper.AskToExecuteAction(Resources.DeletePresetQuestion, () =>
            {
                DeviceConfig.Presets.Remove(config);
                SelectedPreset = null;
            });
        }

        private bool SomePresetSelected()
        {
            return SelectedPreset != null;
        }


        /// <summary>
        /// Sends the selected preset to the driver. Nothing in the view model changes until the
        /// camera reports its new state.
        /// </summary>
        private void ApplyPreset()
        {
            CameraDriver.ApplyPreset(SelectedPreset.Preset);
        }

        /// <summary>
        /// After confirmation, the driver overwrites the selected preset's stored state with the
        /// camera's current state. The preset's name and id are not touched here.
        /// </summary>
        private void SaveStateToPreset()
        {
            MessageBoxHelper.AskToExecuteAction(Resources.SaveCurrentStateToPresetQuestion, () =>
            {
                CameraDriver.SavePreset(SelectedPreset.Preset);
            });
        }

        #endregion

        #region init

        /// <summary>
        /// Runs on the UI thread through the dispatcher. It writes speed and gain through
        /// UpdateUpDownValue and white balance through its field, so values reported by the camera
        /// are shown without being sent back.
        /// </summary>
        protected virtual void Update(ICameraState state)
        {
            IsOn = state.IsConnected;
            UpdateUpDownValue(CameraEngineType.PanSpeed, state.PanSpeed);
            UpdateUpDownValue(CameraEngineType.TiltSpeed, state.TiltSpeed);
            UpdateUpDownValue(CameraEngineType.ZoomSpeed, state.ZoomSpeed);
            UpdateUpDownValue(CameraEngineType.FocusSpeed, state.FocusSpeed);

            IsFocusAutoMode = state.FocusMode == CameraFocusType.Auto;
            FocusToggleText = IsFocusAutoMode ? Resources.Auto : Resources.Manual;
         
            IsFullAutoMode = state.ExposureMode == VisualRadioPlugin.Drivers.CameraExposureMode.Auto;
            FullAutoText = IsFullAutoMode ? Resources.FullAuto : Resources.Manual;
        
            // The notification fires even when the mode is unchanged, so bound selectors always
            // resync to the camera's reported mode.
            _whiteBalanceType = state.WhiteBalanceMode;
            OnPropertyChanged(nameof(WhiteBalanceType));
            switch (WhiteBalanceType)
            {
                case CameraWhiteBalanceType.Auto:
                case CameraWhiteBalanceType.Indoor:
                case CameraWhiteBalanceType.Outdoor:
                    WhiteBalanceValue = WhiteBalanceType.ToString("G");
                    break;
                case CameraWhiteBalanceType.ColorTemperature:
                    // For colour temperature the display text comes from the driver's formatting
                    // of the raw value. A null result is shown as CameraState.NOT_APPLICABLE.
                    WhiteBalanceValue = CameraDriver.GetCustomValue(CameraEngineType.ColorTempValue, state.ColorTempValue) ?? CameraState.NOT_APPLICABLE;
                    break;
                case CameraWhiteBalanceType.Manual:
                    WhiteBalanceValue = WhiteBalanceType.ToString("G");
                    // Red and blue gain are refreshed only in Manual mode. In other modes the last
                    // known gains stay on display.
                    UpdateUpDownValue(CameraEngineType.RedGainValue, state.RedGainValue);
                    UpdateUpDownValue(CameraEngineType.BlueGainValue, state.BlueGainValue);
                    break;
                // High and Low keep the previous WhiteBalanceValue text.
                case CameraWhiteBalanceType.High:
                case CameraWhiteBalanceType.Low:
                    break;
            }
        }

        /// <summary>
        /// Reads all six adjustable values once, at construction. Ranges are not refreshed
        /// afterwards, even when the camera reports new state.
        /// </summary>
        private void InitValues()
        {
            InitUpDownValue(CameraEngineType.PanSpeed);
            InitUpDownValue(CameraEngineType.TiltSpeed);
            InitUpDownValue(CameraEngineType.ZoomSpeed);
            InitUpDownValue(CameraEngineType.FocusSpeed);

            InitUpDownValue(CameraEngineType.RedGainValue);
            InitUpDownValue(CameraEngineType.BlueGainValue);
        }

        /// <summary>
        /// Stores the range bounds before the value, so a bound up-down control knows its limits
        /// before the value is applied.
        /// </summary>
        private void InitUpDownValue(CameraEngineType type)
        {
            var engine_value = CameraDriver.GetEngineValue(type);
            InitMinMaxUpDownValue(type, engine_value);
            UpdateUpDownValue(type, engine_value.Value);
        }

        private void InitMinMaxUpDownValue(CameraEngineType type, EngineValue engine_value)
        {
            switch (type)
            {
                case CameraEngineType.PanSpeed:
                    PanSpeedMin = engine_value.Min;
                    PanSpeedMax = engine_value.Max;
                    break;
                case CameraEngineType.TiltSpeed:
                    TiltSpeedMin = engine_value.Min;
                    TiltSpeedMax = engine_value.Max;
                    break;
                case CameraEngineType.ZoomSpeed:
                    ZoomSpeedMin = engine_value.Min;
                    ZoomSpeedMax = engine_value.Max;
                    break;
                case CameraEngineType.FocusSpeed:
                    FocusSpeedMin = engine_value.Min;
                    FocusSpeedMax = engine_value.Max;
                    break;
                case CameraEngineType.RedGainValue:
                    RedGainValueMin = engine_value.Min;
                    RedGainValueMax = engine_value.Max;
                    break;
                case CameraEngineType.BlueGainValue:
                    BlueGainValueMax = engine_value.Max;
                    BlueGainValueMin = engine_value.Min;
                    break;
            }
        }

        /// <summary>
        /// Writes backing fields directly and skips the driver-calling setters. An equal value
        /// returns early without a notification. Types not listed here, such as ColorTempValue, are
        /// ignored.
        /// </summary>
        private void UpdateUpDownValue(CameraEngineType type, int value)
        {
            switch (type)
            {
                case CameraEngineType.PanSpeed:
                    if (_panSpeed == value) return;
                    _panSpeed = value;
                    OnPropertyChanged(nameof(PanSpeed));
                    break;
                case CameraEngineType.TiltSpeed:
                    if (_tiltSpeed == value) return;
                    _tiltSpeed = value;
                    OnPropertyChanged(nameof(TiltSpeed));
                    break;
                case CameraEngineType.ZoomSpeed:
                    if (_zoomSpeed == value) return;
                    _zoomSpeed = value;
                    OnPropertyChanged(nameof(ZoomSpeed));
                    break;
                case CameraEngineType.FocusSpeed:
                    if (_focusSpeed == value) return;
                    _focusSpeed = value;
                    OnPropertyChanged(nameof(FocusSpeed));
                    break;
                case CameraEngineType.RedGainValue:
                    if (_redGainValue == value) return;
                    _redGainValue = value;
                    OnPropertyChanged(nameof(RedGainValue));
                    break;
                case CameraEngineType.BlueGainValue:
                    if (_blueGainValue == value) return;
                    _blueGainValue = value;
                    OnPropertyChanged(nameof(BlueGainValue));
                    break;
            }
        }

        #endregion

        #region Dispose

        private DevicePresetConfig _selectedPreset;


        /// <summary>
        /// The view model owns the driver: managed disposal detaches the handler first, so no later
        /// state event reaches a disposed view model, and then disposes the driver. Any exception
        /// from either step is swallowed, and the object is still marked disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                try
                {
                    CameraDriver.StateChanged -= OnCameraStateChanged;
                    CameraDriver.Dispose();
                }
                catch
                {
                    // ignored
                }
            }

            _disposed = true;
        }


        /// <summary>
        /// Standard dispose entry point. Finalization is suppressed because all cleanup has already
        /// run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region commands

        /// <summary>
        /// All commands are created once in the constructor and never replaced, so bindings can
        /// read them a single time.
        /// </summary>
        public ICommand ShowProtocolInfoCommand { get; }
        public ICommand CameraMoveCommand { get; }
        public ICommand CameraZoomCommand { get; }
        public ICommand CameraToggleFocusAutoModeCommand { get; }
        public ICommand CameraFocusCommand { get; }
        public ICommand CameraExposureModeCommand { get; }
        public ICommand CameraIrisCommand { get; }
        public ICommand CameraShutterCommand { get; }
        public ICommand CameraGainCommand { get; }
        public ICommand CameraWhiteBalanceCommand { get; }
        public ICommand AddPresetCommand { get; }
        public ICommand EditPresetCommand { get; }
        public ICommand DeletePresetCommand { get; }
        public ICommand ApplyPresetCommand { get; }
        public ICommand RewritePresetCommand { get; }

        #endregion
    }
}
