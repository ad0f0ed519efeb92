/*
 * Base for mixer-specific settings wrappers: holds the MixerConfig, re-raises any of its property
 * changes as a change of Config, and has subclasses write their data back through
 * SerializeDataToConfig.
 */
using System.Windows.Input;
using CommonUtils;

namespace VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs
{
    public abstract class BaseSpecificMixerConfig : BaseNotifier
    {
        public MixerConfig Config { get; }
        public ICommand ReloadMixerConfigClickCommand { get; set; }

        protected BaseSpecificMixerConfig(MixerConfig config)
        {
            Config = config;
            Config.PropertyChanged += (s, e) => { OnPropertyChanged(nameof(Config)); };
        }

        public abstract void SerializeDataToConfig();
    }
}
