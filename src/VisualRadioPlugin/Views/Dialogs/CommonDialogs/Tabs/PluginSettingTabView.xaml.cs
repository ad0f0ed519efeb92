using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs
{
/// <summary>
///     Interaction logic for PluginSettingTabView.xaml
/// </summary>
public partial class PluginSettingTabView : UserControl
{
    public PluginSettingTabView()
    {
        InitializeComponent();
    }
}
}
