/*
 * Code-behind for the emulation device control settings view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.SpecificDevicesSettings
{
    public partial class EmulationDeviceControlPartialSettingsView : UserControl
    {
        public EmulationDeviceControlPartialSettingsView()
        {
            InitializeComponent();
        }
    }
}
