/*
 * Exposes the whole plugin config as one settings tab. Any property change on it marks the tab
 * changed, and the load, check and save overrides do nothing because edits go straight into the
 * config.
 */
using VisualRadioPlugin.BL.Models;

namespace VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs
{
    public class PluginSettingTabViewModel : BaseTabEditorDialogViewModel
    {
        public PluginConfig PluginConfig { get; }

        public override string WindowTitle { get; set; }

        public PluginSettingTabViewModel(string tab_header, PluginConfig plugin_config) : base(tab_header)
        {
            PluginConfig = plugin_config;

            PluginConfig.PropertyChanged += (sender, args) =>
            {
                HasChanges = true;
            };
        }

        protected override void ModelToViewModel()
        {
        }

        protected override bool CheckViewModel()
        {
            return true;
        }

        protected override bool ViewModelToModel()
        {
            return true;
        }
    }
}
