/*
 * Code-behind for the string selector dialog; it only loads the XAML layout.
 */
namespace VisualRadioPlugin.Views.Dialogs.Configs
{
    public partial class StringSelectorDialogView
    {
        public StringSelectorDialogView()
        {
            InitializeComponent();
        }
    }
}
