/*
 * Restores and saves the heights of VideoMixerGrid's rows 0 and 2 through MainPluginViewModel. The
 * heights are loaded when the data context becomes that view model, and saved each time the user
 * finishes dragging the splitter. _vm is the state the two handlers share, so saving does nothing
 * until a data context change has set it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using VisualRadioPlugin.ViewModels;

namespace VisualRadioPlugin.Views.Scene
{
    /// <summary>
    /// Interaction logic for NewFullSceneView.xaml
    /// </summary>
    public partial class NewFullSceneView
    {
        public NewFullSceneView()
        {
            InitializeComponent();
        }

        private MainPluginViewModel _vm;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _vm = DataContext as MainPluginViewModel;
            // Any other context leaves _vm null, so the stored heights are not applied and later
            // drags are not saved.
            if (_vm == null)
                return;

            var (defaultLeftHeight, defaultRightHeight) = _vm.LoadVideoMixerCapsPanelsHeight();

            // Only rows 0 and 2 are set, so the row between them keeps its XAML height.
            VideoMixerGrid.RowDefinitions[0].Height = defaultLeftHeight;
            VideoMixerGrid.RowDefinitions[2].Height = defaultRightHeight;
        }

        private void GridSplitter_OnDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (_vm == null)
                return;

            var leftHeight = VideoMixerGrid.RowDefinitions[0].Height;
            var rightHeight = VideoMixerGrid.RowDefinitions[2].Height;
            Trace.WriteLine($"VideoMixerGrid.RowDefinitions[0].Height: {leftHeight}");
            Trace.WriteLine($"VideoMixerGrid.RowDefinitions[2].Height: {rightHeight}");
            _vm.SaveVideoMixerCapsPanelsHeight(leftHeight, rightHeight);
        }
    }
}
