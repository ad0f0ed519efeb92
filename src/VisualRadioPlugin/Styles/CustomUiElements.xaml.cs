using System.Windows;
using System.Windows.Controls;

namespace VisualRadioPlugin.Styles
{
    public partial class CustomUiElements
    {
        private void OnCbObjectCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            var vm = (ComboBox)sender;
            vm.Text = "123 321 234";
        }

        private void OnCbObjectsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = (ComboBox)sender;
            vm.SelectedItem = null;
        }
    }
}
