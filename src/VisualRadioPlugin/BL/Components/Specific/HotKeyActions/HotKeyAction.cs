/*
 * Represents one host action bound to a numbered slot of either the source or the fast-action
 * kind. The action's GUID is read from settings under the child node named after the kind, at the
 * key equal to the slot number. As a result, UID stays the same as long as that setting is kept.
 * Title and Description are built from localized resource text followed by the slot number. Do
 * creates a request event of the matching type, carrying the slot number and the GUID, and hands
 * it to the callback supplied at construction.
 */
using System;
using VisualRadioPlugin.BL.Components.Specific.HotKeyActions.Events;
using VisualRadioPlugin.Properties;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.HotKeyActions
{
    public class HotKeyAction : Solrovan.Actions.IAction, Solrovan.Actions.IActionDescription, Solrovan.IDescription, Solrovan.IUnique
    {
        /// <summary>
        /// Slot number range. CreateSettingsNode writes one GUID per number in this range, but the
        /// constructor does not check the range itself.
        /// </summary>
        public const int MIN_DISPLAY_ORDER_NUMBER = 1;
        public const int MAX_DISPLAY_ORDER_NUMBER = 10;

        readonly Guid _guid;
        readonly HotKeyExecutionType _executionType;
        readonly int _displayOrderNumber;

        /// <summary>
        /// Receives every event built by Do; DjinHotKeysComponent passes EventManager.FireEvent
        /// here.
        /// </summary>
        readonly Action<BaseLocalEvent> _action;

        public HotKeyAction(Solrovan.IValueContainer settings_node, HotKeyExecutionType execution_type, int display_order_number, Action<BaseLocalEvent> action)
        {
            var execution_type_node = settings_node.FindNode(execution_type.ToString());
            // For FastAction slot 3, this reads key "3" under child "FastAction". A missing child
            // node causes a NullReferenceException, and a missing value becomes an empty string
            // through Convert.ToString, making Guid.Parse throw FormatException.
            _guid = Guid.Parse(Convert.ToString(execution_type_node.GetValue(display_order_number.ToString())));
            _executionType = execution_type;
            _displayOrderNumber = display_order_number;
            _action = action;
        }

        #region Implementations of Solrovan.Actions.IAction
        public Solrovan.Actions.IActionDescription Info => this;
        #endregion

        #region Implementations of Solrovan.Actions.IActionDescription
        public string Description => Title;
        #endregion

        #region Implementations of Solrovan.IDescription
        public string Title
        {
            get
            {
                switch (_executionType)
                {
                    case HotKeyExecutionType.Source:
                        // For Source slot 3, the title is the SetSource resource text followed by
                        // " 3".
                        return $"{Resources.SetSource} {_displayOrderNumber}";
                    case HotKeyExecutionType.FastAction:
                        return $"{Resources.ExecuteActionSequence} {_displayOrderNumber}";
                    default:
                        // Reachable only for an enum value other than the two handled ones; the
                        // warning is logged and the title is empty.
                        PluginLog.LogWarning($"Unknown type '{_executionType}' of HotKeyExecutionType.");
                        return string.Empty;
                }
            }
        }
        #endregion

        #region Implementations of Solrovan.IUnique
        public string UID => _guid.ToString();
        #endregion

        #region Implementations of Solrovan.Actions.IAction
        /// <summary>
        /// The action is always offered, regardless of target or arguments.
        /// </summary>
        public bool CanDo(object target, object arguments)
        {
            return true;
        }
        public void Do(object target, object arguments)
        {
            BaseLocalEvent incoming;
            switch (_executionType)
            {
                case HotKeyExecutionType.Source:
                    // The event reuses this action's GUID as its identifier, so it equals UID.
                    incoming = new HotKeySourceEvent(this, LocalEventType.Request, _displayOrderNumber, _guid);
                    break;
                case HotKeyExecutionType.FastAction:
                    incoming = new HotKeyFastActionEvent(this, LocalEventType.Request, _displayOrderNumber, _guid);
                    break;
                default:
                    PluginLog.LogWarning($"Unknown type '{_executionType}' of HotKeyExecutionType.");
                    return;
            }

            // Any exception thrown by the callback propagates to the caller of Do.
            _action(incoming);
        }
        #endregion
    }
}
