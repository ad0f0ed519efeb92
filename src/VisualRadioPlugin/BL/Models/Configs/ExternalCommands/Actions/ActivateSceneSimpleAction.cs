/*
 * Stores the scene a scene action refers to, by numeric id and by display name, serialized opt-in
 * under sceneId and sceneName, with setters that notify only on an actual change.
 */
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ActivateSceneSimpleActionParams : BaseSimpleActionParam, ISceneBaseAction
    {
        private int _sceneId;
        private string _sceneName;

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

        [JsonProperty(PropertyName = "sceneName")]
        public string SceneName
        {
            get { return _sceneName; }
            set
            {
                if (value == _sceneName) return;
                _sceneName = value;
                OnPropertyChanged(nameof(SceneName));
            }
        }

        public override string ToString()
        {
            // Returns an empty string when no name is set, which makes SimpleActionConfig.ToString
            // print only the action type.
            return SceneName ?? string.Empty;
        }
    }
}
