// Stand-in for Solrovan.Plugins and Solrovan.Actions (the host's plug-in API): the site with its settings trees, actions.
using System;
using System.Collections.Generic;

namespace Solrovan.Plugins
{
    public enum SettingsScope
    {
        User
    }

    public interface IPluginSite
    {
    }

    public interface IPluginSitePersist
    {
        IValueContainer GetSettingsNode(SettingsScope scope);
    }

    /// <summary>The site the host gives a plug-in: one settings tree per scope, kept while the site lives.</summary>
    public class PluginSite : IPluginSite, IPluginSitePersist
    {
        private readonly Dictionary<SettingsScope, IValueContainer> _settings = new Dictionary<SettingsScope, IValueContainer>();

        public IValueContainer GetSettingsNode(SettingsScope scope)
        {
            lock (_settings)
            {
                if (!_settings.TryGetValue(scope, out var node))
                    _settings[scope] = node = new ValueContainer(scope.ToString(), scope.ToString());
                return node;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ExtenderAttribute : Attribute
    {
        public string ExtensionPoint { get; }

        public ExtenderAttribute(string extension_point)
        {
            ExtensionPoint = extension_point;
        }
    }
}

namespace Solrovan.Actions
{
    using System.Collections.Generic;

    public interface IActionDescription
    {
        string Description { get; }
    }

    public interface IAction
    {
        IActionDescription Info { get; }

        bool CanDo(object target, object args);

        void Do(object target, object args);
    }

    public interface IActionExtender
    {
        IEnumerable<IAction> GetActionsFor(object any_object);
    }
}
