/*
 * Sets up the plugin's top-level view model and swaps the scene view model when the scene changes.
 * The constructor reads a per-user settings node, creates the VisualRadioComponent, registers the
 * shared image repositories, builds the top action bar model and subscribes to the component's
 * event manager. It then asks for the saved active scene to load, if the license check allows it.
 * Each SceneChangedCommonEvent builds a new scene view model on the UI dispatcher, which replaces
 * the old one after the old one is disposed. Heights of the two caps panels are kept in the
 * settings node as invariant-culture strings and come back as star GridLengths.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using Solrovan;
using Solrovan.Plugins;
using VisualRadioPlugin.BL.Components;
using VisualRadioPlugin.BL.Components.Common.Events;
using VisualRadioPlugin.BL.Models.Configs;
using VisualRadioPlugin.BL.Models.States.SceneStates;
using VisualRadioPlugin.Helpers;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using VisualRadioPlugin.ViewModels.ActionBars;
using VisualRadioPlugin.ViewModels.Scene;
using VisualRadioPlugin.Views.Dialogs;
using WpfUtils.Windows.BaseViewModels;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Models;
using VisualRadioPlugin.BL.Models.States;
using VisualRadioPlugin.ViewModels.ResourceManagers;
using VisualRadioPlugin.Views;
using VisualRadioPlugin.BL.Models.Types;

namespace VisualRadioPlugin.ViewModels
{
    public class MainPluginViewModel : BaseViewModel, ILocalEventSubscriber, IDisposable
    {
        /// <summary>
        /// Keys under which the two caps panel heights are stored in the settings node.
        /// </summary>
        private const string VIDEO_MIXER_SCENES_CAPS_PANEL_HEIGHT = "VideoMixerScenesCapsPanelHeight";
        private const string VIDEO_MIXER_ACTIONS_CAPS_PANEL_HEIGHT = "VideoMixerActionsCapsPanelHeight";

        private readonly IPluginSite _environment;
        /// <summary>
        /// Stays null if InitSettingsNode failed. Load copes with that through null-conditional
        /// access, while Save throws and logs the error.
        /// </summary>
        private IValueContainer _settingsNode;

        public readonly VisualRadioComponent MainComponent;

        public string LocalSubscriberName { get; } = nameof(MainPluginViewModel);

        public TopActionBarViewModel ActionBarViewModel { get; }

        /// <summary>
        /// Taken from Dispatcher.CurrentDispatcher in the constructor, so the constructor must run
        /// on the UI thread for scene model swaps to run there.
        /// </summary>
        private readonly Dispatcher _uiDispatcher;

        private VmixSceneViewModel _mainViewModel;
        public VmixSceneViewModel MainViewModel
        {
            get => this._mainViewModel;
            set
            {
                // object.Equals skips the change notification when the same instance is assigned
                // again or when both values are null.
                if (object.Equals(value, this._mainViewModel)) return;
                this._mainViewModel = value;
                this.OnPropertyChanged(nameof(this.MainViewModel));
            }
        }


        public MainPluginViewModel( IPluginSite environment )
        {
            this._environment = environment;
            // The cast throws InvalidCastException if the site does not implement
            // IPluginSitePersist.
            IValueContainer main_plugin_settings_container = ( (IPluginSitePersist) environment ).GetSettingsNode( SettingsScope.User );
            this.InitSettingsNode( main_plugin_settings_container );
            this.MainComponent = new VisualRadioComponent( environment );
            this._uiDispatcher = Dispatcher.CurrentDispatcher;
            this.InitImageRepositories( );
            // Set before the action bar model is created, so that model can receive the same
            // handle.
            this.ParentWindow = Process.GetCurrentProcess( ).MainWindowHandle;
            this.ActionBarViewModel = new TopActionBarViewModel( this.MainComponent.EventManager,
                this.MainComponent.ConfigRepository, 
                this.MainComponent.ConfigComponent, 
                this.MainComponent.StateComponent )
            {
                ParentWindow = this.ParentWindow 
            };
            // Subscribing before the scene request below means a SceneChangedCommonEvent raised in
            // response can still reach OnLocalEvent.
            this.MainComponent.EventManager.Subscribe( this );

            Properties.Resources.Culture = CultureInfo.CurrentUICulture;
            var active_scene_id = this.MainComponent.ConfigRepository.GetActiveSceneId( );
            // The request is fired only when a saved scene id exists and
            // LicenseHelper.CanLoadScene accepts it. Otherwise no scene model is built at
            // start-up.
            if ( active_scene_id.HasValue && LicenseHelper.CanLoadScene( active_scene_id.Value, this.MainComponent.ConfigRepository ) )
            {
                this.MainComponent.EventManager.FireEvent( new ChangeSceneRequestCommonEvent( this, Guid.NewGuid( ), active_scene_id.Value, true ) );
            }
        }


        /// <summary>
        /// A missing value or a null node falls back to 1 through the ?? operator. Stored "2.5" and
        /// "1" give 2.5* and 1*, so the scenes panel gets 2.5/3.5 of the space. Any parse failure
        /// resets both panels to 1*.
        /// </summary>
        public (GridLength scenes_height, GridLength actions_height ) LoadVideoMixerCapsPanelsHeight( )
        {
            try
            {
                double scenes_height = Convert.ToDouble( this._settingsNode?.GetValue( MainPluginViewModel.VIDEO_MIXER_SCENES_CAPS_PANEL_HEIGHT ) ?? 1, CultureInfo.InvariantCulture );
                double actions_height = Convert.ToDouble( this._settingsNode?.GetValue( MainPluginViewModel.VIDEO_MIXER_ACTIONS_CAPS_PANEL_HEIGHT ) ?? 1, CultureInfo.InvariantCulture );

                return ( new GridLength( scenes_height, GridUnitType.Star ), new GridLength( actions_height, GridUnitType.Star ) );
            }
            catch ( Exception ex )
            {
                PluginLog.LogException( ex );
                return ( new GridLength( 1, GridUnitType.Star ), new GridLength( 1, GridUnitType.Star ) );
            }
        }

        /// <summary>
        /// Only GridLength.Value is saved and the unit is dropped, because Load always restores
        /// Star. If the first SetValue succeeds and the second throws, only the scenes height is
        /// kept.
        /// </summary>
        public void SaveVideoMixerCapsPanelsHeight( GridLength scenes_height, GridLength actions_height )
        {
            try
            {
                this._settingsNode.SetValue( MainPluginViewModel.VIDEO_MIXER_SCENES_CAPS_PANEL_HEIGHT, scenes_height.Value.ToString( CultureInfo.InvariantCulture ) );
                this._settingsNode.SetValue( MainPluginViewModel.VIDEO_MIXER_ACTIONS_CAPS_PANEL_HEIGHT, actions_height.Value.ToString( CultureInfo.InvariantCulture ) );

            }
            catch ( Exception ex )
            {
                PluginLog.LogException( ex );
            }
        }

        private void InitSettingsNode( IValueContainer main_plugin_settings_container )
        {
            try
            {
                // Reuses the child node named after this class, or creates it on first run. If an
                // exception is thrown, it is logged and the node stays null.
                this._settingsNode = main_plugin_settings_container.FindNode( nameof(MainPluginViewModel) ) ?? main_plugin_settings_container.CreateNode( nameof(MainPluginViewModel), nameof(MainPluginViewModel) );
            }
            catch ( Exception ex )
            {
                PluginLog.LogException( ex );
            }
        }


        /// <summary>
        /// These are static properties, so every construction rebuilds the repositories shared by
        /// all users of VisualRadioImageRepository.
        /// </summary>
        private void InitImageRepositories()
        {
            VisualRadioImageRepository.SceneSourceImageRepository = SceneSourceImageRepositoryBuilder.Build( );
            VisualRadioImageRepository.FastActionImageRepository = FastActionImageRepositoryBuilder.Build( );
        }

        public void OnLocalEvent( ILocalEvent incoming )
        {
            // Every other event type is ignored.
            var switch_scene_event = incoming as SceneChangedCommonEvent;
            if ( switch_scene_event != null )
            {
                // BeginInvoke queues the work on the UI thread and returns at once, so an event
                // raised on another thread does not build view models there.
                this._uiDispatcher.BeginInvoke((Action) (() =>
                {
                    VmixSceneViewModel new_model = this.BuildSceneViewModel(this.MainComponent.EventManager, switch_scene_event.SceneFullConfig, switch_scene_event.SceneState, this._uiDispatcher);
                    // The new model is built before the old one is disposed. If the mixer type is
                    // not vMix, the builder returns null, the old model is still disposed and
                    // MainViewModel becomes null.
                    this.MainViewModel?.Dispose();
                    this.MainViewModel = new_model;
                }));
            }
        }

        private VmixSceneViewModel BuildSceneViewModel( ILocalEventManager event_manager, SceneFullConfig scene_config, SceneState scene_state, Dispatcher ui_dispatcher )
        {
            // Only the Vmix mixer type produces a scene model, and any other type yields null.
            if ( scene_config.MixerConfig.MixerType == MixerType.Vmix )
            {
                return new VmixSceneViewModel( event_manager, this.MainComponent.ConfigRepository, this.MainComponent.PodCastService, scene_config, scene_state, ui_dispatcher )
                {
                    ParentWindow = base.ParentWindow
                };
            }

            return null;
        }

        protected override void Dispose( bool disposing )
        {
            // Cleanup runs only on the disposing path. A call with false does nothing.
            if ( !disposing )
            {
                return;
            }

            // The scene model goes first, then the subscription is removed so no later scene event
            // rebuilds a model, and only then is MainComponent disposed.
            this.MainViewModel?.Dispose( );
            this.MainComponent?.EventManager.Unsubscribe( this );
            this.MainComponent?.Dispose( );
            this.ActionBarViewModel?.Dispose( );
        }
    }
}
