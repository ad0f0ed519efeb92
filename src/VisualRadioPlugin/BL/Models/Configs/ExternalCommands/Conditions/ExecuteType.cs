/*
 * Begin (0) and End (1), displayed as the FromBegin and FromEnd resource descriptions.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions
{
    public enum ExecuteType
    {
        [LocalizedDescription(nameof(Resources.FromBegin), typeof(Resources))]
        Begin = 0,
        [LocalizedDescription(nameof(Resources.FromEnd), typeof(Resources))]
        End = 1
    }
}
