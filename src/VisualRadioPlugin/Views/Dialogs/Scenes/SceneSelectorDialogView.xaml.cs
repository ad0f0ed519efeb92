/*
 * Lets the user pick a scene: pressing Return anywhere in the window or double-clicking a row
 * calls SelectClick on the view model, and the main grid gets focus once the window has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.ViewModels.Dialogs.Scenes;
using WpfUtils.Windows.BaseViews;

namespace VisualRadioPlugin.Views.Dialogs.Scenes
{
/// <summary>
///     Interaction logic for SceneSelectorDialogView.xaml
/// </summary>
public partial class SceneSelectorDialogView
{
    public SceneSelectorDialogView()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        // PreviewKeyDown is a tunnelling event, so Return reaches OnKeyDown before focused child
        // controls such as the grid can handle it.
        PreviewKeyDown += OnKeyDown;
    }
    
    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Return) return;
        
        if (DataContext is not SceneSelectorDialogViewModel viewModel) return;
        
        viewModel.SelectClick();
    }
    
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        MainDataGrid.Focus();
    }

    private void ItemRow_DoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is not DataGridRow senderRow) return;
        if (senderRow.DataContext is not SceneConfig itemRow) return;
        if (DataContext is not SceneSelectorDialogViewModel viewModel) return;
        // SelectedItem is set to the clicked row's SceneConfig before SelectClick, so the view
        // model holds the double-clicked row rather than the earlier selection.
        viewModel.SelectedItem = itemRow;
        viewModel.SelectClick();
    }
}
}
