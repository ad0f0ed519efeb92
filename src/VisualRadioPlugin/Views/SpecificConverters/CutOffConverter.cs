/*
 * Tells whether a bound double or int is strictly greater than the Cutoff set on the converter.
 * For example, with Cutoff 10, the value 10 gives false and 10.5 gives true. Any other type gives
 * false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VisualRadioPlugin.Views.SpecificConverters
{
    public class CutOffConverter : IValueConverter
    {
        public int Cutoff { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double d) return d > Cutoff;
            if (value is int i) return i > Cutoff;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
