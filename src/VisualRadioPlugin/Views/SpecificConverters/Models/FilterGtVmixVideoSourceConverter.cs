/*
 * Builds a new list from a collection of VmixVideoSourceConfig. It keeps only the entries whose
 * specific config type VmixSceneConfig.IsGraphicInputType accepts, and puts a new blank config
 * first. A value that is not such a collection gives null, and so does converting back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerSourceConfigs;
using VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs;

namespace VisualRadioPlugin.Views.SpecificConverters.Models
{
    public class FilterGtVmixVideoSourceConverter : IValueConverter
    {
        public object Convert(object value, Type target_type, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<VmixVideoSourceConfig> collection))
                return null;

            // Where is lazy, so this filter runs only once, when AddRange below enumerates it.
            var result = collection.Where(x=>VmixSceneConfig.IsGraphicInputType(x.SpecificConfig.Type));

            // The blank head entry wraps a fresh VideoSourceConfig each time the converter runs.
            var list = new List<VmixVideoSourceConfig> { new VmixVideoSourceConfig(new VideoSourceConfig()) };
            list.AddRange(result);
            return list;
        }

        public object ConvertBack(object value, Type target_type, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
