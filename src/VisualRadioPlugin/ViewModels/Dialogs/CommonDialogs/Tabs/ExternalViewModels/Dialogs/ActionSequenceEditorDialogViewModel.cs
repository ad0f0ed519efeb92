/*
 * Backs the add or edit dialog for one action sequence config: the constructor builds the window
 * title from the mode, then keeps the model and plugin config. The only validation is that
 * Model.ActionId is positive. Nothing is copied between the view model and Model in either
 * direction, so whatever edits Model does so in place.
 */
using System.Windows;
using System.Windows.Threading;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.Properties;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs
{
    public sealed class ActionSequenceEditorDialogViewModel : BaseEditorDialogViewModel
    {
        public override string WindowTitle { get; set; }
        private readonly Dispatcher _dispatcher;

        #region -- Методы модели --

        public ActionSequenceConfig Model { get; }
        public PluginConfig PluginConfig { get; }

        #endregion

        public ActionSequenceEditorDialogViewModel(EditorDialogMode mode, ActionSequenceConfig model, PluginConfig plugin_config)
        {
            // Add mode takes the Add resource text and any other mode takes Edit; that word fills
            // the placeholder in ActionSequenceTitle.
            var mode_name = mode == EditorDialogMode.Add ? Resources.Add : Resources.Edit;
            WindowTitle = string.Format(Resources.ActionSequenceTitle, mode_name);

            Model = model;
            PluginConfig = plugin_config;
            _dispatcher = Dispatcher.CurrentDispatcher;

            ModelToViewModel();
        }

        #region -- Методы модели --

        protected override void ModelToViewModel()
        {
            return;
        }

        protected override bool CheckViewModel()
        {
            // An ActionId of zero or below, for example 0, marks the view model invalid; any
            // positive id passes.
            if (Model.ActionId <= 0)
            {
                return false;
            }
            return true;
        }

        protected override bool ViewModelToModel()
        {
            return true;
        }

        #endregion
    }
}
