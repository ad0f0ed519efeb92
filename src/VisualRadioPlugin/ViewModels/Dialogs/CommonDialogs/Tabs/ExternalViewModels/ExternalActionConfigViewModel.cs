/*
 * Manages the plugin-wide list of action sequences, reusing the base list editing over
 * PluginConfig.ActionSequences and opening an ExternalActionEditorDialogViewModel that also
 * receives the local event manager. Clone is overridden to renumber the copied simple actions, and
 * Edit to raise a change notification on the sequence's SimpleActions after the base edit runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommonUtils;
using Newtonsoft.Json;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions;
using VisualRadioPlugin.Properties;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels.Dialogs;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels
{
    public sealed class ExternalActionConfigViewModel : BaseConfigViewModel<ActionSequenceConfig>
    {
        private readonly PluginConfig _pluginConfig;
        private readonly ILocalEventManager _eventManager;
        private readonly Func<Window> _getCurrentWindow;

        public ICommand CopyCommand { get; }

        public override ObservableCollection<ActionSequenceConfig> Items => _pluginConfig.ActionSequences;

        public ExternalActionConfigViewModel(PluginConfig plugin_config, ILocalEventManager event_manager, ModelIdProvider id_provider, Func<Window> get_current_window)
            : base(id_provider)
        {
            _pluginConfig = plugin_config;
            _eventManager = event_manager;
            _getCurrentWindow = get_current_window;

            // CopyCommand is enabled whenever a sequence is selected.
            CopyCommand = new RelayCommand(Copy, CanCopy);

            // Starts with the first plugin sequence selected, or none when the list is empty.
            SelectedItem = Items.FirstOrDefault();
        }

        protected override void Edit()
        {
            base.Edit();
            // The base edit writes into the existing instance, so a change notification for
            // SimpleActions is raised on it afterwards.
            SelectedItem.ManualFirePropertyChanged(nameof(SelectedItem.SimpleActions));
        }

        protected override ActionSequenceConfig UpdateModel(ActionSequenceConfig dst, ActionSequenceConfig src)
        {
            return dst.UpdateFrom(src);
        }

        protected override bool ShowEditorDialog(ActionSequenceConfig model, EditorDialogMode mode)
        {
            var vm = new ExternalActionEditorDialogViewModel(mode, model, _pluginConfig,  _eventManager);
            return VisualRadioDialogManager.ShowDialog(vm, _getCurrentWindow()).GetValueOrDefault();
        }

        protected override void Clone()
        {
            var edited_model = SelectedItem;
            if (edited_model == null) return;

            // A JSON round trip gives a separate copy of the serialized sequence, including its
            // simple actions, before the copy gets its own new id.
            var model = JsonConvert.DeserializeObject<ActionSequenceConfig>(JsonConvert.SerializeObject(edited_model));
            model.Id = ModelIDProvider.GenerateId(model);
            // The localized copy suffix is appended after a space to the copied name.
            model.Name = $"{model.Name} {Resources.TheCopy}";

            // Renumbers the copied simple actions from 1 in list order; with three actions their
            // ids become 1, 2 and 3 whatever they were in the source.
            for (int i = 0; i < model.SimpleActions.Count; i++)
                model.SimpleActions[i].Id = i + 1;

            Items.Add(model);
            SelectedItem = model;

            HasChanges = true;
        }

        private void Copy()
        {
        }

        private bool CanCopy()
        {
            return SelectedItem != null;
        }
    }
}
