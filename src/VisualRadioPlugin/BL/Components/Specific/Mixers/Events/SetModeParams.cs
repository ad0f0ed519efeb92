/*
 * Event parameters that pass the mixer config to the base class and carry a boolean Mode given at
 * construction.
 */
using VisualRadioPlugin.BL.Models.Configs;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Events;

public class SetModeParams : BaseMixerActionEventParams
{
    public bool Mode { get; set; }

    public SetModeParams(MixerConfig config, bool mode) : base(config)
    {
        Mode = mode;
    }
}
