using System;
using VisualRadioPlugin.Utils.EventManagers.Events;

namespace VisualRadioPlugin.BL.Components.Specific.HotKeyActions.Events
{
    /// <summary>
    /// Событие срабатывания горячих клавиш для подключения источника.
    /// </summary>
    public class HotKeySourceEvent : BaseLocalEvent
    {
        /// <summary>
        /// Порядковый номер разыскиваемого связанного источника видео.
        /// </summary>
        public int SourceIndex { get; }

        /// <summary>
        /// Конструктор инциализации.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="type">Тип события.</param>
        /// <param name="source_index">Порядковый номер разыскиваемого связанного источника видео.</param>
        /// <param name="guid">Необязательный уникальный идентификатор.</param>
        public HotKeySourceEvent(object sender, LocalEventType type, int source_index, Guid? guid = null) : base(sender, type, guid)
        {
            // Stored without a range check. HotKeyAction passes its display order number here, so
            // values from that path are meant to be in 1..10.
            SourceIndex = source_index;
        }
    }
}
