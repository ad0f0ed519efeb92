using Solrovan.Helpers;
using VisualRadioPlugin.Converters;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs
{
    /// <summary>
    /// ClosePlan is zero and so the default for an unset source type.
    /// </summary>
    public enum SceneSourceType
    {
        [LocalizedDescription(nameof(Resources.ClosePlan), typeof(Resources))]
	    ClosePlan,
	    [LocalizedDescription(nameof(Resources.WideshotPlan), typeof(Resources))]
	    WideshotPlan
    }
}
