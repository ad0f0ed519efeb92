/*
 * Edits one external condition config, with each optional filter exposed as an on/off toggle. A
 * toggle reads true when its filter value is non-null. Switching it off sets the value to null,
 * and switching it on fills in a default only when the value is null, so an existing value
 * survives. Validation always passes and nothing is copied between the view model and Model, since
 * the toggles write straight into the model.
 */
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.Properties;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs
{
    public sealed class ExternalConditionEditorDialogViewModel : BaseEditorDialogViewModel
    {
        public override string WindowTitle { get; set; }

        public ExternalConditionConfig Model { get; set; }


        public bool EnableElementAttribute
        {
            // A null ElementAttribute means the filter is off, while an empty string already
            // counts as on.
            get => Model.ElementAttribute != null;
            set
            {
                // Turning the toggle off discards the stored attribute value.
                if (!value)
                {
                    Model.ElementAttribute = null;
                    return;
                }
                // Turning it on again starts from an empty string; an attribute that is already
                // set is left unchanged.
                if (Model.ElementAttribute == null)
                {
                    Model.ElementAttribute = string.Empty;
                }
            }
        }

        public bool EnableBlockAttribute
        {
            get => Model.BlockAttribute != null;
            set
            {
                if (!value)
                {
                    Model.BlockAttribute = null;
                    return;
                }
                if (Model.BlockAttribute == null)
                {
                    Model.BlockAttribute = string.Empty;
                }
            }
        }

        public bool EnableElementMediaType
        {
            get => Model.ElementMediaType != null;
            set
            {
                if (!value)
                {
                    Model.ElementMediaType = null;
                    return;
                }
                if (Model.ElementMediaType == null)
                {
                    // A newly enabled element media type filter starts at MediaType.Undefined.
                    Model.ElementMediaType = MediaType.Undefined;
                }
            }
        }

        public bool EnableBlockMediaType
        {
            get => Model.BlockMediaType != null;
            set
            {
                if (!value)
                {
                    Model.BlockMediaType = null;
                    return;
                }
                if (Model.BlockMediaType == null)
                {
                    // A newly enabled block media type filter starts at BlockMediaType.Block.
                    Model.BlockMediaType = BlockMediaType.Block;
                }
            }
        }

        #region -- Методы модели --

        public ExternalConditionEditorDialogViewModel(EditorDialogMode mode, ExternalConditionConfig model)
        {
            var mode_name = mode == EditorDialogMode.Add ? Resources.Add : Resources.Edit;
            // Add mode puts the Add resource text into ExternalConditionTitle and any other mode
            // puts Edit.
            WindowTitle = string.Format(Resources.ExternalConditionTitle, mode_name);

            Model = model;

            ModelToViewModel();
        }

        protected override void ModelToViewModel()
        {
            return;
        }

        protected override bool CheckViewModel()
        {
            return true;
        }

        protected override bool ViewModelToModel()
        {
            return true;
        }

        #endregion
    }
}
