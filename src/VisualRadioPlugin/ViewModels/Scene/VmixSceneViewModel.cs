/*
 * Mixer-specific scene view model that, on top of the base source and fast-action buttons, builds
 * three groups: mode toggles, overlay toggles and source-transition choices, whose presence
 * depends on the mixer and scene config and on licenses. Each toggle reads one State flag and,
 * when clicked, fires a request carrying the opposite value; the podcast toggle instead opens the
 * publish window. StateOnPropertyChanged maps each State property to the group that shows it and
 * refreshes that group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using CommonUtils.Helpers;
using PodCasts.Publish;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Events;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.Configs.SpecificMixerConfigs;
using VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Properties;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.Helpers;
using VisualRadioPlugin.ViewModels.Scene.Buttons;
using ResourceManager = System.Resources.ResourceManager;

namespace VisualRadioPlugin.ViewModels.Scene
{
    public class VmixSceneViewModel : BaseSceneViewModel
    {
        public List<ToggleButtonViewModel> TopSceneButtons { get; protected set; }

        public List<ToggleButtonViewModel> BottomSceneButtons { get; protected set; }
        /// <summary>
        /// Lazy, so the publish window service is created only on the first podcast click.
        /// </summary>
        private readonly Lazy<PublishWindowService> _podcastService;

        private readonly VmixSceneConfig _vmixSceneConfig;

        public VmixSceneViewModel(
            ILocalEventManager event_manager,
            ConfigRepository config_repository,
            Lazy<PublishWindowService> podcast_service,
            SceneFullConfig config,
            SceneState state,
            Dispatcher ui_dispatcher) : base(event_manager, config_repository, config, state, ui_dispatcher)
        {
            _podcastService = podcast_service;
            // Typed views over the scene and mixer config read by BuildSpecificSceneControls, so
            // this must be set before that call.
            _vmixSceneConfig = new VmixSceneConfig(config,
                new VmixMixerConfig(config.MixerConfig));
            BuildSpecificSceneControls();
        }

        private void BuildSpecificSceneControls()
        {
            // Mode toggles; only the screensaver and podcast entries are conditional, and the list
            // order is the display order built below.
            TopMenuButtons = new List<ToggleButtonViewModel>
            {
                new ToggleButtonViewModel(Resources.AUTO_caps, o => State.AutoMode,
                    () => { FireStateChangeRequestEvent(nameof(State.AutoMode), !State.AutoMode); })
                {
                    Image = ImageHelper.ToBitmapImage(Resources._32x32_modes_auto) ,
                },
                new ToggleButtonViewModel("ON AIR", o => State.StreamEnabled,
                    () => { FireStateChangeRequestEvent(nameof(State.StreamEnabled), !State.StreamEnabled); })
                {
                    Image = ImageHelper.ToBitmapImage(Resources._32x32_modes_stream) ,
                },
            };

            // The screensaver toggle appears only when the mixer's splash screen has a video
            // source.
            if (_vmixSceneConfig.MixerConfig.Config.SplashScreenConfig?.VideoSourceId != null)
            {
                TopMenuButtons.Add(new ToggleButtonViewModel(Resources.SCREENSAVER_caps, o => State.EmergencyMode,
                    () => { FireStateChangeRequestEvent(nameof(State.EmergencyMode), !State.EmergencyMode); })
                {
                    Image = ImageHelper.ToBitmapImage(Resources._32x32_modes_screensaver) ,
                });
            }
            TopMenuButtons.Add(new ToggleButtonViewModel(Resources.RECORD_caps, o => State.RecordEnabled,
                () => { FireStateChangeRequestEvent(nameof(State.RecordEnabled), !State.RecordEnabled); })
            {
                Image = ImageHelper.ToBitmapImage(Resources._32x32_modes_record) ,
            });
            // Needs the podcast license. Clicking while PodCastEnabled is true does nothing;
            // otherwise it shows the publish window instead of firing a state request.
            if (VisualRadioPluginLicenseChecker.HasVmixPodCastsLicense)
            {
                TopMenuButtons.Add(new ToggleButtonViewModel(Resources.PODCAST_caps, o => State.PodCastEnabled,
                    () =>
                    {
                        if (State.PodCastEnabled)
                        {
                            return;
                        }
                        _podcastService.Value.Show();
                    })
                {
                    Image = ImageHelper.ToBitmapImage(Resources._32x32_modes_podcast) ,
                });
            }
            // Syncs every mode toggle with the current State once the list is complete.
            TopMenuButtons.ForEach(x => x.UpdateState());

            // Overlay toggles; the list stays empty when neither overlay has a video source.
            BottomSceneButtons = new List<ToggleButtonViewModel>();
            if (_vmixSceneConfig?.SpecificConfig?.LowerThirdConfig?.VideoSourceId != null )
            {
                BottomSceneButtons.Add(new ToggleButtonViewModel(Resources.TITLES_caps,
                    o => State.ShowLowerThirdMode,
                    () => { FireStateChangeRequestEvent(nameof(State.ShowLowerThirdMode), !State.ShowLowerThirdMode); })
                {
                    Image = ImageHelper.ToBitmapImage(Resources._32x32_overlays_txt) ,
                });
            }

            // Comparing with true turns a null from any missing link in the chain into false; one
            // graphic config with a video source is enough.
            if (_vmixSceneConfig?.SpecificConfig?.GraphicConfigs?.Any(x => x.VideoSourceId != null) == true)
            {
                BottomSceneButtons.Add(new ToggleButtonViewModel(Resources.GRAPHICS_caps,
                    o => State.ShowGraphicsMode,
                    () => { FireStateChangeRequestEvent(nameof(State.ShowGraphicsMode), !State.ShowGraphicsMode); })
                {
                    Image = ImageHelper.ToBitmapImage(Resources._32x32_overlays_graphics) ,
                });
            }

            // Shared by all transition buttons: a button is active when its ClickCommandParam is a
            // SourceTransitionConfig whose Type and Duration both equal
            // State.DefaultSourceTransition. For example, a default of Type X and Duration 500
            // lights only buttons whose param has that type and 500; if no configured transition
            // matches, none is active.
            bool CheckSourceTransitionState(object obj)
            {
                if (!(obj is SourceTransitionConfig config))
                {
                    return false;
                }
                if (State?.DefaultSourceTransition == null)
                {
                    return false;
                }
                return State.DefaultSourceTransition.Type == config.Type &&
                                                                State.DefaultSourceTransition.Duration == config.Duration;
            }

            // Asks for the clicked transition to become the default; the highlight moves only when
            // State.DefaultSourceTransition changes.
            void OnSourceTransitionClick(object obj)
            {
                if (!(obj is SourceTransitionConfig config))
                {
                    return;
                }
                EventManager.FireEvent(new SceneActionEvent(this,
                    VisualRadioPlugin.Utils.EventManagers.Events.LocalEventType.Request, Guid.NewGuid(),
                    SceneRequestActionType.ChangeDefaultSourceTransitions, config));
            }

            // Cut is hard-coded while the other three follow TransitionConfig's slots 1 to 3; each
            // label is the type's description in upper case, and each slot keeps its own icon
            // whatever type it holds.
            TopSceneButtons = new List<ToggleButtonViewModel>
            {
                new ToggleButtonViewModel(VisualRadioPlugin.BL.Models.Configs.SourceTransition.Cut
                                              .GetDescription().ToUpper(),
                                          CheckSourceTransitionState, OnSourceTransitionClick)
                {
                    // The param sets only Type, so Cut lights up only when the default
                    // transition's Duration equals the Duration left at its default value.
                    Image = ImageHelper.ToBitmapImage(Resources._32x32_transitions_cut) ,
                    ClickCommandParam = new SourceTransitionConfig()
                    {
                        Type = VisualRadioPlugin.BL.Models.Configs.SourceTransition.Cut
                    }
                },
                new ToggleButtonViewModel(Config.TransitionConfig.Transition1.Type
                                              .GetDescription().ToUpper(),
                                          CheckSourceTransitionState, OnSourceTransitionClick)
                {
                    Image = ImageHelper.ToBitmapImage(Resources._32x32_transitions_fade) ,
                    ClickCommandParam = Config.TransitionConfig.Transition1
                },
                new ToggleButtonViewModel(Config.TransitionConfig.Transition2.Type
                                              .GetDescription().ToUpper(),
                                          CheckSourceTransitionState, OnSourceTransitionClick)
                {
                    Image = ImageHelper.ToBitmapImage(Resources._32x32_transitions_zoom) ,
                    ClickCommandParam = Config.TransitionConfig.Transition2
                },
                new ToggleButtonViewModel(Config.TransitionConfig.Transition3.Type
                                              .GetDescription().ToUpper(),
                                          CheckSourceTransitionState, OnSourceTransitionClick)
                {
                    Image = ImageHelper.ToBitmapImage(Resources._32x32_transitions_wipe) ,
                    ClickCommandParam = Config.TransitionConfig.Transition3
                },
            };
            // Required: the constructors ran CheckSourceTransitionState with a null param, which
            // returns false, before ClickCommandParam was assigned.
            TopSceneButtons.ForEach(x => x.UpdateState());
        }

        /// <summary>
        /// Calls the base first so active-source flags still update, then refreshes only the group
        /// that shows the changed property.
        /// </summary>
        protected override void StateOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.StateOnPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case nameof(State.StreamEnabled):
                case nameof(State.RecordEnabled):
                case nameof(State.EmergencyMode):
                case nameof(State.AutoMode):
                case nameof(State.PodCastEnabled):
                    // The null checks cover a State change reported before the constructor has
                    // built these lists.
                    TopMenuButtons?.ForEach(x => x.UpdateState());
                    break;
                case nameof(State.ShowLowerThirdMode):
                case nameof(State.ShowGraphicsMode):
                    BottomSceneButtons?.ForEach(x => x.UpdateState());
                    break;
                case nameof(State.DefaultSourceTransition):
                    TopSceneButtons.ForEach(x => x.UpdateState());
                    break;
            }
        }
    }
}
