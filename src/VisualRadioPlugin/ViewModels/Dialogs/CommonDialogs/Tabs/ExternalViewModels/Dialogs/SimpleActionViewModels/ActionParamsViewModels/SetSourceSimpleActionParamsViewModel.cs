/*
 * Edits the parameters of a set-source action: the user picks a scene, then one of its sources,
 * both from the plugin config. Their ids are written back to the parameters object only when
 * UpdateParamsFromViewModel is called, so the parameters stay untouched until then.
 */
using System.Linq;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels
{
    public class SetSourceSimpleActionParamsViewModel : BaseActionParamsViewModel
    {
        #region ActionParams

        public SetSourceSimpleActionParams ActionParams { get; }

        #endregion ActionParams

        #region ViewModel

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
                // Because this clears the source, any code that sets both must set the scene
                // first.
                SelectedSceneSourceConfig = null;   // a source belongs to one scene
                OnPropertyChanged();
            }
        }

        private SceneSourceConfig _selectedSceneSourceConfig;
        public SceneSourceConfig SelectedSceneSourceConfig
        {
            get
            {
                return _selectedSceneSourceConfig;
            }
            set
            {
                if (Equals(value, _selectedSceneSourceConfig))
                {
                    return;
                }

                _selectedSceneSourceConfig = value;
                OnPropertyChanged();
            }
        }

        #endregion ViewModel

        public SetSourceSimpleActionParamsViewModel(SetSourceSimpleActionParams action_params, PluginConfig plugin_config) : base(plugin_config)
        {
            ActionParams = action_params;
            // A SceneId that matches no scene leaves both selections null.
            SelectedSceneConfig = PluginConfig.Scenes.FirstOrDefault(x => x.Id == ActionParams.SceneId);
            // This must follow the scene assignment, which would otherwise wipe it, and the source
            // is looked up only within the chosen scene.
            SelectedSceneSourceConfig = SelectedSceneConfig?.Sources.FirstOrDefault(x => x.Id == ActionParams.SourceId);
        }

        public override void UpdateParamsFromViewModel()
        {
            // -1 marks "none": picking a scene but no source stores that scene's id with SourceId
            // -1.
            ActionParams.SceneId = SelectedSceneConfig?.Id ?? -1;
            ActionParams.SourceId = SelectedSceneSourceConfig?.Id ?? -1;
        }
    }
}
