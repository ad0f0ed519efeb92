/*
 * Holds the live runtime state of one scene: the active source, mode toggles, output switches, an
 * optional default transition and one DetectorState for each configured detector. Each setter
 * returns early on an unchanged value, so PropertyChanged fires only on real changes. Every toggle
 * starts false and ActiveSourceId starts null. The config's on-by-default flags are not applied by
 * this constructor.
 */
using System.Collections.Generic;
using System.Linq;
using CommonUtils;
using CommonUtils.Annotations;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.DetectorStates;

namespace VisualRadioPlugin.BL.Models.States.SceneStates
{
    public class SceneState : BaseNotifier
    {
        #region Properties

        /// <summary>
        /// The full config this state was built from. It is fixed for the object's lifetime.
        /// </summary>
        public SceneFullConfig SceneConfig { get; }

        private int? _activeSourceId;

        public int? ActiveSourceId
        {
            get => _activeSourceId;
            set
            {
                // Lifted int? comparison: null equals null, so clearing an already-null ID raises
                // nothing, while null to 3 does.
                if (value == _activeSourceId)
                    return;

                _activeSourceId = value;
                OnPropertyChanged();
            }
        }

        private bool _autoMode;

        public bool AutoMode
        {
            get => _autoMode;
            set
            {
                if (value == _autoMode)
                    return;

                _autoMode = value;
                OnPropertyChanged();
            }
        }

        private bool _emergencyMode;

        public bool EmergencyMode
        {
            get => _emergencyMode;
            set
            {
                if (value == _emergencyMode)
                    return;

                _emergencyMode = value;
                OnPropertyChanged();
            }
        }

        private bool _showLowerThirdMode;

        public bool ShowLowerThirdMode
        {
            get => _showLowerThirdMode;
            set
            {
                if (value == _showLowerThirdMode)
                    return;

                _showLowerThirdMode = value;
                OnPropertyChanged();
            }
        }

        private bool _showGraphicsMode;

        public bool ShowGraphicsMode
        {
            get => _showGraphicsMode;
            set
            {
                if (value == _showGraphicsMode)
                    return;

                _showGraphicsMode = value;
                OnPropertyChanged();
            }
        }

        private bool _streamEnabled;

        public bool StreamEnabled
        {
            get => _streamEnabled;
            set
            {
                if (value == _streamEnabled)
                    return;

                _streamEnabled = value;
                OnPropertyChanged();
            }
        }


        private bool _recordEnabled;

        public bool RecordEnabled
        {
            get => _recordEnabled;
            set
            {
                if (value == _recordEnabled)
                    return;

                _recordEnabled = value;
                OnPropertyChanged();
            }
        }


        private bool _podcastEnabled;

        public bool PodCastEnabled
        {
            get => _podcastEnabled;
            set
            {
                if (value == _podcastEnabled)
                    return;

                _podcastEnabled = value;
                OnPropertyChanged();
            }
        }

        private SourceTransitionConfig _defaultSourceTransition;

        [CanBeNull]
        public SourceTransitionConfig DefaultSourceTransition
        {
            get => _defaultSourceTransition;
            set
            {
                // SourceTransitionConfig has no Equals override, so this compares references. A
                // new instance with the same type and duration still raises PropertyChanged.
                if (value == _defaultSourceTransition)
                    return;

                _defaultSourceTransition = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Keyed by DetectorConfig.Id. DetectorMicroBrain looks up its state here by the same Id.
        /// </summary>
        public IReadOnlyDictionary<int, DetectorState> DetectorStates { get; }

        #endregion

        #region .ctor

        public SceneState(SceneFullConfig scene_config)
        {
            SceneConfig = scene_config;
            // ToDictionary throws ArgumentException if two detector configs share an Id, and
            // throws if DetectorConfigs is null. With an empty list the dictionary is empty.
            DetectorStates = scene_config.DetectorConfigs.ToDictionary(x => x.Id, x => new DetectorState(x));
        }

        #endregion
    }
}
