/*
 * Which element an external condition matches: any element, or only the first or the last element
 * of a block, as implicit values 0 to 2.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions
{
    public enum ExternalConditionType
    {
        [LocalizedDescription(nameof(Resources.AnyElement), typeof(Resources))]
        AnyElement,
        [LocalizedDescription(nameof(Resources.FirstElementOfBlock), typeof(Resources))]
        FirstElementOfBlock,
        [LocalizedDescription(nameof(Resources.LastElementOfBlock), typeof(Resources))]
        LastElementOfBlock
    }
}
