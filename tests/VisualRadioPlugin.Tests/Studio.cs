/*
 * Builds one PluginConfig for the mixer tests. It starts a VmixStandIn with five inputs and makes
 * a vMix mixer whose source ids are the input numbers. It adds two microphone detectors and one
 * scene with a wideshot and two close sources on that mixer. Mixer and Scene use Single, so they
 * throw unless the config holds exactly one of each. Dispose only disposes the VmixStandIn, so a
 * Studio must be disposed for its VmixStandIn to be released.
 */
using System.Collections.Generic;
using System.Linq;
using Devices;
using Newtonsoft.Json;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs;
using VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.Tests
{
    /// <summary>A small studio: a vMix stand-in with five inputs, its mixer config and one scene using it.</summary>
    public sealed class Studio : System.IDisposable
    {
        /// <summary>
        /// These values only hold while the input tuples passed to VmixStandIn stay in this order,
        /// since each source id is taken from its input's Number.
        /// </summary>
        public const int WIDESHOT = 1, HOST = 2, GUEST = 3, TITLES = 4, SPLASH = 5;   // video source ids = vMix input numbers
        public const int SCENE_ID = 10, WIDE_SOURCE = 11, HOST_SOURCE = 12, GUEST_SOURCE = 13;
        public const int HOST_MIC = 21, GUEST_MIC = 22;

        public readonly VmixStandIn Vmix;
        public readonly PluginConfig Config = new PluginConfig { IdStorage = new ModelIdStorage() };
        public MixerConfig Mixer => Config.Mixers.Single();
        public SceneConfig Scene => Config.Scenes.Single();

        /// <summary>
        /// A test can pass vmix_uri to point the mixer config at another address. When it is null,
        /// the config uses the VmixStandIn's own Uri.
        /// </summary>
        public Studio(string vmix_uri = null)
        {
            Vmix = new VmixStandIn(0, new[] { ("Wideshot", "Capture"), ("Host", "Capture"), ("Guest", "Capture"), ("Titles", "GT"), ("EMERGENCY", "Image") });
            // The mixer's JSON config lists overlays 1 and 2, which the scene's lower third and
            // graphics use further down.
            var mixer = new MixerConfig { Id = 1, Name = "vMix", MixerType = MixerType.Vmix,
                                          ConfigJson = new VmixMixerJsonConfig { VmixUri = vmix_uri ?? Vmix.Uri, Overlays = new List<int> { 1, 2 } }.Serialize() };
            // Each source gets the input's Number and Title, so for example HOST (2) is named
            // "Host", the name the mixer state later reports.
            foreach (var input in Vmix.Inputs)
                mixer.Sources.Add(new VideoSourceConfig { Id = input.Number, Name = input.Title });
            // The splash config points at input 5, which the emergency test expects to become
            // active.
            mixer.SplashScreenConfig = new VmixInputShowConfig { VideoSourceId = SPLASH };
            Config.Mixers.Add(mixer);

            // These detector ids are the ones the scene sources reference through DetectorIds.
            Config.Detectors.Add(new DetectorConfig { Id = HOST_MIC, Name = "Host mic", SignalDetectorPluginId = "mic-host" });
            Config.Detectors.Add(new DetectorConfig { Id = GUEST_MIC, Name = "Guest mic", SignalDetectorPluginId = "mic-guest" });

            // The timings and retention lists are assigned after SetDefaultValues returns, so they
            // replace whatever it set.
            var scene = new SceneConfig { Id = SCENE_ID, Name = "Studio", MixerId = 1 }.SetDefaultValues();
            (scene.MinSwitchViewTime, scene.DetectorActivateDelay, scene.DetectorDeactivateDelay) = (100, 50, 100);
            (scene.WideshotViewRetentionTimes, scene.CloseViewRetentionTimes) = (new List<int> { 300 }, new List<int> { 300 });
            scene.TransitionConfig = new SceneSourceTransitionConfig
            {
                SceneLoadAction = SceneSourceTransitionAction.SetTransitions2,
                Transition1 = new SourceTransitionConfig { Type = SourceTransition.Fade, Duration = 700 }
            };
            // camera 7 shows the wideshot and the host, camera 8 the guest
            scene.Sources.Add(new SceneSourceConfig { Id = WIDE_SOURCE, Name = "Wide", VideoSourceId = WIDESHOT, Type = SceneSourceType.WideshotPlan,
                                                      DeviceId = 7, DeviceDefaultPresetId = 71 });
            var host = new SceneSourceConfig { Id = HOST_SOURCE, Name = "Host", VideoSourceId = HOST, Type = SceneSourceType.ClosePlan,
                                               DeviceId = 7, DeviceDefaultPresetId = 72 };
            host.DevicePresets.Add(new DevicePreset { PresetId = 72, ActivateLogicType = DevicePresetActivateLogicType.WithCurrentSceneSource });
            // This links the host source to detector 21, declared above.
            host.DetectorIds.Add(HOST_MIC);
            host.LowerThirdTexts.Add("Anna Host");
            scene.Sources.Add(host);
            var guest = new SceneSourceConfig { Id = GUEST_SOURCE, Name = "Guest", VideoSourceId = GUEST, Type = SceneSourceType.ClosePlan,
                                                DeviceId = 8, DeviceDefaultPresetId = 81 };
            guest.DetectorIds.Add(GUEST_MIC);
            scene.Sources.Add(guest);
            // The scene JSON puts the lower third on overlay 2 and one graphic on overlay 1, both
            // showing the TITLES input.
            scene.ConfigJson = JsonConvert.SerializeObject(new VmixSceneJsonConfig
            {
                LowerThirdConfig = new VmixInputShowConfig { VideoSourceId = TITLES, Overlay = 2 },
                GraphicConfigs = { new VmixInputShowConfig { VideoSourceId = TITLES, Overlay = 1 } }
            });
            Config.Scenes.Add(scene);
        }

        /// <summary>
        /// Each call builds a new SceneFullConfig from the single scene, the single mixer and a
        /// fresh list copy of the detectors.
        /// </summary>
        public SceneFullConfig FullConfig() =>
            new SceneFullConfig(Scene, Mixer, Config.Detectors.ToList());

        public void Dispose()
        {
            Vmix.Dispose();
        }
    }
}
