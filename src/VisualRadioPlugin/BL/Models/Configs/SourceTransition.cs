/*
 * Transition effects from Cut to VerticalSlideReverse, each with an explicit value 0 to 16 and a
 * localized description whose resource key is the member name prefixed with SourceTransition_.
 */
using Solrovan.Helpers;
using VisualRadioPlugin.Properties;

namespace VisualRadioPlugin.BL.Models.Configs
{
    public enum SourceTransition
    {
        /// <summary>
        /// Cut is 0, so an unset value defaults to a cut.
        /// </summary>
        [LocalizedDescription(nameof(Resources.SourceTransition_Cut), typeof(Resources))]
        Cut = 0,
        [LocalizedDescription(nameof(Resources.SourceTransition_Fade), typeof(Resources))]
        Fade = 1,
        [LocalizedDescription(nameof(Resources.SourceTransition_Zoom), typeof(Resources))]
        Zoom = 2,
        [LocalizedDescription(nameof(Resources.SourceTransition_Wipe), typeof(Resources))]
        Wipe = 3,
        [LocalizedDescription(nameof(Resources.SourceTransition_Slide), typeof(Resources))]
        Slide = 4,
        [LocalizedDescription(nameof(Resources.SourceTransition_Fly), typeof(Resources))]
        Fly = 5,
        [LocalizedDescription(nameof(Resources.SourceTransition_CrossZoom), typeof(Resources))]
        CrossZoom = 6,
        [LocalizedDescription(nameof(Resources.SourceTransition_FlyRotate), typeof(Resources))]
        FlyRotate = 7,
        /// <summary>
        /// Values are explicit, so members keep their numbers if the list is reordered, and a new
        /// member needs an unused value rather than a shifted one.
        /// </summary>
        [LocalizedDescription(nameof(Resources.SourceTransition_Cube), typeof(Resources))]
        Cube = 8,
        [LocalizedDescription(nameof(Resources.SourceTransition_CubeZoom), typeof(Resources))]
        CubeZoom = 9,
        [LocalizedDescription(nameof(Resources.SourceTransition_VerticalWipe), typeof(Resources))]
        VerticalWipe = 10,
        [LocalizedDescription(nameof(Resources.SourceTransition_VerticalSlide), typeof(Resources))]
        VerticalSlide = 11,
        [LocalizedDescription(nameof(Resources.SourceTransition_Merge), typeof(Resources))]
        Merge = 12,
        /// <summary>
        /// The reverse variants 13 to 16 pair by name with Wipe, Slide, VerticalWipe and
        /// VerticalSlide (3, 4, 10, 11) and come after all the base effects.
        /// </summary>
        [LocalizedDescription(nameof(Resources.SourceTransition_WipeReverse), typeof(Resources))]
        WipeReverse = 13,
        [LocalizedDescription(nameof(Resources.SourceTransition_SlideReverse), typeof(Resources))]
        SlideReverse = 14,
        [LocalizedDescription(nameof(Resources.SourceTransition_VerticalWipeReverse), typeof(Resources))]
        VerticalWipeReverse = 15,
        [LocalizedDescription(nameof(Resources.SourceTransition_VerticalSlideReverse), typeof(Resources))]
        VerticalSlideReverse = 16,
    }

}
