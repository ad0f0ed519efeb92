/*
 * Parameters for a custom command whose CommandUri the brain forwards unchanged to the configured
 * mixer address.
 */
using VisualRadioPlugin.BL.Models.Configs;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Events;

public class SendCustomVmixCommandParams : BaseMixerActionEventParams
{
    public string CommandUri { get; }

    public SendCustomVmixCommandParams(MixerConfig config, string command_uri) : base(config)
    {
        CommandUri = command_uri;
    }
}
