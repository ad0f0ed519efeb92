/*
 * Converts a bound value to a brush for one-way WPF bindings. A value that is not a brush falls
 * back to DefaultBrush, and to transparent when no default is set.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace VisualRadioPlugin.Converters
{
    public class BrushOrDefaultConverter : IValueConverter
    {
        public Brush DefaultBrush { get; set; }

        public object Convert(object value, Type target_type, object parameter, CultureInfo culture)
        {
            var brush = value as Brush;
            return brush ?? DefaultBrush ?? Brushes.Transparent;
        }

        public object ConvertBack(object value, Type target_type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
