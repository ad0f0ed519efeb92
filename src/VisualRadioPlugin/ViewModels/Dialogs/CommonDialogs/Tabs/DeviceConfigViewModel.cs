/*
 * Wraps a DeviceConfig with two bindable flags: whether the device is active and whether it is in
 * the current scene. Each flag raises a change notification only when its value actually changes.
 * The config reference is fixed at construction.
 */
using CommonUtils;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs
{
    /// <inheritdoc />
    /// <summary>
    /// Модель отображения конфига коннекта к устройству.
    /// </summary>
    public class DeviceConfigViewModel : BaseNotifier
    {
        private bool _isActive;
        private bool _containsInScene;

        /// <summary>
        /// Конфиг устройства.
        /// </summary>
        public DeviceConfig DeviceConfig { get; }

        /// <summary>
        /// Флаг активности устройства.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;

            set
            {
                // An equal value returns early, so bindings are not notified for no-op
                // assignments.
                if (value == _isActive)
                {
                    return;
                }

                _isActive = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Флаг наличия устройства в текущей сцене.
        /// </summary>
        public bool ContainsInScene
        {
            get => _containsInScene;

            set
            {
                // Same guard as IsActive: assigning the current value raises nothing.
                if (value == _containsInScene)
                {
                    return;
                }

                _containsInScene = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The given config is stored as is, and both flags start as false.
        /// </summary>
        public DeviceConfigViewModel(DeviceConfig device_config)
        {
            DeviceConfig = device_config;
        }
    }
}
