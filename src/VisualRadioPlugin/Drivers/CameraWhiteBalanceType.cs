/*
 * Lists the white balance modes a camera can use, from automatic, indoor and outdoor to manual,
 * colour temperature and fixed 3200K or 6300K presets.
 */
using Solrovan.Helpers;
using System.ComponentModel;
using VisualRadioPlugin.Converters;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.Drivers {
    /// <summary>
    /// Auto, Manual and ColorTemperature take their display text from localized resources, and the
    /// rest use fixed descriptions.
    /// </summary>
    [TypeConverter(typeof(EnumToDescriptionConverter))]
    public enum CameraWhiteBalanceType {
        [LocalizedDescription("Auto", typeof(Resources))] Auto,
        [Description("High")] High,
        [Description("Low")] Low,
        [Description("Indoor")] Indoor,
        [Description("Outdoor")] Outdoor,
        [LocalizedDescription("Manual", typeof(Resources))] Manual,
        [LocalizedDescription("ColorTemperature", typeof(Resources))] ColorTemperature,
        [Description("3200K")] Preset3200,
        [Description("6300K")] Preset6300
    }
}
