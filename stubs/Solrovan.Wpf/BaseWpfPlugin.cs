// Stand-in for the host's WPF plug-in base: it gives the host the plug-in's view with the view model as DataContext.
using System;
using System.Windows.Controls;

namespace Solrovan.Plugins
{
    public abstract class BaseWpfPlugin
    {
        public string Title { get; }

        protected abstract Func<UserControl> ViewFactory { get; }

        protected abstract Func<IPluginSite, IDisposable> ViewModelFactory { get; }

        protected BaseWpfPlugin(string id, string title)
        {
            Title = title;
        }

        /// <summary>What the host calls to place the plug-in: its view bound to a view model made for the site.</summary>
        public UserControl CreateView(IPluginSite site)
        {
            var view = ViewFactory();
            view.DataContext = ViewModelFactory(site);
            return view;
        }
    }
}
