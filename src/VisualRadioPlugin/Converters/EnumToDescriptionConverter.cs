/*
 * Turns enum values into the text of their Description attribute when the target type is string,
 * so enums can be shown as readable labels. Any other target type is handled by the base enum
 * converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace VisualRadioPlugin.Converters
{
    public class EnumToDescriptionConverter : EnumConverter
    {
        public EnumToDescriptionConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destination_type)
        {
            if (destination_type == typeof(string))
            {
                if (value != null)
                {
                    var attributes = value.GetType().GetMember(value.ToString())[0]
                        .GetCustomAttributes(typeof(DescriptionAttribute), false).ToList();

                    if (attributes.FirstOrDefault() is DescriptionAttribute attribute)
                    {
                        return attribute.Description;
                    }
                }
                // A null value and an enum member without a Description attribute both give an
                // empty string, not the member name.
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destination_type);
        }
    }
}
