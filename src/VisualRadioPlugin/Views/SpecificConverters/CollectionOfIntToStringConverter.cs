/*
 * Shows a collection of ints as one comma-separated string; for example, {1, 4, 7} becomes "1, 4,
 * 7". Null or any value that is not an int collection gives an empty string, and converting back
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace VisualRadioPlugin.Views.SpecificConverters
{
    public class CollectionOfIntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type target_type, object parameter, CultureInfo culture)
        {
            if (!(value is ICollection<int> collection))
                return string.Empty;
            return string.Join(", ", collection);
        }

        public object ConvertBack(object value, Type target_type, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
