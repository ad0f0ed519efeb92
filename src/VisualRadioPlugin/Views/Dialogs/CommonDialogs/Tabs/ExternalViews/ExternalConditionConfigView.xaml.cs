/*
 * Code-behind for the condition configuration view; apart from loading its XAML, it only maps a
 * double-click to the view model's edit command.
 */
using System.Windows.Controls;
using System.Windows.Input;
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs.ExternalViewModels;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.ExternalViews
{
    public partial class ExternalConditionConfigView : UserControl
    {
        public ExternalConditionConfigView()
        {
            InitializeComponent();            
        }

        // ReSharper disable once UnusedParameter.Local
        private void SourceDataGridCell_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var vm = DataContext as ExternalConditionConfigViewModel;
            // If the DataContext is not an ExternalConditionConfigViewModel, the click is ignored.
            if (vm == null) return;
            // The command runs only when its CanExecute allows it, so a double-click cannot start
            // an edit that the view model has disabled.
            if (vm.EditCommand.CanExecute(null))
            {
                vm.EditCommand.Execute(null);
            }
        }
    }
}
