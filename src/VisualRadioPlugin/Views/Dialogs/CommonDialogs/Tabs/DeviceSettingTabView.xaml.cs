/*
 * Turns a double-click on the connection settings text box into a run of the device settings view
 * model's ShowConnectionSettingsCommand.
 */
using System.Windows.Controls;
using System.Windows.Input;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs
{
/// <summary>
///     Interaction logic for DeviceSettingTabView.xaml
/// </summary>
public partial class DeviceSettingTabView
{
    public DeviceSettingTabView()
    {
        InitializeComponent();
    }
    
    
    private void ConnectionSettingsTextBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // The click is silently ignored if DataContext is null or another type, and the command
        // runs only when CanExecute(null) allows it.
        if (DataContext is not DeviceSettingTabViewModel viewModel) return;
        if (viewModel.ShowConnectionSettingsCommand.CanExecute(null))
        {
            viewModel.ShowConnectionSettingsCommand.Execute(null);
        }
    }
    
}
}
