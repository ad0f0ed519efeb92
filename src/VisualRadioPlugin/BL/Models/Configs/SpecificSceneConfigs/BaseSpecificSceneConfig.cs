/*
 * Base for mixer-specific scene settings: keeps the SceneConfig, re-raises its property changes as
 * a change of Config, and makes subclasses write settings back and say whether they can
 * auto-create scene sources.
 */
using CommonUtils;

namespace VisualRadioPlugin.BL.Models.Configs.SpecificSceneConfigs
{
    public abstract class BaseSpecificSceneConfig : BaseNotifier
    {
        public SceneConfig Config { get; }

        protected BaseSpecificSceneConfig(SceneConfig config)
        {
            Config = config;
            Config.PropertyChanged += (sender, args) => { OnPropertyChanged(nameof(Config)); };
        }

        public abstract void UpdateBaseConfig();
        public abstract void AutoCreateSceneSources(ModelIdProvider id_provider);
        public abstract bool CanAutoCreateSceneSources();
    }
}
