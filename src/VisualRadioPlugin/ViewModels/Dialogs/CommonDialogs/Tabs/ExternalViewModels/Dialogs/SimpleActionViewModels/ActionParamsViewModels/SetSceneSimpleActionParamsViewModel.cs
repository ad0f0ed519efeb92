/*
 * Edits which scene a scene-activation action targets through a two-step choice. First comes a
 * mixer, which narrows the scene list to that mixer's scenes. Then comes a scene, whose Id and
 * Name are written into the action parameters whenever the scene selection changes.
 */
using System.Collections.Generic;
using System.Linq;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels
{
    public class SetSceneSimpleActionParamsViewModel : BaseActionParamsViewModel
    {
        #region ActionParams

        public ActivateSceneSimpleActionParams ActionParams { get; }

        #endregion ActionParams

        #region ViewModel

        private MixerConfig _selectedMixerConfig;
        public MixerConfig SelectedMixerConfig
        {
            get
            {
                return _selectedMixerConfig;
            }
            set
            {
                if (Equals(value, _selectedMixerConfig))
                {
                    return;
                }

                _selectedMixerConfig = value;
                // Changing the mixer clears the scene first. Through the scene setter this resets
                // SceneId to -1 and SceneName to null before the scene list is rebuilt for the new
                // mixer.
                SelectedSceneConfig = null;
                SelectedMixerSceneConfigs = PluginConfig.Scenes.Where(x => x.MixerId == _selectedMixerConfig?.Id).ToList();
                OnPropertyChanged();
            }
        }

        private List<SceneConfig> _selectedMixerSceneConfigs;
        public List<SceneConfig> SelectedMixerSceneConfigs
        {
            get
            {
                return _selectedMixerSceneConfigs;
            }
            set
            {
                if (Equals(value, _selectedMixerSceneConfigs))
                {
                    return;
                }

                _selectedMixerSceneConfigs = value;
                OnPropertyChanged();
            }
        }


        private SceneConfig _selectedSceneConfig;
        public SceneConfig SelectedSceneConfig
        {
            get
            {
                return _selectedSceneConfig;
            }
            set
            {
                if (Equals(value, _selectedSceneConfig))
                {
                    return;
                }

                _selectedSceneConfig = value;
                UpdateParamsFromViewModel();
                OnPropertyChanged();
            }
        }

        #endregion ViewModel

        public SetSceneSimpleActionParamsViewModel(ActivateSceneSimpleActionParams action_params, PluginConfig plugin_config) : base(plugin_config)
        {
            ActionParams = action_params;

            SceneConfig scene_config = PluginConfig.Scenes.FirstOrDefault(x => x.Id == ActionParams.SceneId);

            // The mixer must be set before the scene, because setting the mixer clears the scene
            // selection. When no scene with the stored SceneId exists, both selections stay null,
            // the scene list is never built, and the stored SceneId and SceneName are left as they
            // were.
            SelectedMixerConfig = PluginConfig.Mixers.FirstOrDefault(x => x.Id == scene_config?.MixerId);
            SelectedSceneConfig = scene_config;
        }

        public override void UpdateParamsFromViewModel()
        {
            // When no scene is selected, it is stored as SceneId -1 with a null name.
            ActionParams.SceneId = SelectedSceneConfig?.Id ?? -1;
            ActionParams.SceneName = SelectedSceneConfig?.Name;
        }
    }
}
