/*
 * Single mixer kind, Vmix, shown as vMix by its Description.
 */
using System.ComponentModel;
using VisualRadioPlugin.Converters;

namespace VisualRadioPlugin.BL.Models.Types
{
    public enum MixerType
    {
        [Description("vMix")]
        Vmix
    }
}
