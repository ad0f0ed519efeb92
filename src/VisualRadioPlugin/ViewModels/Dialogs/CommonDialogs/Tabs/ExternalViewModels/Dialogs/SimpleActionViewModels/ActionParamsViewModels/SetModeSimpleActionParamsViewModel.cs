/*
 * Edits the mode of a set-mode action through a list of the ModeAction values and their
 * descriptions. Each choice is written straight into the action parameters, so
 * UpdateParamsFromViewModel has nothing left to copy.
 */
using System.Collections.Generic;
using System.Linq;
using CommonUtils.Helpers;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs.SimpleActionViewModels.ActionParamsViewModels
{
    public class SetModeSimpleActionParamsViewModel : BaseActionParamsViewModel
    {
        #region ActionParams

        public SetModeSimpleActionParams ActionParams { get; }

        #endregion ActionParams

        #region ViewModel

        public List<CommonUtils.Helpers.ValueDescription> ModeDescriptions { get; set; }

        private CommonUtils.Helpers.ValueDescription _selectedMode;
        public CommonUtils.Helpers.ValueDescription SelectedMode
        {
            get
            {
                return _selectedMode;
            }
            set
            {
                if (Equals(value, _selectedMode))
                {
                    return;
                }

                _selectedMode = value;
                // A null selection stores ModeAction.Off.
                ActionParams.Mode = (ModeAction)(_selectedMode?.Value ?? ModeAction.Off);
                OnPropertyChanged();
            }
        }

        public int ModeEnumIndex
        {
            get
            {
                // Negative mode values read as index 0.
                return System.Math.Max((int)ActionParams.Mode, 0);
            }
            set
            {
                // Only defined enum values are stored. For any other index the property change is
                // raised, which makes bound views reread the current index.
                if (System.Enum.IsDefined(typeof(ModeAction), value))
                {
                    ActionParams.Mode = (ModeAction)value;
                }
                else
                {
                    OnPropertyChanged();
                }
            }
        }

        #endregion ViewModel

        public SetModeSimpleActionParamsViewModel(SetModeSimpleActionParams action_params, PluginConfig plugin_config) : base(plugin_config)
        {
            ActionParams = action_params;

            ModeDescriptions = EnumHelper.GetAllValuesAndDescriptions(typeof(ModeAction)).ToList();
            // The initial selection is the description whose value matches the stored mode. If
            // none matches, the selection stays null and the stored mode is left unchanged,
            // because the setter ignores an unchanged null.
            SelectedMode = ModeDescriptions.FirstOrDefault(x => System.Convert.ToUInt32(x.Value) == (int)ActionParams.Mode);
        }

        public override void UpdateParamsFromViewModel()
        {
        }
    }
}
