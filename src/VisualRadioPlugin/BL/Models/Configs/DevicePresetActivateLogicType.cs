/*
 * Two preset activation logics, named for acting with or after the current scene source, displayed
 * through the converter by localized resource descriptions.
 */
using System.ComponentModel;
using Solrovan.Helpers;
using VisualRadioPlugin.Converters;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs
{
    [TypeConverter(typeof(EnumToDescriptionConverter))]
    public enum DevicePresetActivateLogicType
    {
        [LocalizedDescription(nameof(Resources.WithCurrentSceneSource), typeof(Resources))]
        WithCurrentSceneSource,
        [LocalizedDescription(nameof(Resources.AfterCurrentSceneSource), typeof(Resources))]
        AfterCurrentSceneSource,
    }
}
