/*
 * Turns raw external-device activity into a delayed IsActive flag for one detector, using two
 * one-shot timers. A rise in device activity starts the activate timer. A fall starts the
 * deactivate timer. Each edge cancels the other's pending timer, so a pulse shorter than the delay
 * never changes IsActive. The state it writes comes from the scene's dictionary whenever that
 * dictionary holds the detector's Id.
 */
using System;
using System.Linq;
using System.Timers;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.SceneStates;

namespace VisualRadioPlugin.BL.Models.States.DetectorStates
{
    public class DetectorMicroBrain
    {
        public DetectorConfig Config { get; }

        public bool ExternalDeviceIsActive
        {
            get => _detectorState.ExternalDeviceIsActive;
            set
            {
                if (value == _detectorState.ExternalDeviceIsActive)
                    return;

                _detectorState.ExternalDeviceIsActive = value;

                // Example: with an activate delay of 300, a device that turns on and off within
                // 200 stops the rise timer before it fires, so IsActive stays false.
                if (value)
                {
                    _fallTimer?.Stop();
                    _riseTimer?.Start();
                }
                else
                {
                    _riseTimer?.Stop();
                    _fallTimer?.Start();
                }
            }
        }

        public bool IsActive
        {
            get => _detectorState.IsActive;
            private set => _detectorState.IsActive = value;
        }

        private readonly DetectorState _detectorState;
        private readonly Timer _riseTimer;
        private readonly Timer _fallTimer;


        #region .ctor

        public DetectorMicroBrain(DetectorConfig config, SceneConfig scene_config, SceneState scene_state)
        {
            // Reusing the scene's DetectorState means SceneState observers see these changes. If
            // config.Id is missing, the fresh state is private to this object.
            _detectorState =
                scene_state.DetectorStates.ContainsKey(config.Id)
                    ? scene_state.DetectorStates[config.Id]
                    : new DetectorState(config);

            // System.Timers.Timer rejects an interval of zero or less. Math.Max turns a 0 or
            // negative delay into 1. AutoReset false makes the timer fire once per Start.
            _riseTimer = new Timer(Math.Max(scene_config.DetectorActivateDelay, 1)) {AutoReset = false};
            // Elapsed runs on a thread-pool thread, so IsActive is written off the caller's
            // thread.
            _riseTimer.Elapsed += (sender, args) => { IsActive = true; };

            _fallTimer = new Timer(Math.Max(scene_config.DetectorDeactivateDelay, 1)) {AutoReset = false};
            _fallTimer.Elapsed += (sender, args) => { IsActive = false; };

            Config = config;
        }

        #endregion
    }
}
