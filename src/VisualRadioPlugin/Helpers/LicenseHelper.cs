/*
 * Allows a scene to load only when its mixer type, read from the cached configuration, is Vmix and
 * the Vmix driver license flag is set. Every other mixer type is refused.
 */
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Common.Extensions;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.Helpers
{
    internal static class LicenseHelper
    {
        public static bool CanLoadScene(int scene_id, ConfigRepository config_rep)
        {
            var scene_mixer_type = config_rep.GetMixerTypeFromCachedConfig(scene_id);

            return scene_mixer_type == MixerType.Vmix && VisualRadioPluginLicenseChecker.HasVmixDriverLicense;
        }
    }
}
