/*
 * Declares an empty settings type and a BaseSpecificSceneConfig subclass that keeps the given
 * TestMixerConfig and a new empty settings object. Writing back and auto-creation do nothing, and
 * CanAutoCreateSceneSources returns false.
 */
using CommonUtils;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs;

namespace VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs
{
    public class TestSceneJsonConfig : BaseNotifier
    {
    }
    public class TestSceneConfig : BaseSpecificSceneConfig
    {
        public TestSceneJsonConfig SpecificConfig { get; }
        public TestMixerConfig MixerConfig { get; }

        public TestSceneConfig(
            SceneConfig config,
            TestMixerConfig vmix_mixer_config)
            : base(config)
        {
            MixerConfig = vmix_mixer_config;
            SpecificConfig = new TestSceneJsonConfig();
        }

        public override void UpdateBaseConfig()
        {
            
        }

        public override void AutoCreateSceneSources(ModelIdProvider id_provider)
        {
            
        }

        public override bool CanAutoCreateSceneSources()
        {
            return false;
        }
    }
}
