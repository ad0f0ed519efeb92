/*
 * Code-behind for the camera preset editor dialog; it only loads the XAML layout.
 */
namespace VisualRadioPlugin.Views.Dialogs.Configs
{
    public partial class CameraPresetEditorDialogView
    {
        public CameraPresetEditorDialogView()
        {
            InitializeComponent();
        }
    }
}
