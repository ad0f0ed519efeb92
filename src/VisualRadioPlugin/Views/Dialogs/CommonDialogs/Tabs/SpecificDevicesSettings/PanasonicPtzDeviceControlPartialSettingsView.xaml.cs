/*
 * Code-behind for this PTZ device control settings view, which only loads its XAML layout and adds
 * no logic.
 */
using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.SpecificDevicesSettings
{
    public partial class PanasonicPtzDeviceControlPartialSettingsView : UserControl
    {
        public PanasonicPtzDeviceControlPartialSettingsView()
        {
            InitializeComponent();            
        }
    }
}
