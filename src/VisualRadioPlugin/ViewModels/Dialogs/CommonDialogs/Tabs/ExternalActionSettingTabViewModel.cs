/*
 * Hosts two child editors, one for external actions and one for external conditions, both built
 * from the same plugin config and id provider. The tab's own load, check and save steps do nothing
 * and always succeed. Reading HasChanges returns true when either child reports changes.
 */
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels;
using VisualRadioPlugin.BL.Models;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs
{
    public class ExternalActionSettingTabViewModel : BaseTabEditorDialogViewModel
    {
        public override string WindowTitle { get; set; }

        public ExternalActionConfigViewModel ExternalActionConfigViewModel { get; }

        public ExternalConditionConfigViewModel ExternalConditionConfigViewModel { get; }

        public ExternalActionSettingTabViewModel(string tab_header, PluginConfig plugin_config, ILocalEventManager event_manager, ModelIdProvider id_provider) : base(tab_header)
        {
            // The lambda is evaluated only when a child invokes it, so each child gets the
            // dialog's window at that moment rather than at construction.
            ExternalActionConfigViewModel = new ExternalActionConfigViewModel(plugin_config as PluginConfig, event_manager, id_provider, () => CurrentWindow);
            ExternalConditionConfigViewModel = new ExternalConditionConfigViewModel(plugin_config as PluginConfig, id_provider, () => CurrentWindow);
        }
        protected override void ModelToViewModel()
        {
        }

        protected override bool CheckViewModel() => true;

        protected override bool ViewModelToModel() => true;

        public override bool HasChanges => ExternalActionConfigViewModel.HasChanges || ExternalConditionConfigViewModel.HasChanges;
        }
    }
