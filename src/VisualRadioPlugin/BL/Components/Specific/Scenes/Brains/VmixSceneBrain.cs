/*
 * Scene brain for the vMix mixer. It builds mixer event parameters for mode, graphics, lower third
 * and emergency requests from the mixer config and the vMix-specific scene config, and returns
 * null when there is nothing to send. It also copies the scene's state into a
 * VmixBrainTransientSceneState snapshot and can apply such a snapshot to a new brain. When the
 * snapshot was taken in a different scene, or is missing, the new brain falls back to default
 * modes and a default source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonUtils.ModelProviders;
using VisualRadioPlugin.BL.Components.Specific.Mixers.Events;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Utils.EventManagers;

namespace VisualRadioPlugin.BL.Components.Specific.Scenes.Brains
{
    // State between switches, including scene-specific ones
    public class VmixBrainTransientSceneState
    {
        /// <summary>
        /// Scene that took the snapshot; SetTransientSceneState compares it with its own Config.Id
        /// to decide whether the per-scene modes and the active source carry over.
        /// </summary>
        public int SceneId { get; set; }
        /// <summary>
        /// Null means no active source was recorded, so restoring picks a fallback source.
        /// </summary>
        public int? ActiveSourceId { get; set; }
        public bool EmergencyMode { get; set; }
        public bool AutoMode { get; set; }
        public bool ShowGraphicsMode { get; set; }
        public bool ShowLowerThirdMode { get; set; }
        public bool PodCastMode { get; set; }
        public SourceTransitionConfig DefaultSourceTransition { get; set; }
    }

    public class VmixSceneBrain : BaseSceneBrain
    {
        public VmixSceneConfig SpecificConfig { get; }

        public VmixSceneBrain(ILocalEventManager event_manager, SceneFullConfig full_config, SceneState state)
            : base(event_manager, full_config, state)
        {
            LocalSubscriberName = nameof(VmixSceneBrain);

            // The direct cast throws InvalidCastException if the builder returns a non-null config
            // of another type.
            SpecificConfig = (VmixSceneConfig)SpecificSceneConfigBuilder.BuildConfig(full_config, full_config.MixerConfig);
        }

        protected override SetModeParams TryBuildSetModeParams(bool mode)
        {
            return new SetModeParams(Config.MixerConfig, mode);
        }

        protected override SetSceneGraphicsParams TryBuildSceneGraphicsEventParams(bool mode)
        {
            // With no graphic configs there is no graphics event to build.
            if (!SpecificConfig.SpecificConfig.GraphicConfigs.Any())
            {
                return null;
            }

            return new SetSceneGraphicsParams(Config.MixerConfig, SpecificConfig.SpecificConfig.GraphicConfigs, mode);
        }

        protected override PlayLowerThirdParams TryBuildLowerThirdEventParams(IReadOnlyList<string> lower_third_texts)
        {
            // An empty text list gives null before the lower third config is checked.
            if (!lower_third_texts.Any())
            {
                return null;
            }

            VmixSceneJsonConfig scene_config = SpecificConfig.SpecificConfig;
            // Both the overlay and the video source id are needed; if either is missing, no lower
            // third parameters are built.
            if (!scene_config.LowerThirdConfig.Overlay.HasValue ||
                 !scene_config.LowerThirdConfig.VideoSourceId.HasValue)
            {
                return null;
            }

            return new PlayLowerThirdParams(
                Config.MixerConfig,
                scene_config.LowerThirdConfig.VideoSourceId.Value,
                scene_config.LowerThirdConfig.Overlay,
                lower_third_texts,
                true);
        }

        protected override SetEmergencyModeParams TryBuildEmergencyModeEventParams()
        {
            // Emergency mode always uses the mixer-wide splash screen config, not a scene-level
            // one.
            return new SetEmergencyModeParams(Config.MixerConfig, Config.MixerConfig.SplashScreenConfig);
        }

        public override Object GetTransientSceneState()
        {
            return new VmixBrainTransientSceneState
            {
                SceneId = Config.Id,
                ActiveSourceId = State.ActiveSourceId,
                ShowGraphicsMode = State.ShowGraphicsMode,
                ShowLowerThirdMode = State.ShowLowerThirdMode,
                EmergencyMode = State.EmergencyMode,
                PodCastMode = State.PodCastEnabled,
                AutoMode = State.AutoMode,
                DefaultSourceTransition = State.DefaultSourceTransition
            };
        }

        public override Boolean SetTransientSceneState(
            Object state,
            Boolean is_auto_mode_on_by_default,
            Boolean is_show_graphics_mode_on_by_default,
            Boolean is_show_lower_third_mode_on_by_default,
            Boolean force_mixer_action)
        {
            // A null or foreign state object only applies the three default modes. Emergency,
            // podcast and the active source stay as they are, and the result is false.
            if (!(state is VmixBrainTransientSceneState scene_state))
            {
                SetAutoMode(is_auto_mode_on_by_default);
                SetShowGraphicsMode(is_show_graphics_mode_on_by_default);
                SetShowLowerThirdMode(is_show_lower_third_mode_on_by_default);
                return false;
            }

            //  Untouched

            SetEmergencyMode(scene_state.EmergencyMode);
            // Emergency and podcast modes carry over whichever scene took the snapshot.
            SetPodCastMode(scene_state.PodCastMode);

            //  Unset

            Boolean is_applicable = scene_state.SceneId == Config.Id;

            // Example: a snapshot from scene 3 applied to scene 5 gives is_applicable false, so
            // auto, graphics and lower third modes all take the defaults passed in.
            Boolean auto_mode = is_applicable ?
                scene_state.AutoMode :
                is_auto_mode_on_by_default;
            Boolean show_graphics_mode = is_applicable ?
                scene_state.ShowGraphicsMode :
                is_show_graphics_mode_on_by_default;
            Boolean show_lower_third_mode = is_applicable ?
                scene_state.ShowLowerThirdMode :
                is_show_lower_third_mode_on_by_default;

            SetShowGraphicsMode(show_graphics_mode);
            SetShowLowerThirdMode(show_lower_third_mode);
            SetAutoMode(auto_mode);

            // The snapshot's default transition is copied when it comes from this scene, or from
            // any scene when this scene's load action is None.
            Boolean default_source_transitions_ignored =
                Config.TransitionConfig.SceneLoadAction == SceneSourceTransitionAction.None;
            if (is_applicable || default_source_transitions_ignored)
            {
                ChangeDefaultSourceTransitions(scene_state.DefaultSourceTransition);
            }

            //  Set by rules

            if (auto_mode)
            {
                // In auto mode no manual source is picked here, and the call reports success.
                return true;
            }
            if (!is_applicable)
            {
                // Another scene's source id means nothing here, so null sends the choice to the
                // fallback order, with force_mixer_action left at true.
                return SetManualActiveSource(null);
            }
            return SetManualActiveSource(scene_state.ActiveSourceId, force_mixer_action);
        }

        /// <summary>
        /// Picks the source in this order: the given id, then the first WideshotPlan source, then
        /// the first source of any type. Example: with sources Id 4 (not wideshot) and Id 7
        /// (WideshotPlan) and a null id, it picks 7.
        /// </summary>
        private Boolean SetManualActiveSource(Int32? source_id, Boolean force_mixer_action = true)
        {
            if (!source_id.HasValue)
            {
                source_id = Config.Sources.FirstOrDefault(x => x.Type == SceneSourceType.WideshotPlan)?.Id;
            }
            if (!source_id.HasValue)
            {
                source_id = Config.Sources.FirstOrDefault()?.Id;
            }

            // An id of -1 counts as no source, so the method returns false without changing the
            // active source.
            if (source_id.HasValue && source_id.Value != -1)
            {
                return ChangeActiveSource(source_id.Value, null, force_mixer_action);
            }
            return false;
        }
    }
}
