/*
 * Wraps a MixerConfig of MixerType.Vmix in a typed view: its JSON settings are parsed into
 * SpecificConfig and its sources are wrapped as VmixVideoSourceConfig objects.
 * SerializeDataToConfig writes both back into Config and runs by itself on each SpecificConfig
 * change. Edits to SourceConfigs reach Config only on the next such call.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommonUtils.Collections;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerSourceConfigs;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs
{
    public class VmixMixerConfig : BaseSpecificMixerConfig
    {
        private ObservableCollection<VmixVideoSourceConfig> _sourceConfigs = new ObservableCollection<VmixVideoSourceConfig>();
        public VmixMixerJsonConfig SpecificConfig { get; }

        public ObservableCollection<VmixVideoSourceConfig> SourceConfigs
        {
            get { return _sourceConfigs; }
            set
            {
                if (Equals(value, _sourceConfigs)) return;
                _sourceConfigs = value;
                OnPropertyChanged(nameof(SourceConfigs));
            }
        }

        public VmixMixerConfig(MixerConfig config) : base(config)
        {
            if (config.MixerType != MixerType.Vmix)
                throw new ArgumentException("Wrong config type");

            try
            {
                SpecificConfig = VmixMixerJsonConfig.Deserialize(config.ConfigJson);
            }
            catch (Exception e)
            {
                // Unreadable JSON is logged and replaced with default settings, so construction
                // still succeeds.
                PluginLog.LogException(e);
                SpecificConfig = new VmixMixerJsonConfig();
            }

            Config.Sources
                .Select(x => new VmixVideoSourceConfig(x))
                .ToList().ForEach(x => SourceConfigs.Add(x));

            SpecificConfig.PropertyChanged += (s, e) => SerializeDataToConfig();
        }

        public override void SerializeDataToConfig()
        {
            Config.ConfigJson = SpecificConfig.Serialize();
            // Rebuilds Sources from each wrapper's GetConfig, replacing the previous collection.
            Config.Sources = new TrulyObservableCollection<VideoSourceConfig>(SourceConfigs.Select(x => x.GetConfig()));
        }
    }
}
