/*
 * Pairs one scene source config with the video source config it goes with, and keeps the local
 * event manager for derived types; all three are set in the constructor and only read afterwards.
 */
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.Utils.EventManagers;

namespace VisualRadioPlugin.BL.Components.Specific.Scenes.Brains.SceneSources
{
    public class SceneSource
    {
        protected readonly ILocalEventManager EventManager;
        public SceneSourceConfig SceneSourceConfig { get; }
        public VideoSourceConfig VideoSourceConfig { get; }

        public SceneSource(ILocalEventManager event_manager, SceneSourceConfig scene_source_config, 
            VideoSourceConfig video_source_config)
        {
            EventManager = event_manager;
            SceneSourceConfig = scene_source_config;
            VideoSourceConfig = video_source_config;
        }
    }
}
