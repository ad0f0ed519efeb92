/*
 * Stores a plugin configuration through ConfigRepository and loads it back from disk. The first
 * test fills in mixers, scenes, devices and presets, then checks they survive a round trip through
 * the single PluginConfig.json under SystemPath. The second test checks that a file with a
 * different configVersion loads with no scenes. Both tests edit the stored JSON text before a
 * repository built afterwards reads it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.DeviceConfigs;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs;
using VisualRadioPlugin.BL.Models.Types;
using VisualRadioPlugin.Drivers.Visca;
using VisualRadioPlugin.Utils.EventManagers;
using Xunit;

namespace VisualRadioPlugin.Tests
{
    public class ConfigRepositoryTests : TestHost
    {
        [Fact]
        public void StoredConfigIsWrittenUnderTheSystemPathAndLoadsBack()
        {
            using var event_manager = new LocalEventManager();
            var repository = new ConfigRepository(event_manager);
            // ForceLoadPluginConfig supplies the config the test fills in. The ids tie the graph
            // together: scene 2 uses mixer 1, scene source 3 points at mixer source 4, and device
            // 5 has CameraId 3.
            var config = repository.ForceLoadPluginConfig();
            var mixer = new MixerConfig { Id = 1, Name = "vMix", MixerType = MixerType.Vmix,
                                          ConfigJson = new VmixMixerJsonConfig { VmixUri = "http://127.0.0.1:9" }.Serialize() };
            mixer.Sources.Add(new VideoSourceConfig { Id = 4, Name = "Cam 1" });
            config.Mixers.Add(mixer);
            var scene = new SceneConfig { Id = 2, Name = "Studio", MixerId = 1 };
            scene.Sources.Add(new SceneSourceConfig { Id = 3, Name = "Host", VideoSourceId = 4 });
            config.Scenes.Add(scene);
            var device = new DeviceConfig { Id = 5, Name = "Cam", ProtocolType = CameraProtocolType.Canon, IpAddress = "127.0.0.1", Port = "5678", CameraId = 3 };
            device.Presets.Add(new DevicePresetConfig { Id = 6, Preset = new ViscaCameraPreset { Name = "Wide", PanPosition = 120, ZoomPosition = 900 } });
            config.Devices.Add(device);

            repository.StorePluginConfig(config);

            // Searching all directories checks that exactly one PluginConfig.json exists anywhere
            // under SystemPath, without fixing which subfolder the repository writes to.
            var files = Directory.GetFiles(SystemPath, "PluginConfig.json", SearchOption.AllDirectories);
            Assert.Single(files);
            // a file of a version that did not write the retention times
            File.WriteAllText(files[0], Regex.Replace(File.ReadAllText(files[0]), "\"(wideshot|close)ViewRetentionTimes\":\\[\\],", ""));
            // The repository is built after the edit, so whatever it loads includes the edit.
            var loaded = new ConfigRepository(event_manager).CachedConfig;
            Assert.Equal("Studio", loaded.Scenes.Single().Name);
            Assert.Equal(4, loaded.Scenes.Single().Sources.Single().VideoSourceId);
            Assert.Empty(loaded.Scenes.Single().WideshotViewRetentionTimes.Concat(loaded.Scenes.Single().CloseViewRetentionTimes));
            Assert.Equal("http://127.0.0.1:9", VmixMixerJsonConfig.Deserialize(loaded.Mixers.Single().ConfigJson).VmixUri);
            Assert.Equal("Cam 1", loaded.Mixers.Single().Sources.Single().Name);
            // Checks that CameraId and the string Port survive storage, and that
            // CloneConfigWithoutPresets keeps CameraId 3.
            Assert.Equal((3, "5678", 3), (loaded.Devices.Single().CameraId, loaded.Devices.Single().Port, loaded.Devices.Single().CloneConfigWithoutPresets().CameraId));
            // Assert.IsType needs the exact type, so the preset must come back as
            // ViscaCameraPreset and not as a base type.
            var preset = Assert.IsType<ViscaCameraPreset>(loaded.Devices.Single().Presets.Single().Preset);
            Assert.Equal(("Wide", 120, 900), (preset.Name, preset.PanPosition, preset.ZoomPosition));
            Assert.Equal(2, new ConfigRepository(event_manager).GetSceneFullConfig(2).Id);
        }

        [Fact]
        public void ConfigOfAnotherVersionLoadsEmpty()
        {
            using var event_manager = new LocalEventManager();
            var repository = new ConfigRepository(event_manager);
            var config = new PluginConfig();
            config.Scenes.Add(new SceneConfig { Id = 2, Name = "Studio" });
            repository.StorePluginConfig(config);
            var path = Directory.GetFiles(SystemPath, "PluginConfig.json", SearchOption.AllDirectories).Single();
            // The Replace only matches if configVersion is written with no spaces around the
            // colon. If it matched nothing, the file would still load scene "Studio" and the
            // assertion below would fail.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"configVersion\":\"1\"", "\"configVersion\":\"0\""));

            Assert.Empty(new ConfigRepository(event_manager).CachedConfig.Scenes);
        }
    }
}
