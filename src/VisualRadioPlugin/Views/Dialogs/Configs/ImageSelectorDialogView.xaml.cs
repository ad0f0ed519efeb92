/*
 * Code-behind for the image selector dialog whose constructor only loads the XAML, so any behavior
 * comes from the markup.
 */
using System.Windows;
using WpfUtils.Helpers;
using WpfUtils.Windows.BaseViews;

namespace VisualRadioPlugin.Views.Dialogs.Configs
{
/// <summary>
///     Interaction logic for ImageSelectorDialogView.xaml
/// </summary>
public partial class ImageSelectorDialogView
{
    public ImageSelectorDialogView()
    {
        InitializeComponent();
    }
    
}
}
