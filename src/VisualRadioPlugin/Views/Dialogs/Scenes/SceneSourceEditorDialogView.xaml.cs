/*
 * Double-clicking a source grid cell runs EditCameraPresetCommand if DataContext is a
 * SceneSourceEditorDialogViewModel and CanExecute(null) allows it.
 */
using System.Windows.Input;
using VisualRadioPlugin.ViewModels.Dialogs.Scenes;
using WpfUtils.Windows.BaseViews;

namespace VisualRadioPlugin.Views.Dialogs.Scenes
{
/// <summary>
///     Interaction logic for SceneSourceEditorDialogView.xaml
/// </summary>
public partial class SceneSourceEditorDialogView
{
    public SceneSourceEditorDialogView()
    {
        InitializeComponent();
    }
    
    
    /// <summary>
    /// No cell data is passed along, and the command always receives null as its parameter.
    /// </summary>
    private void SourceDataGridCell_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is not SceneSourceEditorDialogViewModel viewModel) return;
        if (viewModel.EditCameraPresetCommand.CanExecute(null))
        {
            viewModel.EditCameraPresetCommand.Execute(null);
        }
    }
}
}
