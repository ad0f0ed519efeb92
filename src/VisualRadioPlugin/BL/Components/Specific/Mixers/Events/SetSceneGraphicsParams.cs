/*
 * Parameters for scene graphics: a list of input show configurations and a mode flag, both passed
 * to the driver with the mixer configuration.
 */
using System.Collections.Generic;
using VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Events;

public class SetSceneGraphicsParams : BaseMixerActionEventParams
{
    public IReadOnlyList<VmixInputShowConfig> InputShowConfigs { get; set; }
    public bool Mode { get; set; }

    public SetSceneGraphicsParams(VisualRadioPlugin.BL.Models.Configs.MixerConfig config, IReadOnlyList<VmixInputShowConfig> input_show_configs, bool mode) : base(config)
    {
        InputShowConfigs = input_show_configs;
        Mode = mode;
    }
}
