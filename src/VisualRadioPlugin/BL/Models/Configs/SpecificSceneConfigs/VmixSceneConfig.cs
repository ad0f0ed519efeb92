/*
 * Builds the Vmix scene settings, which record the video source that each overlay number shows.
 * The constructor parses the scene's ConfigJson and derives GraphicInputs, one entry per overlay
 * number in the mixer settings, filled from the saved assignments. UpdateBaseConfig writes the
 * assigned entries back into ConfigJson. AutoCreateSceneSources replaces the scene's sources with
 * one per non-graphic mixer input, typed by its name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommonUtils;
using Newtonsoft.Json;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerSourceConfigs;
using VisualRadioPlugin.Utils;

namespace VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs
{
    public class VmixInputShowConfig : BaseNotifier
    {
        private int? _overlay;
        private int? _videoSourceId;

        public int? Overlay
        {
            get => _overlay;
            set
            {
                // Numbers outside 1 to 6 are stored as null, so 0 and 7 both become null; a null
                // value passes through because lifted comparisons with null are false.
                if (value < 1 || value > 6)
                {
                    value = null;
                }

                if (value == _overlay)
                {
                    return;
                }

                _overlay = value;
                OnPropertyChanged();
            }
        }
        public int? VideoSourceId
        {
            get => _videoSourceId;
            set
            {
                // Zero means no source and is stored as null, so HasValue checks treat it as
                // unassigned.
                if (value == 0)
                {
                    value = null;
                }
                if (value == _videoSourceId)
                {
                    return;
                }

                _videoSourceId = value;
                OnPropertyChanged();
            }
        }
    }
    public class VmixSceneJsonConfig : BaseNotifier
    {
        public VmixInputShowConfig LowerThirdConfig { get; set; } = new VmixInputShowConfig();
        public ObservableCollection<VmixInputShowConfig> GraphicConfigs { get; set; } = new ObservableCollection<VmixInputShowConfig>();
    }
    public class VmixSceneConfig : BaseSpecificSceneConfig
    {
        public VmixSceneJsonConfig SpecificConfig { get; }
        public VmixMixerConfig MixerConfig { get; }
        public IReadOnlyList<VmixInputShowConfig> GraphicInputs { get; }

        public VmixSceneConfig(
            SceneConfig config,
            VmixMixerConfig vmix_mixer_config) : base(config)
        {
            MixerConfig = vmix_mixer_config;
            try
            {
                // Malformed JSON is logged and replaced by empty settings so that construction
                // still succeeds; the saved assignments are then lost, and the next
                // UpdateBaseConfig overwrites ConfigJson.
                SpecificConfig = string.IsNullOrEmpty(config.ConfigJson)
                    ? new VmixSceneJsonConfig()
                    : JsonConvert.DeserializeObject<VmixSceneJsonConfig>(config.ConfigJson);
            }
            catch (Exception ex)
            {
                PluginLog.LogException(ex);
                SpecificConfig = new VmixSceneJsonConfig();
            }

            SpecificConfig.PropertyChanged += (s, e) => { UpdateBaseConfig(); };

            var list = new List<VmixInputShowConfig>();
            // Entries follow ascending overlay order. Example: overlays [3, 1] with a saved
            // {Overlay 3, VideoSourceId 12} give [{1, null}, {3, 12}]. Saved entries for overlays
            // the mixer no longer lists are dropped, and GraphicInputs does not follow later
            // overlay changes.
            foreach (var overlay in vmix_mixer_config.SpecificConfig.Overlays.OrderBy(x=>x))
            {
                var video_source_id = SpecificConfig.GraphicConfigs
                    .FirstOrDefault(x => x.Overlay == overlay)
                    ?.VideoSourceId;
                list.Add(new VmixInputShowConfig()
                {
                    Overlay = overlay,
                    VideoSourceId = video_source_id,
                });
            }

            GraphicInputs = list;
        }

        public override void UpdateBaseConfig()
        {
            // Rebuilds the saved list from the inputs that have a source, adding those same
            // objects, so [{1, null}, {3, 12}] is stored as [{3, 12}].
            SpecificConfig.GraphicConfigs.Clear();
            foreach (var input_config in GraphicInputs.Where(x => x.VideoSourceId.HasValue))
            {
                SpecificConfig.GraphicConfigs.Add(input_config);
            }

            Config.ConfigJson = JsonConvert.SerializeObject(SpecificConfig);
        }


        private static readonly IReadOnlyList<string> _graphicInputTypes = new List<string>(new []
        {
            "GT",
            "XAML"
        });

        public static bool IsGraphicInputType(string input_type)
        {
            // Case is ignored, so "xaml" matches; a null input type throws on ToUpper.
            return _graphicInputTypes.Contains(input_type.ToUpper());
        }

        public override void AutoCreateSceneSources(ModelIdProvider id_provider)
        {
            // Existing sources are discarded first, and sources are added in SourceConfigs order.
            // A name containing WIDESHOT in any case gives WideshotPlan, and any other name gives
            // ClosePlan. A null Type or Name throws on ToUpper.
            Config.Sources.Clear();
            foreach (var video_source in MixerConfig.SourceConfigs)
            {
                var source_type_upper = video_source.SpecificConfig.Type.ToUpper();
                var source_name_upper = video_source.SpecificConfig.Name.ToUpper();
                if (!IsGraphicInputType(source_type_upper))
                {
                    var is_wideshot = source_name_upper.Contains("WIDESHOT");
                    var source = new SceneSourceConfig()
                    {
                        VideoSourceId = video_source.Config.Id, 
                        Name = video_source.Config.Name,
                        Type = is_wideshot ? SceneSourceType.WideshotPlan : SceneSourceType.ClosePlan,
                    };
                    source.Id = id_provider.GenerateId(source);
                    Config.Sources.Add(source);
                }
            }
        }

        public override bool CanAutoCreateSceneSources()
        {
            return true;
        }
    }
}
