/*
 * Stores a scene id and an optional source id, where null leaves the source unset. The class
 * declares ISceneBaseAction like ActivateSceneSimpleActionParams.
 */
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SetSourceSimpleActionParams : BaseSimpleActionParam, ISceneBaseAction
    {
        private int _sceneId;
        private int? _sourceId;

        [JsonProperty(PropertyName = "sceneId")]
        public int SceneId
        {
            get { return _sceneId; }
            set
            {
                if (value == _sceneId) return;
                _sceneId = value;
                OnPropertyChanged(nameof(SceneId));
            }
        }

        [JsonProperty(PropertyName = "sourceId")]
        public int? SourceId
        {
            get { return _sourceId; }
            set
            {
                if (value == _sourceId) return;
                _sourceId = value;
                OnPropertyChanged(nameof(SourceId));
            }
        }

        public override string ToString()
        {
            // Always returns an empty string, so SimpleActionConfig.ToString shows only the type
            // description for this action.
            return string.Empty;
        }
    }
}
