/*
 * Looks up a scene's mixer type from the repository's cached config only, without reading storage.
 */
using System.Linq;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.BL.Components.Common.Extensions
{
    public static class ConfigRepositoryExtensions
    {
        public static MixerType? GetMixerTypeFromCachedConfig(this ConfigRepository repo, int scene_id)
        {
            var scene_config = repo.CachedConfig.Scenes.FirstOrDefault(x => x.Id == scene_id);

            // An unknown scene id leaves scene_config null, no mixer matches, and the result is
            // null.
            return repo.CachedConfig.Mixers
                .FirstOrDefault(x => x.Id == scene_config?.MixerId)
                ?.MixerType;
        }
    }
}
