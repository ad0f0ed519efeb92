/*
 * Code-behind for this device control partial settings view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.SpecificDevicesSettings
{
    public partial class ViscaDeviceControlPartialSettingsView : UserControl
    {
        public ViscaDeviceControlPartialSettingsView()
        {
            InitializeComponent();            
        }
    }
}
