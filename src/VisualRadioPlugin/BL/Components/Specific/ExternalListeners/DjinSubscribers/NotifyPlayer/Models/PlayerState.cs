/*
 * Snapshot of a player's currently playing elements and its next element, with a comparer used to
 * tell whether a new snapshot differs from the stored one. Equality compares the playing list
 * element by element and the next element through PlayerElem's own comparer.
 */
using System.Collections.Generic;
using CommonUtils.Collections;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models
{
    public class PlayerState
    {
        public IReadOnlyList<PlayerElem> PlayingElems { get; }

        public PlayerElem NextElem { get; set; }

        public PlayerState(IReadOnlyList<PlayerElem> playing_elems, PlayerElem next_elem)
        {
            PlayingElems = playing_elems;
            NextElem = next_elem;
        }

        #region Comparer

        public static IEqualityComparer<PlayerState> Comparer { get; } = new PlayingElemsNextElemEqualityComparer();

        private sealed class PlayingElemsNextElemEqualityComparer : IEqualityComparer<PlayerState>
        {
            public bool Equals(PlayerState x, PlayerState y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                if (x.GetType() != y.GetType()) return false;
                return x.PlayingElems.SafeSequenceEqual(y.PlayingElems, PlayerElem.Comparer)
                       && PlayerElem.Comparer.Equals(x.NextElem, y.NextElem);
            }

            public int GetHashCode(PlayerState obj)
            {
                unchecked
                {
                    // The hash uses only the playing list's count and the next element's hash, so
                    // snapshots with the same count but different elements collide and are told
                    // apart by Equals; this stays consistent with Equals because equal sequences
                    // have equal counts.
                    return ((obj.PlayingElems != null ? obj.PlayingElems.Count : 0) * 397) ^ (obj.NextElem != null ? PlayerElem.Comparer.GetHashCode(obj.NextElem) : 0);
                }
            }
        }

        #endregion
    }
}
