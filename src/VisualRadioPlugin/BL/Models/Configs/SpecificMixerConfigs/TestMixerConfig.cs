/*
 * Declares an empty settings type and a BaseSpecificMixerConfig subclass whose constructor throws
 * NotSupportedException once the base constructor has run.
 */
using System;
using CommonUtils;

namespace VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs
{
    public class TestMixerJsonConfig : BaseNotifier
    {
    }
    public class TestMixerConfig : BaseSpecificMixerConfig
    {
        public TestMixerConfig(MixerConfig config) : base(config)
        {
            throw new NotSupportedException();
        }

        public override void SerializeDataToConfig()
        {
            
        }
    }
}
