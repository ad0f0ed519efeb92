/*
 * Edits one camera connection config and lets the user test it before saving. The constructor
 * records protocol/host/port hash codes of the other known devices so that saving can reject
 * duplicates. A null config becomes a new Visca config. The check command builds drivers for
 * clones of the config and polls until one reports a connected state or a 5-second limit expires,
 * then reports the result on the UI thread. Validation blocks the command and saving while a check
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using VisualRadioPlugin.BL.Components.Specific.Devices.Utils;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Drivers;
using VisualRadioPlugin.Utils;

namespace VisualRadioPlugin.ViewModels.Dialogs.Configs
{
    [SuppressMessage("ReSharper", "RedundantAssignment")]
    public class DeviceConnectionEditDialogViewModel : BaseEditorDialogViewModel
    {
        private readonly List<int> _existConnectionHashes;
        /// <summary>
        /// Every change on the current config is forwarded through ConfigPropertyChanged.
        /// </summary>
        private DeviceConfig _deviceConfigModel;
        private string _nameLabel;
        private bool _tryToDetectAutomatically;
        /// <summary>
        /// Shared by the polling loops and state handlers of every concurrent attempt, and reset at
        /// the start of each check.
        /// </summary>
        private bool _isConnected;
        private bool _isConnectionInProgress;
        private CancellationTokenSource _cancellationTokenSource;

        /// <inheritdoc />
        public DeviceConnectionEditDialogViewModel(IEnumerable<DeviceConfig> device_configs, DeviceConfig model_config = null)
        {
            // device_configs is enumerated once here and must not be null.
            _existConnectionHashes = device_configs
                .Select(x => x.GetProtocolHostPortHashCode())
                .ToList();

            if (model_config == null)
            {
                DeviceConfigModel = new DeviceConfig
                {
                    Name = Properties.Resources.NewCamera,
                    ProtocolType = CameraProtocolType.Visca
                };
            }
            else
            {
                DeviceConfigModel = model_config;

                // Remove drops a single occurrence, so an edited device does not collide with its
                // own entry. If another device has the same hash, one copy stays and saving is
                // still refused.
                _existConnectionHashes.Remove(model_config.GetProtocolHostPortHashCode());
            }

            CameraProtocolTypes = new List<CameraProtocolType>
            {
                CameraProtocolType.Visca,
                CameraProtocolType.TeleView,
                CameraProtocolType.DataVideo,
                CameraProtocolType.Canon,
                CameraProtocolType.PtzOptics,
                CameraProtocolType.ViscaJvc,
                CameraProtocolType.Panasonic,
                CameraProtocolType.Emulation
            };

            WindowTitle = model_config == null ? Properties.Resources.AddDeviceConfig : Properties.Resources.EditDeviceConfig;

            SetNameLabel();

            // CheckViewModel is passed with the check, and exceptions from the command are logged
            // through PluginLog.
            CheckConnectionCommand = new AsyncCommand(CheckConnection, CheckViewModel, e => PluginLog.LogException(e));
        }

        /// <summary>
        /// Типы протокола камеры.
        /// </summary>
        public List<CameraProtocolType> CameraProtocolTypes { get; }

        /// <summary>
        /// Настройки камеры.
        /// </summary>
        public DeviceConfig DeviceConfigModel
        {
            get => _deviceConfigModel;

            set
            {
                if (Equals(value, _deviceConfigModel))
                {
                    return;
                }

                // The old config is unsubscribed before the new one is subscribed, so replaced
                // configs do not keep raising notifications here.
                if (_deviceConfigModel != null)
                {
                    _deviceConfigModel.PropertyChanged -= ConfigPropertyChanged;
                }

                _deviceConfigModel = value;

                if (_deviceConfigModel != null)
                {
                    _deviceConfigModel.PropertyChanged += ConfigPropertyChanged;
                }

                OnPropertyChanged();
            }
        }

        private void ConfigPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetNameLabel();
            // Any change inside the config re-raises DeviceConfigModel, so bindings to the whole
            // object refresh.
            OnPropertyChanged(nameof(DeviceConfigModel));
        }

        /// <summary>
        /// Автоматическое определение параметров(активно только для диапазонных камер).
        /// </summary>
        public bool TryToDetectAutomatically
        {
            get => _tryToDetectAutomatically;

            set
            {
                if (value == _tryToDetectAutomatically)
                {
                    return;
                }

                _tryToDetectAutomatically = value;
                OnPropertyChanged(nameof(TryToDetectAutomatically));
            }
        }

        /// <summary>
        /// Текст в окне имени камеры.
        /// </summary>
        public string NameLabel
        {
            get => _nameLabel;

            private set
            {
                if (value == _nameLabel)
                {
                    return;
                }

                _nameLabel = value;
                OnPropertyChanged(nameof(NameLabel));
            }
        }

        private void SetNameLabel()
        {
            // The label is the same resource string whatever the config holds.
            NameLabel = Properties.Resources.NameDD;
        }

        /// <summary>
        /// Флаг проверки параметров камер.
        /// </summary>
        public bool IsConnectionInProgress
        {
            get => _isConnectionInProgress;

            set
            {
                if (value == _isConnectionInProgress)
                {
                    return;
                }

                _isConnectionInProgress = value;
                OnPropertyChanged(nameof(IsConnectionInProgress));
            }
        }

        /// <summary>
        /// Заголовок окна.
        /// </summary>
        public sealed override string WindowTitle { get; set; }

        /// <summary>
        /// Проверка коннекта.
        /// </summary>
        public ICommand CheckConnectionCommand { get; set; }

        /// <summary>
        /// Проверка коннекта.
        /// </summary>
        private async Task CheckConnection()
        {
            // While this is true, CheckViewModel returns false.
            IsConnectionInProgress = true;
            _isConnected = false;

            try
            {
                // The single 5-second token bounds the whole check: every polling loop in
                // TryConnect and the extra 1-second pause that follows.
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                {
                    await TryConnect(cts.Token);
                    // The 1-second pause is also cancelled if the token expires first.
                    await Task.Delay(1000, cts.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // out of cts and we are done
            }
            catch (Exception e)
            {
                PluginLog.LogException(e);
            }
            finally
            {
                // Dispatch has been used to remove an error from accessing a wrong thread
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(AfterCheckConnection);
            }
        }

        /// <summary>
        /// Завершение проверки коннекта.
        /// </summary>
        private void AfterCheckConnection()
        {
            IsConnectionInProgress = false;
            // Auto-detection is switched off after every check, whatever the outcome.
            TryToDetectAutomatically = false;

            System.Windows.MessageBox.Show(CurrentWindow,
                _isConnected ? Properties.Resources.ConnectionEstablished : Properties.Resources.ConnectionError,
                Properties.Resources.Information, System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Подключиться для проверки настроек.
        /// </summary>
        private async Task TryConnect(CancellationToken token)
        {
            // Auto-detection is forced off for these four protocols.
            if (DeviceConfigModel.ProtocolType == CameraProtocolType.Panasonic
                || DeviceConfigModel.ProtocolType == CameraProtocolType.Canon
                || DeviceConfigModel.ProtocolType == CameraProtocolType.ViscaJvc
                || DeviceConfigModel.ProtocolType == CameraProtocolType.PtzOptics)
            {
                TryToDetectAutomatically = false;
            }

            if (TryToDetectAutomatically)
            {
                // Seven attempts with CameraId 1 to 7 run concurrently. Example: a camera answers
                // as id 3. That clone's handler sets DeviceConfigModel.CameraId to 3 and
                // _isConnected to true, and every loop exits on its next 300 ms poll.
                await Task.WhenAll(Enumerable.Range(1, 7)
                    .Select(i =>
                    {
                        var config = DeviceConfigModel.CloneConfigWithoutPresets();
                        config.CameraId = i;
                        return TryConnect(config, token);
                    })
                    .ToList()).ConfigureAwait(false);
            }

            // A final attempt always runs on a clone of the current config, which already carries
            // any detected id. If an earlier attempt has connected, its loop exits after one poll.
            await TryConnect(DeviceConfigModel.CloneConfigWithoutPresets(), token).ConfigureAwait(false);
        }

        private async Task TryConnect(DeviceConfig config, CancellationToken token)
        {
            // The handler ignores senders that are not BaseCameraDriver and states that are not
            // connected.
            EventHandler<ICameraState> onStateChanged = (sender, state) =>
            {
                if (!(sender is BaseCameraDriver))
                {
                    return;
                }

                if (!state.IsConnected)
                {
                    return;
                }

                if (TryToDetectAutomatically)
                {
                    // Only while auto-detecting does a successful clone write its id back into the
                    // edited config.
                    DeviceConfigModel.CameraId = config.CameraId;
                }

                _isConnected = true;
            };

            using (var driver = DeviceDriverFactory.Build(config, TimeSpan.Zero, TimeSpan.FromSeconds(1)))
            {
                // When the factory returns no driver, the attempt ends at once and leaves
                // _isConnected unchanged.
                if (driver == null)
                {
                    return;
                }

                try
                {
                    driver.StateChanged += onStateChanged;

                    await driver.StartAsync();

                    // The do-while always waits at least one 300 ms step, then keeps polling until
                    // some attempt connects or the token throws OperationCanceledException.
                    do
                    {
                        await Task.Delay(300, token);
                    } while (!_isConnected);
                }
                finally
                {
                    // The handler is detached before the using block disposes the driver.
                    driver.StateChanged -= onStateChanged;
                }
            }
        }

        /// <summary>
        /// Модель отображения специфичных данных.
        /// </summary>
        protected override void ModelToViewModel()
        {
        }

        /// <summary>
        /// Проверка корректности введённых данных до закрытия окна.
        /// </summary>
        protected override bool CheckViewModel()
        {
            if (IsConnectionInProgress)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(DeviceConfigModel.Name))
            {
                return false;
            }

            // The port must be an integer from 0 to 65535. Non-numeric text fails.
            if (!int.TryParse(DeviceConfigModel.Port, out var p)
                || p < 0
                || p > 65535)
            {
                return false;
            }

            if (!System.Net.IPAddress.TryParse(DeviceConfigModel.IpAddress, out var ip)
                || ip.ToString() != DeviceConfigModel.IpAddress)
            {
                return false;
            }

            // CameraId 0 is accepted only for protocols other than Visca, TeleView and DataVideo.
            return DeviceConfigModel.CameraId != default(int)
                   || ((DeviceConfigModel.ProtocolType != CameraProtocolType.Visca)
                       && (DeviceConfigModel.ProtocolType != CameraProtocolType.TeleView)
                       && (DeviceConfigModel.ProtocolType != CameraProtocolType.DataVideo));
        }

        protected override bool ViewModelToModel()
        {
            // Hashes here belong to the other devices only, so a match means another device
            // already uses this protocol/host/port. A warning is shown and saving fails.
            if (_existConnectionHashes.Contains(DeviceConfigModel.GetProtocolHostPortHashCode()))
            {
                System.Windows.MessageBox
                    .Show(CurrentWindow, Properties.Resources.DeviceWithCurrentConnectionSettingsIsAlreadyExist,
                        Properties.Resources.Warning, System.Windows.MessageBoxButton.OK);

                return false;
            }

            return true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            // The source is cleared after disposal, so a repeated Dispose does nothing.
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
        }
    }
}
