/*
 * Code-behind for the mixer-source play action parameters view, which loads its XAML and adds no
 * logic.
 */
using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.ExternalViews.Dialogs.SimpleActionParamsViews
{
    public partial class PlayMixerSourceSimpleActionParamsView : UserControl
    {
        public PlayMixerSourceSimpleActionParamsView()
        {
            InitializeComponent();            
        }
    }
}
