/*
 * Code-behind for the device connection dialog; it only loads the XAML layout.
 */
namespace VisualRadioPlugin.Views.Dialogs.Configs
{
    public partial class DeviceConnectionEditDialogView
    {
        public DeviceConnectionEditDialogView()
        {
            InitializeComponent();
        }
    }
}
