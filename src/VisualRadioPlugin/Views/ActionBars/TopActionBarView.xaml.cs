/*
 * Opens the settings button's context menu directly below the button on click, after giving the
 * menu this view's data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VisualRadioPlugin.Views.ActionBars
{
    /// <summary>
    /// TopActionBarView.xaml
    /// </summary>
    public partial class TopActionBarView : UserControl
    {
        public TopActionBarView()
        {
            InitializeComponent();
        }

        private void CommonSettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (CommonSettingsButton.ContextMenu == null)
                return;

            CommonSettingsButton.ContextMenu.Placement = PlacementMode.Bottom;
            CommonSettingsButton.ContextMenu.PlacementTarget = sender as Button;
            // Context menus sit outside the view's visual tree and don't inherit its DataContext,
            // so it is copied before each opening.
            CommonSettingsButton.ContextMenu.DataContext = DataContext;
            CommonSettingsButton.ContextMenu.IsOpen = true;
        }
    }
}
