/*
 * Three priority levels ordered by value, Low 0, Normal 1 and High 2, so comparing the numbers
 * follows the priority.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs
{
    public enum SceneSourcePriority
    {
        [LocalizedDescription(nameof(Resources.Low), typeof(Resources))]
        Low,
        [LocalizedDescription(nameof(Resources.Normal), typeof(Resources))]
        Normal,
        [LocalizedDescription(nameof(Resources.High), typeof(Resources))]
        High
    }
}
