/*
 * Pairs a generic VideoSourceConfig with typed string settings (number, name, type, details) kept
 * in its ConfigJson. One constructor parses an existing config's JSON; the other wraps
 * already-parsed settings under a given id, taking the name from them. Edits to SpecificConfig
 * reach ConfigJson only through GetConfig.
 */
using CommonUtils;
using CommonUtils.ModelProviders;
using VisualRadioPlugin.Utils;
using Newtonsoft.Json;

namespace VisualRadioPlugin.BL.Models.Configs.SpecificMixerSourceConfigs
{
    public class VmixVideoSourceJsonConfig : BaseNotifier
    {
        private string _details;
        private string _type;
        private string _name;
        private string _number;

        public string Number
        {
            get => _number;
            set
            {
                if (value == _number)
                {
                    return;
                }

                _number = value;
                OnPropertyChanged();
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                if (value == _name)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged();
            }
        }
        public string Type
        {
            get => _type;
            set
            {
                if (value == _type)
                {
                    return;
                }

                _type = value;
                OnPropertyChanged();
            }
        }
        public string Details
        {
            get => _details;
            set
            {
                if (value == _details)
                {
                    return;
                }

                _details = value;
                OnPropertyChanged();
            }
        }
    }
    public class VmixVideoSourceConfig : BaseNamedModel
    {
        /// <summary>
        /// Id and Name are read through to the wrapped config, so changing Config changes them too.
        /// </summary>
        public override int Id => Config.Id;
        public override string Name => Config.Name;
        public VideoSourceConfig Config { get; }
        public VmixVideoSourceJsonConfig SpecificConfig { get; }

        public VmixVideoSourceConfig(VideoSourceConfig config)
        {
            Config = config;
            // An empty or null ConfigJson yields default settings; malformed JSON is not caught
            // here and propagates out of the constructor.
            SpecificConfig = string.IsNullOrEmpty(config.ConfigJson)
                ? new VmixVideoSourceJsonConfig()
                : JsonConvert.DeserializeObject<VmixVideoSourceJsonConfig>(config.ConfigJson);
        }

        public VmixVideoSourceConfig(int id, VmixVideoSourceJsonConfig json_config)
        {
            // ConfigJson of the new config stays unset until GetConfig is called.
            Config = new VideoSourceConfig() {Id = id, Name = json_config.Name};
            SpecificConfig = json_config;
        }

        public VideoSourceConfig GetConfig()
        {
            // Reserializes on every call and returns the same Config instance rather than a copy.
            Config.ConfigJson = JsonConvert.SerializeObject(SpecificConfig);
            return Config;
        }
    }
}
