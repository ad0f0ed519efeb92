/*
 * Shared default fills for active and inactive buttons, used by the brush converters.
 */
using System.Windows.Media;

namespace VisualRadioPlugin.Views.Scene.Buttons
{
    public static class ButtonBrushes
    {
        public static readonly Brush ActiveBrush = Brushes.LawnGreen;
        public static readonly Brush NotActiveBrush = new SolidColorBrush(Color.FromRgb(221, 221, 221));
    }
}
