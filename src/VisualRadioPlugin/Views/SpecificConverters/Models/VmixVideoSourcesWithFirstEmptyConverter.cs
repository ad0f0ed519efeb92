/*
 * Copies a collection of VmixVideoSourceConfig into a new list headed by a blank config that wraps
 * a new VideoSourceConfig, so sources A and B become blank, A, B. A value that is not such a
 * collection gives null. Converting back gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerSourceConfigs;

namespace VisualRadioPlugin.Views.SpecificConverters.Models
{
    public class VmixVideoSourcesWithFirstEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type target_type, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<VmixVideoSourceConfig> collection))
                return null;

            var list = new List<VmixVideoSourceConfig> { new VmixVideoSourceConfig(new VideoSourceConfig()) };
            list.AddRange(collection);
            return list;
        }

        public object ConvertBack(object value, Type target_type, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
