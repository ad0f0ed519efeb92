/*
 * Builds the main settings dialog window from its XAML, then applies the WpfUtils
 * CloseWindowByEscape extension to the finished window.
 */
using VisualRadioPlugin.ViewModels.Dialogs.CommonDialogs.Tabs;
using WpfUtils.Windows.BaseViews;
using WpfUtils.Windows.Helpers;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs
{
/// <summary>
///     Interaction logic for MainSettingsDialogView.xaml
/// </summary>
public partial class MainSettingsDialogView
{
    public MainSettingsDialogView()
    {
        InitializeComponent();
        this.CloseWindowByEscape();
    }
    
    
}
}
