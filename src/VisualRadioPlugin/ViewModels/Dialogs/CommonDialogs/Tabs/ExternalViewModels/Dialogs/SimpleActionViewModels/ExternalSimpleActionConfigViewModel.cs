/*
 * Wraps a simple action config for editing and keeps a parameters view model that matches its
 * params type. The constructor and the Type setter both rebuild that child by matching on the
 * runtime type of ActionConfig.ActionParams. Changing Type first swaps in a fresh params object
 * built for the new type, so earlier parameter values are dropped. The plugin config is only held
 * so it can be passed to each child. UpdateParamsFromViewModel forwards to the child, if one
 * exists.
 */
using System;
using CommonUtils;
using CommonUtils.Helpers;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels
{
    public class ExternalSimpleActionConfigViewModel : BaseNotifier
    {
        private readonly PluginConfig _pluginConfig;
        private BaseActionParamsViewModel _actionParamsViewModel;

        public SimpleActionConfig ActionConfig { get; }

        public BaseActionParamsViewModel ActionParamsViewModel
        {
            get => _actionParamsViewModel;
            set
            {
                // Reference equality skips the change notification when the same child is assigned
                // again.
                if (Equals(value, _actionParamsViewModel)) return;
                _actionParamsViewModel = value;
                OnPropertyChanged();
            }
        }

        public SimpleActionType Type
        {
            get => ActionConfig.Type;
            set
            {
                if (value == ActionConfig.Type) return;
                // The name counts as generated when it is empty or still equals the old type's
                // description. It must be read before Type is overwritten, because afterwards the
                // old description cannot be recovered. Example: if the name still equals the old
                // type's description, it becomes the new type's description. A name the user typed
                // is kept.
                var is_generated_name = string.IsNullOrEmpty(ActionConfig.Name)
                                        || ActionConfig.Name == ActionConfig.Type.GetDescription();
                ActionConfig.Type = value;
                if (is_generated_name)
                {
                    ActionConfig.Name = value.GetDescription();
                }
                // This replaces the params with a new object for the new type, discarding the old
                // values. It has to run before CreateActionParamsViewModel, which reads
                // ActionParams to choose the child.
                ActionConfig.ActionParams = SimpleActionConfigFactory.BuildParamsByType(value);
                CreateActionParamsViewModel();
                OnPropertyChanged();
            }
        }

        public ExternalSimpleActionConfigViewModel(SimpleActionConfig config, PluginConfig plugin_config)
        {
            _pluginConfig = plugin_config;
            // A null config fails here with NullReferenceException, carrying the parameter name as
            // its message.
            ActionConfig = config ?? throw new NullReferenceException(nameof(config));
            CreateActionParamsViewModel();
        }

        public void UpdateParamsFromViewModel()
        {
            // When the params type matched no case, there is no child and this does nothing.
            ActionParamsViewModel?.UpdateParamsFromViewModel();
        }

        #region -- Модели для параметров --

        private void CreateActionParamsViewModel()
        {
            // The first case whose type matches wins, so a params class that derives from another
            // listed one must appear above its base. Otherwise it would get the base's view model.
            switch (ActionConfig?.ActionParams)
            {
                case SetMixerModeSimpleActionParams mixer_mode_params:
                    ActionParamsViewModel = new SetMixerModeSimpleActionParamsViewModel(mixer_mode_params, _pluginConfig);
                    break;
                case SetSceneModeSimpleActionParams scene_mode_params:
                    ActionParamsViewModel = new SetSceneModeSimpleActionParamsViewModel(scene_mode_params, _pluginConfig);
                    break;
                case SetModeSimpleActionParams mode_params:
                    ActionParamsViewModel = new SetModeSimpleActionParamsViewModel(mode_params, _pluginConfig);
                    break;
                case SetLowerThirdTextsSimpleActionParams lower_third_texts_params:
                    ActionParamsViewModel = new SetLowerThirdTextsExternalActionParamsViewModel(lower_third_texts_params, _pluginConfig);
                    break;
                case ActivateSceneSimpleActionParams activate_split_scene_params:
                    ActionParamsViewModel = new SetSceneSimpleActionParamsViewModel(activate_split_scene_params, _pluginConfig);
                    break;
                case SetSourceSimpleActionParams set_source_params:
                    ActionParamsViewModel = new SetSourceSimpleActionParamsViewModel(set_source_params, _pluginConfig);
                    break;
                case PlayMixerSourceWithTextsSimpleActionParams play_mixer_source_with_params_params:
                    ActionParamsViewModel = new PlayMixerSourceWithTextsSimpleActionParamsViewModel(play_mixer_source_with_params_params, _pluginConfig);
                    break;
                case PlayMixerSourceSimpleActionParams play_mixer_source_params:
                    ActionParamsViewModel = new PlayMixerSourceSimpleActionParamsViewModel(play_mixer_source_params, _pluginConfig);
                    break;
                case ActivateDevicePresetSimpleActionParams device_preset_params:
                    ActionParamsViewModel = new ActivateDevicePresetActionParamsViewModel(device_preset_params, _pluginConfig);
                    break;
                case SendCustomVmixCommandSimpleActionParams send_custom_vmix_command:
                    ActionParamsViewModel = new SendCustomVmixCommandSimpleActionParamsViewModel(send_custom_vmix_command, _pluginConfig);
                    break;
                // Null params, or a type not listed above, leaves no child. Assigning null still
                // raises a change notification if a child existed before.
                default:
                    ActionParamsViewModel = null;
                    break;
            }
        }

        #endregion
    }
}
