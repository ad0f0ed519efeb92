/*
 * Media kinds numbered 0 to 5 in sequence, with Undefined as the default 0.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions
{
    public enum MediaType
    {
        [LocalizedDescription(nameof(Resources.Undefined), typeof(Resources))] 
        Undefined = 0,

        [LocalizedDescription(nameof(Resources.Commercials), typeof(Resources))]
        Commercials = 1,

        [LocalizedDescription(nameof(Resources.Jingles), typeof(Resources))]
        Jingles = 2,

        /// <summary>
        /// These numbers differ from BlockMediaType's bit values: Music is 3 here but 16 there, and
        /// News is 5 here but 2 there, so casting between the two enums mismatches them.
        /// </summary>
        [LocalizedDescription(nameof(Resources.Music), typeof(Resources))]
        Music = 3,

        [LocalizedDescription(nameof(Resources.Program), typeof(Resources))]
        Program = 4,

        [LocalizedDescription(nameof(Resources.News), typeof(Resources))]
        News = 5,
    }
}
