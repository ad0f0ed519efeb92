/*
 * Loads the dialog's XAML and, once the window has loaded, makes ValueTextBox the focused element
 * so typing goes straight into it.
 */
using System.Windows;
using System.Windows.Input;
using WpfUtils.Windows.BaseViews;

namespace VisualRadioPlugin.Views.Dialogs.Scenes
{
/// <summary>
///     Interaction logic for EditListOfIntValuesDialogView.xaml
/// </summary>
public partial class EditListOfIntValuesDialogView
{
    public EditListOfIntValuesDialogView()
    {
        InitializeComponent();
        Loaded += (sender, args) => { FocusManager.SetFocusedElement(this, ValueTextBox); };
    }
}
}
