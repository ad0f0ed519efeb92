/*
 * Forwards double-clicks in the scenes settings tab to commands on ScenesSettingTabViewModel. A
 * source grid cell goes to EditSourceClickCommand, and the two retention time text boxes go to the
 * wideshot and close view retention commands. Each handler does nothing when DataContext is not
 * that view model or when the command's CanExecute(null) returns false.
 */
using System.Windows.Controls;
using System.Windows.Input;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs
{
/// <summary>
///     Interaction logic for ScenesSettingTabView.xaml
/// </summary>
public partial class ScenesSettingTabView
{
    public ScenesSettingTabView()
    {
        InitializeComponent();
    }
    
    /// <summary>
    /// The command gets a null parameter, not the clicked cell, so it has to work from the view
    /// model's own state, such as its current selection.
    /// </summary>
    private void SourceDataGridCell_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is not ScenesSettingTabViewModel viewModel) return;
        if (viewModel.EditSourceClickCommand.CanExecute(null))
        {
            viewModel.EditSourceClickCommand.Execute(null);
        }
    }
    
    private void RetentionTimeOnWideshotViewTextBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is not ScenesSettingTabViewModel viewModel) return;
        if (viewModel.EditWideshotViewRetentionClickCommand.CanExecute(null))
        {
            viewModel.EditWideshotViewRetentionClickCommand.Execute(null);
        }
    }
    
    private void RetentionTimeOnCloseViewTextBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is not ScenesSettingTabViewModel viewModel) return;
        if (viewModel.EditCloseViewRetentionClickCommand.CanExecute(null))
        {
            viewModel.EditCloseViewRetentionClickCommand.Execute(null);
        }
    }
}
}
