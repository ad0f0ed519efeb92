/*
 * Passes any non-null value through unchanged and turns null into the Resources.Any string, so an
 * unset value is shown as that text. Converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.Views.SpecificConverters
{
    public class NullToStringAnyConverter : IValueConverter
    {
        public object Convert(object value, Type target_type, object parameter, CultureInfo culture)
        {
            return value ?? Resources.Any;
        }

        public object ConvertBack(object value, Type target_type, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
