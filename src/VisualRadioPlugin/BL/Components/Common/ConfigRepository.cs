/*
 * Caches the plugin configuration from a JSON file and tracks the active scene id. Loading falls
 * back to a default config when the file is missing, of another version or unreadable; saving
 * serializes presets, stamps the version, writes the file and reloads it. Each change of the
 * cached config fires an update event, and each reload re-checks that the active scene id still
 * names an existing scene.
 */
using System;
using System.IO;
using System.Linq;
using Solrovan.SolrovanEnvironment;
using Newtonsoft.Json;
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Common
{
    public interface IConfigRepository
    {
        int? GetActiveSceneId();
        void SetActiveSceneId(int scene_id);

        SceneFullConfig GetSceneFullConfig(int scene_id);

        PluginConfig ForceLoadPluginConfig();
        void StorePluginConfig(PluginConfig config);
    }

    public class ConfigRepository : IConfigRepository, IDisposable
    {
        private readonly ILocalEventManager _eventManager;
        protected int? _lastSceneId;

        private PluginConfig _cachedConfig;
        public PluginConfig CachedConfig
        {
            get => _cachedConfig;
            // Fires the update event only when the new value differs by ==, so assigning the same
            // instance again is silent.
            protected set
            {
                if (_cachedConfig == value) return;

                _cachedConfig = value;
                _eventManager.FireEvent(new PluginConfigUpdaterCommonEvent(this, value));
            }
        }

        public ConfigRepository(ILocalEventManager event_manager)
        {
            // Must be set before the reload below, because that reload assigns CachedConfig and so
            // fires an event during construction.
            _eventManager = event_manager;

            ReloadCachedConfig();
        }

        public int? GetActiveSceneId() => _lastSceneId;
        /// <summary>
        /// Kept in memory only; a later reload replaces it if no loaded scene has this id.
        /// </summary>
        public void SetActiveSceneId(int scene_id) => _lastSceneId = scene_id;

        public SceneFullConfig GetSceneFullConfig(int scene_id)
        {
            // Reads storage only when nothing is cached yet.
            var plugin_config = CachedConfig ?? (CachedConfig = ForceLoadPluginConfig());

            var scene_config = plugin_config?.Scenes
                .FirstOrDefault(x => x.Id == scene_id);
            if (scene_config == null) return null;

            var mixer_config = plugin_config.Mixers.FirstOrDefault(x => x.Id == scene_config.MixerId);
            // Example: sources with detector ids [1,2] and [2,4] give [1,2,4]; ids with no
            // matching detector are simply dropped.
            var detector_ids = scene_config.Sources.SelectMany(x => x.DetectorIds)
                .Distinct()
                .ToList();
            var detector_configs = plugin_config.Detectors
                .Where(x => detector_ids.Contains(x.Id))
                .ToList();

            // A missing scene and a missing mixer both give null.
            return mixer_config == null 
                ? null 
                : new SceneFullConfig(scene_config, mixer_config, detector_configs);
        }

        public PluginConfig ForceLoadPluginConfig() => LoadPluginConfigFromStorage();

        public void StorePluginConfig(PluginConfig config)
        {
            SavePluginConfigToStorage(config);
            // Saving already cached the saved instance; this swaps in a freshly read copy, so the
            // update event can fire twice.
            ReloadCachedConfig();
        }

        private void ReloadCachedConfig()
        {
            CachedConfig = ForceLoadPluginConfig();

            // Resets when the id is unset, the config is null or no scene has the id: scenes [3,5]
            // with id 7 give 3, and an empty scene list gives null.
            if (!_lastSceneId.HasValue ||
                CachedConfig?.Scenes.All(x => x.Id != _lastSceneId) != false)
            {
                _lastSceneId = CachedConfig?.Scenes.FirstOrDefault()?.Id;
            }
        }

        #region File extensions

        private static PluginConfig LoadPluginConfigFromStorage()
        {
            try
            {
                var config_path = GetConfigFilePath();

                if (!File.Exists(config_path)) return new PluginConfig();

                var json = File.ReadAllText(config_path);
                var config = JsonConvert.DeserializeObject<PluginConfig>(json);

                // A file of another version is replaced by defaults, not converted.
                if (config.ConfigVersion != PluginConfig.CONFIG_VERSION)
                    return new PluginConfig();

                AfterLoadPluginConfig(config);
                return config;
            }
            catch (Exception ex)
            {
                // Read or parse errors are logged and defaults returned instead of an exception.
                PluginLog.LogException(ex);
                return new PluginConfig();
            }
        }

        private void SavePluginConfigToStorage(PluginConfig config)
        {
            try
            {
                // Each device serializes its presets before the JSON is built; the version stamp
                // lets the load check accept this file.
                PreSavePluginConfig(config);

                config.ConfigVersion = PluginConfig.CONFIG_VERSION;
                var json = JsonConvert.SerializeObject(config);

                File.WriteAllText(GetConfigFilePath(), json);
                CachedConfig = config;
            }
            catch (Exception ex)
            {
                PluginLog.LogException(ex);
            }
        }

        private static void AfterLoadPluginConfig(PluginConfig config)
        {
            foreach (var device in config.Devices)
                device.DeserializePresets();

            // Runs after every device's presets are deserialized and hands each scene source the
            // whole config.
            foreach (var scene_source in config.Scenes.SelectMany(x => x.Sources))
                scene_source.AfterBuildConfig(config);
        }

        private static void PreSavePluginConfig(PluginConfig config)
        {
            foreach (var device in config.Devices)
                device.SerializePresets();
        }

        private static string GetConfigFilePath()
        {
            var path = Path.Combine(ConfigurationImpl.GetSystemPath(), @"..\PluginConfigs\VisualRadioConfig");
            // Creates the folder if absent, so the first save needs no setup.
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);

            return Path.Combine(path, "PluginConfig.json");
        }

        #endregion File extensions

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty here; derived classes override it to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }
}
