/*
 * Code-behind for VmixScenePartialSettingsView that only loads its XAML, with no event handlers or
 * state of its own.
 */
using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Dialogs.CommonDialogs.Tabs.SpecificSceneSettings
{
/// <summary>
///     Interaction logic for VmixScenePartialSettingsView.xaml
/// </summary>
public partial class VmixScenePartialSettingsView
{
    public VmixScenePartialSettingsView()
    {
        InitializeComponent();
    }
}
}
