// The host's part: creates the plug-in, hands it a site, shows its view in a window and lists the hot keys it offers.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Solrovan.Plugins;
using Solrovan.SolrovanEnvironment;
using VisualRadioPlugin;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var app = new Application();
            // Both static settings are made before the plugin is constructed, so they are in place
            // when it is built.
            ConfigurationImpl.SystemPath = Path.Combine(AppContext.BaseDirectory, "System");
            // Made on this STA thread after the Application exists, so work posted to it runs on
            // this thread's WPF dispatcher.
            PluginManagerImpl.MainThreadContext = new DispatcherSynchronizationContext();

            var plugin = new VisualRadioWpfPlugin();
            var view = plugin.CreateView(new PluginSite());
            // Shows the description of each action the plugin offers for a null argument; the list
            // is built once here.
            var hot_keys = new ListBox { Width = 200, ItemsSource = plugin.GetActionsFor(null).Select(x => x.Info.Description).ToList() };
            var panel = new DockPanel();
            DockPanel.SetDock(hot_keys, Dock.Right);
            panel.Children.Add(hot_keys);
            // Added last, so the DockPanel's default last-child fill gives the view all the space
            // left of the hot-key list.
            panel.Children.Add(view);

            var window = new Window { Title = plugin.Title, Content = panel, Width = 1280, Height = 800 };
            // When the window closes, the view's data context is disposed if it is disposable.
            window.Closed += (sender, args) => (view.DataContext as IDisposable)?.Dispose();
            app.Run(window);
        }
    }
}
