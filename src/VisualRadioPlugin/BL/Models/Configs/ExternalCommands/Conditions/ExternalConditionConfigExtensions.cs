/*
 * Copies one condition onto another and deep-copies its action sequence entries.
 */
using System.Linq;
using CommonUtils.Collections;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions
{
    public static class ExternalConditionConfigExtensions
    {
        public static ExternalConditionConfig UpdateFrom(this ExternalConditionConfig dst, ExternalConditionConfig src)
        {
            dst.Id = src.Id;
            dst.Type = src.Type;
            // Reads through the getter, so when src.Type is not the default this copies null.
            dst.ElementAttribute = src.ElementAttribute;
            dst.BlockAttribute = src.BlockAttribute;
            dst.ElementMediaType = src.ElementMediaType;
            dst.BlockMediaType = src.BlockMediaType;
            dst.Group = src.Group;
            dst.Priority = src.Priority;

            // Each entry becomes a new ActionSequenceConfig, so dst gets its own list and items.
            // Assigning the list moves the collection-change handler onto it.
            var sequenceConfigs = src.SequenceConfigs.Select(x => new ActionSequenceConfig().UpdateFrom(x));
            dst.SequenceConfigs = new TrulyObservableCollection<ActionSequenceConfig>(sequenceConfigs);

            return dst;
        }
    }
}
