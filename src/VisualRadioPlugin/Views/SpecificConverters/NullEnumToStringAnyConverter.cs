/*
 * Shows an enum value as the text from EnumHelper.GetDescription. Anything that is not an enum,
 * null included, shows as the Resources.Any string. Converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CommonUtils.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.Views.SpecificConverters
{
    public class NullEnumToStringAnyConverter : IValueConverter
    {
        public object Convert(object value, Type target_type, object parameter, CultureInfo culture)
        {
            if (!(value is Enum enum_value))
                return Resources.Any;

            return EnumHelper.GetDescription(enum_value);
        }

        public object ConvertBack(object value, Type target_type, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
