/*
 * Unit of an offset, seconds or percents, each shown through a localized resource description.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions
{
    public enum OffsetType
    {
        [LocalizedDescription(nameof(Resources.Seconds), typeof(Resources))]
        Seconds,
        [LocalizedDescription(nameof(Resources.Percents), typeof(Resources))]
        Percents
    }
}
