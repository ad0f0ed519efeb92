/*
 * Builds the dialog view from its XAML markup; the constructor adds no other logic.
 */
namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.ExternalViews.Dialogs
{
    public partial class ActionSequenceEditorDialogView
    {
        public ActionSequenceEditorDialogView()
        {
            InitializeComponent();
        }
    }
}
