using System.Windows.Controls;
using CommonUtils.UtilityServices;
using VisualRadioPlugin.Views.CustomWpfElements.PropertyGrids;
using WpfUtils.UtilityServices;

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
