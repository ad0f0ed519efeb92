/*
 * Stores what a mixer-source action needs: the mixer and source ids, the source name for display,
 * a transition with its duration, and an optional overlay. The class is the base of
 * PlayMixerSourceWithTextsSimpleActionParams, which inherits all of these keys and the
 * change-notifying setters that fire only when a value differs.
 */
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayMixerSourceSimpleActionParams : BaseSimpleActionParam, IMixerBaseAction
    {
        private int _mixerId;
        private int _mixerSourceId;
        private string _mixerSourceName;
        private int? _overlay;
        private SourceTransition _transition;
        /// <summary>
        /// Initialized to 500 instead of zero, so a freshly built params object and JSON without a
        /// transitionDuration key both end up with 500, because Json.NET only assigns members
        /// present in the input.
        /// </summary>
        private int _transitionDuration = 500;

        [JsonProperty(PropertyName = "mixerId")]
        public int MixerId
        {
            get { return _mixerId; }
            set
            {
                if (value == _mixerId) return;
                _mixerId = value;
                OnPropertyChanged(nameof(MixerId));
            }
        }

        [JsonProperty(PropertyName = "mixerSourceId")]
        public int MixerSourceId
        {
            get { return _mixerSourceId; }
            set
            {
                if (value == _mixerSourceId) return;
                _mixerSourceId = value;
                OnPropertyChanged(nameof(MixerSourceId));
            }
        }

        [JsonProperty(PropertyName = "mixerSourceName")]
        public string MixerSourceName
        {
            get { return _mixerSourceName; }
            set
            {
                if (value == _mixerSourceName) return;
                _mixerSourceName = value;
                OnPropertyChanged(nameof(MixerSourceName));
            }
        }

        [JsonProperty(PropertyName = "transition")]
        public SourceTransition Transition
        {
            get { return _transition; }
            set
            {
                if (value == _transition) return;
                _transition = value;
                OnPropertyChanged(nameof(Transition));
            }
        }

        [JsonProperty(PropertyName = "transitionDuration")]
        public int TransitionDuration
        {
            get { return _transitionDuration; }
            set
            {
                if (value == _transitionDuration) return;
                _transitionDuration = value;
                OnPropertyChanged(nameof(TransitionDuration));
            }
        }

        [JsonProperty(PropertyName = "overlay")]
        public int? Overlay
        {
            get { return _overlay; }
            set
            {
                // This is a lifted nullable comparison. Null against null counts as equal, while
                // null against any number is a change, so clearing the overlay still raises a
                // notice.
                if (value == _overlay) return;
                _overlay = value;
                OnPropertyChanged(nameof(Overlay));
            }
        }

        public override string ToString()
        {
            // May return null, in which case SimpleActionConfig.ToString shows only the type.
            return MixerSourceName;
        }
    }
}
