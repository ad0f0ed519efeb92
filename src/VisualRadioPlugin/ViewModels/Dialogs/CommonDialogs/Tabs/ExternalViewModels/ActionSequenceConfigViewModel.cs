/*
 * Lists and edits the action sequences held by one external condition, exposing the condition's
 * own SequenceConfigs as Items so the base class's add, edit, clone, delete and reorder act on
 * that collection directly. Editing opens an ActionSequenceEditorDialogViewModel built with the
 * plugin config, owned by the window the supplied callback returns when the dialog opens.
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
    public sealed class ActionSequenceConfigViewModel : BaseConfigViewModel<ActionSequenceConfig>
    {
        private readonly ExternalConditionConfig _externalCondition;
        private readonly Func<Window> _getCurrentWindow;

        public PluginConfig PluginConfig { get; }

        public override ObservableCollection<ActionSequenceConfig> Items => _externalCondition.SequenceConfigs;

        public ActionSequenceConfigViewModel(ExternalConditionConfig external_condition, PluginConfig plugin_config, ModelIdProvider id_provider, Func<Window> get_current_window)
            : base(id_provider)
        {
            PluginConfig = plugin_config;
            _externalCondition = external_condition;
            _getCurrentWindow = get_current_window;

            // Preselects the first sequence, or null when the condition has none, so edit, clone
            // and delete start enabled only if an item exists.
            SelectedItem = Items.FirstOrDefault();
        }

        protected override ActionSequenceConfig UpdateModel(ActionSequenceConfig dst, ActionSequenceConfig src)
        {
            return dst.UpdateFrom(src);
        }

        protected override bool ShowEditorDialog(ActionSequenceConfig model, EditorDialogMode mode)
        {
            var vm = new ActionSequenceEditorDialogViewModel(mode, model, PluginConfig);
            // A null dialog result counts as cancel.
            return VisualRadioDialogManager.ShowDialog(vm, _getCurrentWindow()).GetValueOrDefault();
        }
    }
}
