/*
 * Plugin entry point. Its constructor merges two shared style dictionaries into the application
 * resources and sets factories for the main view and its view model. The view model factory also
 * stores that view model's hot key actions in a static field, which GetActionsFor returns. Before
 * the factory runs, or if any link in the chain to HotKeyActions is null, GetActionsFor returns an
 * empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Solrovan.Actions;
using Solrovan.Plugins;
using VisualRadioPlugin.ViewModels;

namespace VisualRadioPlugin
{
    [Solrovan.Plugins.Extender("MainHotKeys")]
    public class VisualRadioWpfPlugin : BaseWpfPlugin, IActionExtender
    {
        private const string COMPONENT_ID = "VisualRadioVMixWpfPlugin";
        private const string COMPONENT_TITLE = "VisualRadioVMixWpfPlugin";
        /// <summary>
        /// Static, so all plugin instances share it and it holds the actions of the most recently
        /// created view model.
        /// </summary>
        private static IEnumerable<IAction> _hotKeyActions;


        protected override Func<System.Windows.Controls.UserControl> ViewFactory { get; }
        protected override Func<IPluginSite, IDisposable> ViewModelFactory { get; }

        public VisualRadioWpfPlugin() : base(COMPONENT_ID, COMPONENT_TITLE)
        {
            var commonSkinOverridesUri = new Uri("pack://application:,,,/WpfUtils;component/Styles/MainFlatStyleDictionary.xaml");
            var commonSkinOverrides = new ResourceDictionary { Source = commonSkinOverridesUri };
            var settingsFormSkinUri = new Uri("pack://application:,,,/WpfUtils;component/Styles/SettingsFormStyle.xaml");
            var settingsFormSkinOverrides = new ResourceDictionary { Source = settingsFormSkinUri };

            // Application.Current must already exist when the plugin is constructed, and each
            // construction adds both dictionaries again.
            Application.Current.Resources.MergedDictionaries.Add(commonSkinOverrides);
            Application.Current.Resources.MergedDictionaries.Add(settingsFormSkinOverrides);

            ViewFactory = () => new Views.MainPluginView();
            ViewModelFactory = (environment) =>
            {
                var main_plugin_vm = new MainPluginViewModel(environment);
                _hotKeyActions = main_plugin_vm?.MainComponent?.DjinHotKeysComponent?.HotKeyActions;
                return main_plugin_vm;
            };
        }

        public IEnumerable<IAction> GetActionsFor(object any_object)
        {
            return _hotKeyActions ?? Enumerable.Empty<IAction>();
        }
    }
}
