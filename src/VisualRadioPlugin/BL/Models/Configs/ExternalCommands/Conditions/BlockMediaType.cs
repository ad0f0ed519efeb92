/*
 * Block media kinds whose values are distinct single bits, Commercials 1, News 2, Program 4 and
 * Music 16, so they can be combined bitwise.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions
{
    public enum BlockMediaType
    {
        [LocalizedDescription(nameof(Resources.Commercials), typeof(Resources))]
        Commercials = 1,

        [LocalizedDescription(nameof(Resources.News), typeof(Resources))]
        News = 2,

        [LocalizedDescription(nameof(Resources.Program), typeof(Resources))]
        Program = 4,

        [LocalizedDescription(nameof(Resources.Music), typeof(Resources))]
        Music = 16,

        /// <summary>
        /// Block is bit 30 (1073741824), yet it shows the Undefined description.
        /// </summary>
        [LocalizedDescription(nameof(Resources.Undefined), typeof(Resources))]
        Block = 1 << 30
    }
}
