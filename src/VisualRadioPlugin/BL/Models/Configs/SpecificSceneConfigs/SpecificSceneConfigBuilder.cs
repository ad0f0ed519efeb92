/*
 * Picks the scene-settings wrapper from the mixer's MixerType. For MixerType.Vmix it builds the
 * mixer wrapper first and pairs it with the scene; null inputs, other types or any exception
 * (logged via PluginLog) give null.
 */
using System;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs
{
    public abstract class SpecificSceneConfigBuilder
    {
        public static BaseSpecificSceneConfig BuildConfig(SceneConfig scene_config, MixerConfig mixer_config)
        {
            if (scene_config == null || mixer_config == null) return null;

            try
            {
                switch (mixer_config.MixerType)
                {
                    case MixerType.Vmix:
                        // If the mixer builder returns null or another wrapper type, the pattern
                        // fails and the result is null instead of a scene config without a mixer.
                        return SpecificMixerConfigsBuilder.BuildConfig(mixer_config) is VmixMixerConfig vmix_mixer_config
                            ? new VmixSceneConfig(scene_config, vmix_mixer_config)
                            : null;
                    default:
                        return null;
                }

            }
            catch (Exception ex)
            {
                PluginLog.LogException(ex);
                return null;
            }
        }
    }
}
