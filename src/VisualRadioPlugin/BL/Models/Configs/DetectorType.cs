/*
 * Two detector kinds whose Description attributes give the display names Microphone and Player.
 */
using System.ComponentModel;
using VisualRadioPlugin.Converters;

namespace VisualRadioPlugin.BL.Models.Configs
{
    public enum DetectorType
    {
        [Description("Microphone")]
        Microphone,

        [Description("Player")]
        Player
    }
}
