/*
 * Builds a scene config by copying every field of a plain SceneConfig and then attaching the mixer
 * config and the scene's detector configs. SceneState consumes it and builds one DetectorState for
 * each entry in DetectorConfigs.
 */
using System.Collections.Generic;

namespace VisualRadioPlugin.BL.Models.Configs
{
    public class SceneFullConfig : SceneConfig
    {
        /// <summary>
        /// Get-only, so the mixer and detector configs are set once by the constructor and cannot
        /// be swapped later.
        /// </summary>
        public MixerConfig MixerConfig { get; }

        public IReadOnlyList<DetectorConfig> DetectorConfigs { get; }
        
        public SceneFullConfig(
            SceneConfig scene_config,
            MixerConfig mixer_config,
            IReadOnlyList<DetectorConfig> detector_configs)
        {
            // scene_config must not be null. Any property later added to SceneConfig must also be
            // copied here, or it keeps its default value in the full config.
            Id = scene_config.Id;
            MixerId = scene_config.MixerId;
            Name = scene_config.Name;
            Description = scene_config.Description;
            IsAutoModeOnByDefault = scene_config.IsAutoModeOnByDefault;
            IsShowGraphicsModeOnByDefault = scene_config.IsShowGraphicsModeOnByDefault;
            IsShowLowerThirdModeOnByDefault = scene_config.IsShowLowerThirdModeOnByDefault;
            ConfigJson = scene_config.ConfigJson;
            MinSwitchViewTime = scene_config.MinSwitchViewTime;
            DetectorActivateDelay = scene_config.DetectorActivateDelay;
            DetectorDeactivateDelay = scene_config.DetectorDeactivateDelay;
            IsWideshotViewRetentionMode = scene_config.IsWideshotViewRetentionMode;
            WideshotViewRetentionTimes = scene_config.WideshotViewRetentionTimes;
            IsCloseViewRetentionMode = scene_config.IsCloseViewRetentionMode;
            CloseViewRetentionTimes = scene_config.CloseViewRetentionTimes;
            SwitchToWideshotIfOneMode = scene_config.SwitchToWideshotIfOneMode;
            SwitchToWideshotIfOneModeTime = scene_config.SwitchToWideshotIfOneModeTime;
            SwitchToWideshotIfManyMode = scene_config.SwitchToWideshotIfManyMode;
            SwitchToWideshotIfManyModeTime = scene_config.SwitchToWideshotIfManyModeTime;
            SwitchThroughWideshotViewMode = scene_config.SwitchThroughWideshotViewMode;
            PlayLowerThirdShowCount = scene_config.PlayLowerThirdShowCount;
            // Sources is not assigned the same collection object. It gets a new
            // TrulyObservableCollection built from scene_config.Sources, whose items are still the
            // same objects.
            Sources = new CommonUtils.Collections.TrulyObservableCollection<SceneSourceConfig>(scene_config.Sources);
            // TransitionConfig is assigned by reference, so changing its members also changes the
            // source SceneConfig.
            TransitionConfig = scene_config.TransitionConfig;
            MixerConfig = mixer_config;
            DetectorConfigs = detector_configs;
        }
    }
}
