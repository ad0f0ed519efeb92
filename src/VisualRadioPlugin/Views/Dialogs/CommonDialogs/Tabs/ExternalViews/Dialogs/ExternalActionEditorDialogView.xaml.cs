/*
 * Code-behind for the action editor dialog; whenever a selector's selection changes, it makes the
 * simple-action content presenter redraw, so the presenter shows content that matches the new
 * selection.
 */
using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.ExternalViews.Dialogs
{
    public partial class ExternalActionEditorDialogView
    {
        public ExternalActionEditorDialogView()
        {
            InitializeComponent();            
        }       

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SimpleActionContentPresenter.InvalidateVisual();
        }
    }
}
