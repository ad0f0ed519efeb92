using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs
{
/// <summary>
///     Interaction logic for DetectorSettingTabView.xaml
/// </summary>
public partial class DetectorSettingTabView : UserControl
{
    public DetectorSettingTabView()
    {
        InitializeComponent();
    }
}
}
