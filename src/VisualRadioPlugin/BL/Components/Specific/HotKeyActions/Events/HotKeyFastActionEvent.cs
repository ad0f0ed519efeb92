using System;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.HotKeyActions.Events
{
    /// <summary>
    /// Событие срабатывания горячих клавиш для запуска быстрых действий.
    /// </summary>
    public class HotKeyFastActionEvent : BaseLocalEvent
    {
        /// <summary>
        /// Порядковый номер быстрого действия для выполнения.
        /// </summary>
        public int FastActionIndex { get; }

        /// <summary>
        /// Конструктор инциализации.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="type">Тип события.</param>
        /// <param name="fast_action_index">Порядковый номер быстрого действия для выполнения.</param>
        /// <param name="guid">Необязательный уникальный идентификатор.</param>
        public HotKeyFastActionEvent(object sender, LocalEventType type, int fast_action_index, Guid? guid = null) : base(sender, type, guid)
        {
            // Stored without a range check. HotKeyAction passes its display order number here, so
            // values from that path are meant to be in 1..10.
            FastActionIndex = fast_action_index;
        }
    }
}
