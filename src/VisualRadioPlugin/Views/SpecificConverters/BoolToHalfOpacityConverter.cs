/*
 * Turns a bound bool into an opacity: true dims to 0.5, while false, null and non-bool values give
 * full opacity. Converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VisualRadioPlugin.Views.SpecificConverters
{
    public class BoolToHalfOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type target_type, object parameter, CultureInfo culture)
        {
            if (!(value is bool state))
                return 1;
            return state ? 0.5 : 1.0;
        }

        public object ConvertBack(object value, Type target_type, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
