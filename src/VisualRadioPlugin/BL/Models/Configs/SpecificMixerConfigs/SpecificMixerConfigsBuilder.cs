/*
 * Chooses the mixer-specific wrapper for a MixerConfig by its MixerType, and only MixerType.Vmix
 * yields one, a VmixMixerConfig. A null config, any other type, or an exception while building
 * (logged through PluginLog) gives null, so callers must check the result.
 */
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs
{
    public static class SpecificMixerConfigsBuilder
    {
        public static BaseSpecificMixerConfig BuildConfig(MixerConfig config)
        {
            if (config == null) return null;

            try
            {
                switch (config.MixerType)
                {
                    case MixerType.Vmix:
                        return new VmixMixerConfig(config);
                    default:
                        return null;
                }

            }
            catch (System.Exception ex)
            {
                PluginLog.LogException(ex);
                return null;
            }
        }
    }
}
