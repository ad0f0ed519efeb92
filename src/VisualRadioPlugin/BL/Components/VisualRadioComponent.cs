/*
 * Wires the plugin's components together. One local event manager is created first and handed to
 * each component, so the components talk through its events, while the config repository and the
 * config and state components are shared by those that need them. The podcast publish service is
 * built lazily on first access, and its start and stop callbacks set the podcast flag on the
 * current scene state. Disposal releases the podcast service if it was created, then the event
 * manager and several of the components.
 */
using System;
using Solrovan.Plugins;
using Newtonsoft.Json;
using PodCasts.Infrastructure.Skylark;
using PodCasts.Publish;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.ActionSequences;
using VisualRadioPlugin.BL.Components.Specific.Detectors;
using VisualRadioPlugin.BL.Components.Specific.Devices;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners;
using VisualRadioPlugin.BL.Components.Specific.HotKeyActions;
using VisualRadioPlugin.BL.Components.Specific.Mixers;
using VisualRadioPlugin.BL.Components.Specific.Scenes;
using VisualRadioPlugin.BL.Components.Specific.Scenes.Events;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.Utils.EventManagers;

namespace VisualRadioPlugin.BL.Components
{
    public class VisualRadioComponent : IDisposable
    {
        /// <summary>
        /// Lazy, so no publish service or video editor adapter exists until Value is first read;
        /// the factory then runs once and its result is cached.
        /// </summary>
        public readonly Lazy<PublishWindowService> PodCastService;
        public ILocalEventManager EventManager { get; }
        public ConfigComponent ConfigComponent { get; }
        public StateComponent StateComponent { get; }
        public ConfigRepository ConfigRepository { get; }
        SceneSwitcherComponent SceneSwitcherComponent { get; }
        DetectorComponent DetectorComponent { get; }
        ActionSequenceComponent ActionSequenceComponent { get; }
        ExternalListenerComponent ExternalListenerComponent { get; }
        MixerComponent MixerComponent { get; }
        SceneComponent SceneComponent { get; }
        DevicesComponent DeviceComponent { get; }
        public DjinHotKeysComponent DjinHotKeysComponent { get; }

        public VisualRadioComponent(IPluginSite environment)
        {
            // created before anything else, because every component below takes it in its
            // constructor.
            EventManager = new LocalEventManager();
            ConfigComponent = new ConfigComponent();
            StateComponent = new StateComponent();
            ConfigRepository = new ConfigRepository(EventManager);
            SceneSwitcherComponent = new SceneSwitcherComponent(EventManager, ConfigRepository, ConfigComponent,
                StateComponent);
            DetectorComponent = new DetectorComponent(EventManager);
            ExternalListenerComponent = new ExternalListenerComponent(EventManager, ConfigRepository);
            // ActionSequenceComponent takes the ExternalListenerComponent instance directly, so
            // that component must be built first.
            ActionSequenceComponent = new ActionSequenceComponent(EventManager, ConfigRepository, ExternalListenerComponent);
            MixerComponent = new MixerComponent(EventManager);
            SceneComponent = new SceneComponent(EventManager);
            DeviceComponent = new DevicesComponent(EventManager, ConfigRepository);
            DjinHotKeysComponent = new DjinHotKeysComponent(EventManager, environment);

            PodCastService = new Lazy<PublishWindowService>(() =>
            {
                var videoEditorAdapter = new SkylarkService();
                void PodCastStart()
                {
                    // SceneState may be null, and then the callback changes nothing.
                    if (StateComponent.SceneState != null)
                        StateComponent.SceneState.PodCastEnabled = true;
                }

                void PodCastStop()
                {
                    if (StateComponent.SceneState != null)
                        StateComponent.SceneState.PodCastEnabled = false;
                }

                // the two local functions capture StateComponent, so they always act on whatever
                // scene state is current when the service calls them.
                return new PublishWindowService(videoEditorAdapter, PodCastStart, PodCastStop);
            });
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// with disposing false nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            // checking IsValueCreated avoids building the service and its adapter only to dispose
            // them.
            if (PodCastService.IsValueCreated)
                PodCastService.Value.Dispose();
            // the event manager is released before the components that were subscribed through it.
            EventManager?.Dispose();
            DetectorComponent?.Dispose();
            ActionSequenceComponent?.Dispose();
            ExternalListenerComponent?.Dispose();
            SceneComponent?.Dispose();
            DeviceComponent?.Dispose();
            DjinHotKeysComponent?.Dispose();
            ConfigRepository?.Dispose();
        }
    }
}
