/*
 * Tab view model for the plugin's external conditions, listing them directly from the plugin
 * config. Selecting a condition builds an ActionSequenceConfigViewModel for it, which gets the
 * plugin config, the id provider and the window getter; clearing the selection drops that view
 * model. Adding and editing go through the base class hooks: ShowEditorDialog opens
 * ExternalConditionEditorDialogViewModel, and UpdateModel copies one condition into another with
 * UpdateFrom.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels
{
    public class ExternalConditionConfigViewModel : BaseConfigViewModel<ExternalConditionConfig>
    {
        private readonly PluginConfig _pluginConfig;
        private readonly Func<Window> _getCurrentWindow;
        private ExternalConditionConfig _selectedItem;
        private ActionSequenceConfigViewModel _actionSequenceConfigViewModel;


        /// <summary>
        /// Items is the plugin config's own ExternalConditions collection, not a separate list.
        /// </summary>
        public sealed override ObservableCollection<ExternalConditionConfig> Items => _pluginConfig.ExternalConditions;

        public sealed override ExternalConditionConfig SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                // Each new selection gets a fresh action sequence view model, so reselecting a
                // different condition never reuses the previous one.
                ActionSequenceConfigViewModel = value == null
                    ? null
                    : new ActionSequenceConfigViewModel(value, _pluginConfig, this.ModelIDProvider, _getCurrentWindow);
                OnPropertyChanged();
            }
        }

        public ActionSequenceConfigViewModel ActionSequenceConfigViewModel
        {
            get => _actionSequenceConfigViewModel;
            set
            {
                if (Equals(value, _actionSequenceConfigViewModel)) return;
                _actionSequenceConfigViewModel = value;
                OnPropertyChanged();
            }
        }

        public ExternalConditionConfigViewModel(PluginConfig plugin_config, ModelIdProvider id_provider, Func<Window> get_current_window) : base(id_provider)
        {
            _pluginConfig = plugin_config;
            _getCurrentWindow = get_current_window;
            // _pluginConfig has to be assigned before this line because Items reads it. Selection
            // starts on the first condition, or null when the list is empty.
            SelectedItem = Items.FirstOrDefault();
        }

        #region -- Методы модели --

        protected override ExternalConditionConfig UpdateModel(ExternalConditionConfig dst, ExternalConditionConfig src) => dst.UpdateFrom(src);

        /// <summary>
        /// The owner window is fetched when the dialog opens, and the method reports success only
        /// for a true dialog result.
        /// </summary>
        protected override bool ShowEditorDialog(ExternalConditionConfig model, EditorDialogMode mode) => VisualRadioDialogManager.ShowDialog(
            new ExternalConditionEditorDialogViewModel(mode, model),
            _getCurrentWindow.Invoke(), false) == true;

        #endregion
    }
}
