/*
 * Builds twenty host actions, ten that select a video source and ten that run a fast action, and
 * exposes them through HotKeyActions. Each action takes its identity from a GUID string stored in
 * the user-scope plugin settings. On first use, the settings subtree is created with a new GUID
 * for every slot. Each action fires its event through the EventManager inherited from
 * BaseEventSubscriber, while this component ignores incoming local events. Any failure while
 * reading settings or building actions is logged and leaves the list empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VisualRadioPlugin.BL.Components.Specific.HotKeyActions.Events;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.HotKeyActions
{
    public class DjinHotKeysComponent : BaseEventSubscriber
    {
        /// <summary>
        /// Assigned once in the constructor. It is empty when the settings could not be read or a
        /// stored GUID could not be parsed.
        /// </summary>
        public readonly IEnumerable<Solrovan.Actions.IAction> HotKeyActions;

        public DjinHotKeysComponent(ILocalEventManager event_manager, Solrovan.Plugins.IPluginSite environment)
            : base(event_manager)
        {
            // The base constructor runs before this body, so EventManager is already set when the
            // actions capture EventManager.FireEvent.
            HotKeyActions = GetOrAddHotKeyActions(environment);
        }
        IEnumerable<Solrovan.Actions.IAction> GetOrAddHotKeyActions(Solrovan.Plugins.IPluginSite environment)
        {
            try
            {
                // Сохранение пользовательских настроек горячих клавиш: {ИД дейсвтия, ИД сочетания клавиш}.
                var plugin_setting_node = ((Solrovan.Plugins.IPluginSitePersist)environment).GetSettingsNode(Solrovan.Plugins.SettingsScope.User);
                // An existing node is reused as is, so its stored GUIDs persist. A new node, with
                // freshly generated GUIDs, is created only when none is found.
                var settings_node = plugin_setting_node.FindNode("DjinHotKeysComponent") ?? CreateSettingsNode(plugin_setting_node);

                // Сохранение экземпляров Action - source и fast action.
                var source_actions = Enumerable.Range(1, 10).Select(index => new HotKeyAction(settings_node, HotKeyExecutionType.Source, index, EventManager.FireEvent));
                var fast_actions = Enumerable.Range(1, 10).Select(index => new HotKeyAction(settings_node, HotKeyExecutionType.FastAction, index, EventManager.FireEvent));

                // Union compares these distinct instances by reference, so all twenty are kept,
                // sources first. ToList runs the lazy Select calls here inside the try, so a
                // missing or malformed stored GUID is caught below instead of surfacing later.
                return source_actions.Union(fast_actions).ToList();
            }
            catch(Exception ex)
            {
                PluginLog.LogException(ex);
                return Enumerable.Empty<Solrovan.Actions.IAction>();
            }
        }
        /// <summary>
        /// Produces a node with children "Source" and "FastAction", each mapping keys "1" to "10"
        /// to new random GUID strings. HotKeyAction later reads these back as its UID.
        /// </summary>
        static Solrovan.IValueContainer CreateSettingsNode(Solrovan.IValueContainer main_plugin_settings_container)
        {
            var result = main_plugin_settings_container.CreateNode("DjinHotKeysComponent", "DjinHotKeysComponent");

            var source_node = result.CreateNode(HotKeyExecutionType.Source.ToString(), HotKeyExecutionType.Source.ToString());
            var fastaction_node = result.CreateNode(HotKeyExecutionType.FastAction.ToString(), HotKeyExecutionType.FastAction.ToString());

            // Формирование сочетания клавиш для действий по умолчанию.
            for (int i = HotKeyAction.MIN_DISPLAY_ORDER_NUMBER; i <= HotKeyAction.MAX_DISPLAY_ORDER_NUMBER; i++)
            {
                source_node.SetValue(i.ToString(), Guid.NewGuid().ToString());
                fastaction_node.SetValue(i.ToString(), Guid.NewGuid().ToString());
            }

            return result;
        }

        #region Implementations of ILocalEventSubscriber
        public override string LocalSubscriberName => "DjinHotKeysComponent";
        /// <summary>
        /// Intentionally empty: local events reaching this subscriber are not handled.
        /// </summary>
        public override void OnLocalEvent(ILocalEvent incoming)
        {
           
        }
        #endregion
    }
}
