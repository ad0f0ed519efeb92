/*
 * Maps a bound bool to a button fill. True gives the active brush, while false, null or any
 * non-bool value gives the inactive brush. Converting back is not supported and throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VisualRadioPlugin.Views.Scene.Buttons;

namespace VisualRadioPlugin.Views.SpecificConverters
{
    public class BoolToActiveBrushConverter : IValueConverter
    {
        public object Convert(object value, Type target_type, object parameter, CultureInfo culture)
        {
            if (!(value is bool state))
                return ButtonBrushes.NotActiveBrush;

            if (!state)
                return ButtonBrushes.NotActiveBrush;

            return ButtonBrushes.ActiveBrush;
        }

        public object ConvertBack(object value, Type target_type, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
