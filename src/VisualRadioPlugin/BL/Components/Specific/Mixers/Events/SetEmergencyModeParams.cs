/*
 * Parameters for emergency mode: one input show configuration, passed to the driver together with
 * the mixer configuration and its address.
 */
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Events;

public class SetEmergencyModeParams : BaseMixerActionEventParams
{
    public VmixInputShowConfig EmergencyConfig { get; set; }

    public SetEmergencyModeParams(MixerConfig config, VmixInputShowConfig emergency_config) : base(config)
    {
        EmergencyConfig = emergency_config;
    }
}
