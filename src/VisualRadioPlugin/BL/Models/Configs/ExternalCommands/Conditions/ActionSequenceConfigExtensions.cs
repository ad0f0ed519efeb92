/*
 * Copies every field of one sequence entry onto another and returns the target for chaining.
 * ActionSequence is copied by plain assignment rather than rebuilt, and changed values notify
 * through the setters.
 */
namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions
{
    public static class ActionSequenceConfigExtensions
    {
        public static ActionSequenceConfig UpdateFrom(this ActionSequenceConfig dst, ActionSequenceConfig src)
        {
            dst.Id = src.Id;
            dst.ActionId = src.ActionId;
            dst.OffsetValue = src.OffsetValue;
            dst.OffsetType = src.OffsetType;
            dst.ExecuteType = src.ExecuteType;
            dst.EarlyCompletionType = src.EarlyCompletionType;
            dst.ActionSequence = src.ActionSequence;

            return dst;
        }
    }
}
