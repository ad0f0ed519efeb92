/*
 * Code-behind for the external action settings tab that only loads the tab's XAML and adds no
 * behavior of its own.
 */
using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs
{
/// <summary>
///     Interaction logic for ExternalActionSettingTabView.xaml
/// </summary>
public partial class ExternalActionSettingTabView : UserControl
{
    public ExternalActionSettingTabView()
    {
        InitializeComponent();
    }
    
}
}
