/*
 * Whether to execute on early completion, fixed at 0 for NotExecute and 1 for Execute.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions
{
    public enum EarlyCompletionType
    {
        [LocalizedDescription(nameof(Resources.NotExecute), typeof(Resources))]
        NotExecute = 0,
        [LocalizedDescription(nameof(Resources.Execute), typeof(Resources))]
        Execute = 1,
    }
}
