/*
 * Holds the player element now playing and the one scheduled next, either of which may be null. It
 * can be built empty and filled through the setters, or filled at once through the two-argument
 * constructor.
 */
using CommonUtils.Annotations;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer
{
    public class ActionStateParams
    {
        /// <summary>
        /// Текущий воспроизводимый элемент
        /// </summary>
        [CanBeNull]
        public PlayerElem CurrentElem { get; set; }

        /// <summary>
        /// Следующий элемент в расписании плеера
        /// </summary>
        [CanBeNull]
        public PlayerElem NextElem { get; set; }

        public ActionStateParams() { }

        /// <summary>
        /// Assigns both elements as given without null checks, so a null argument leaves that side
        /// empty, just as the parameterless constructor does.
        /// </summary>
        public ActionStateParams(PlayerElem current_elem, PlayerElem next_elem)
        {
            CurrentElem = current_elem;
            NextElem = next_elem;
        }
    }
}
