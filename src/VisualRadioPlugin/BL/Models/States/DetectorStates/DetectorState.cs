/*
 * Holds one detector's two live flags, the debounced IsActive and the raw ExternalDeviceIsActive,
 * with change notification. The fields are volatile because DetectorMicroBrain's timer callbacks
 * write IsActive from thread-pool threads while other threads read it.
 */
using CommonUtils;
using VisualRadioPlugin.BL.Models.Configs;

namespace VisualRadioPlugin.BL.Models.States.DetectorStates
{
    public class DetectorState : BaseNotifier
    {
        private volatile bool _isActive;
        private volatile bool _externalDeviceIsActive;

        public DetectorConfig Config { get; }

        public DetectorState(DetectorConfig config)
        {
            Config = config;
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (value == _isActive)
                    return;

                _isActive = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsActive));
            }
        }
        
        public bool ExternalDeviceIsActive
        {
            get => _externalDeviceIsActive;
            set
            {
                if (value == _externalDeviceIsActive)
                    return;

                _externalDeviceIsActive = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ExternalDeviceIsActive));
            }
        }
    }
}
