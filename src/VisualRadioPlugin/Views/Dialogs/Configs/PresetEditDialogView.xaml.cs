/*
 * Code-behind for the preset edit dialog; it only loads the XAML layout.
 */
namespace VisualRadioPlugin.Views.Dialogs.Configs
{
    public partial class PresetEditDialogView
    {
        public PresetEditDialogView()
        {
            InitializeComponent();
        }
    }
}
