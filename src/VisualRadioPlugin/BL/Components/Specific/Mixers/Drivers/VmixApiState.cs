/*
 * Extends the mixer state with overlay numbers and video source configs; both lists start empty
 * rather than null.
 */
using System.Collections.Generic;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerSourceConfigs;

namespace VisualRadioPlugin.BL.Components.Specific.Mixers.Drivers;

public class VmixApiState : MixerState
{
    public List<int> Overlays { get; set; } = new();
    public List<VmixVideoSourceJsonConfig> SourceConfigs { get; set; } = new();
}
