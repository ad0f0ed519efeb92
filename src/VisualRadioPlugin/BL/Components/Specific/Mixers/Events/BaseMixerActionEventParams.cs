/*
 * Base for the action parameter types; its Config supplies the MixerType and ConfigJson that each
 * brain handler reads.
 */
using VisualRadioPlugin.BL.Models.Configs;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Events;

public abstract class BaseMixerActionEventParams
{
    public MixerConfig Config { get; }

    protected BaseMixerActionEventParams(MixerConfig config)
    {
        Config = config;
    }
}
