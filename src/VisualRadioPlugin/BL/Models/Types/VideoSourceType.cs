/*
 * Video source kinds, None as the default 0, then Vmix.
 */
namespace VisualRadioPlugin.BL.Models.Types
{
    public enum VideoSourceType
    {
        None,
        Vmix
    }
}
