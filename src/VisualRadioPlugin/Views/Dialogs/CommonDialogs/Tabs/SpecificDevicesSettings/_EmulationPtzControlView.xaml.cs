/*
 * Code-behind for the emulated PTZ control view, which only loads its XAML.
 */
using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.SpecificDevicesSettings
{
    public partial class _EmulationPtzControlView : UserControl
    {
        public _EmulationPtzControlView()
        {
            InitializeComponent();            
        }
    }
}
