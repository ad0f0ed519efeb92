/*
 * Main plugin view that, after loading its XAML, collapses NoLicenseGrid when the scene manager
 * license or the allow-all flag is present.
 */
using System.Windows.Controls;
using WpfUtils.Windows.BaseViews;

namespace VisualRadioPlugin.Views
{
    /// <summary>
    /// MainPluginView.xaml
    /// </summary>
    public partial class MainPluginView : BaseView
    {
        public MainPluginView() : base((System.Uri)null)
        {
            InitializeComponent();
            // Checked once at construction, so a later license change does not alter the grid.
            if (VisualRadioPluginLicenseChecker.HasSceneManagerLicense)
            {
                NoLicenseGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
