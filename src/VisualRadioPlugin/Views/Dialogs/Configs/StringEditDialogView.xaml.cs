/*
 * Code-behind for the string edit dialog; it only loads the XAML layout.
 */
namespace VisualRadioPlugin.Views.Dialogs.Configs
{
    public partial class StringEditDialogView
    {
        public StringEditDialogView()
        {
            InitializeComponent();
        }
    }
}
