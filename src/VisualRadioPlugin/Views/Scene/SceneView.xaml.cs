using System.Windows.Controls;

namespace VisualRadioPlugin.Views.Scene
{
    /// <summary>
    /// Interaction logic for SceneView.xaml
    /// </summary>
    public partial class SceneView : UserControl
    {
        public SceneView()
        {
            InitializeComponent();
        }
    }
}
