/*
 * Event handlers wired from XAML: a Checked event sets the sending ComboBox's text to a fixed
 * string, and a selection change clears its selected item.
 */
using System.Windows;
using System.Windows.Controls;

namespace VisualRadioPlugin.Styles
{
    public partial class CustomUiElements
    {
        private void OnCbObjectCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            var combo_box = (ComboBox)sender;
            combo_box.Text = "123 321 234";
        }

        private void OnCbObjectsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo_box = (ComboBox)sender;
            combo_box.SelectedItem = null;
        }
    }
}
