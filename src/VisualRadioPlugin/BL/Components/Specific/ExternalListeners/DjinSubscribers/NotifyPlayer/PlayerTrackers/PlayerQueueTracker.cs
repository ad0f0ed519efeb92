/*
 * Tracks the player queue across successive snapshots and reports which elements started, which
 * open a block and which close one. UpdateStateWith diffs the playing list against the previous
 * one and merges it into a history capped at 20 entries. It also stores the announced next
 * element, then looks up neighbours in that history. A started element with no known successor is
 * held until a later update reveals one. It is then reported as an overdue block end if the two
 * blocks differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.PlayerTrackers
{
    public class PlayerQueueTracker
    {
        private readonly LinkedList<PlayerElem> _playHistory = new LinkedList<PlayerElem>();

        private PlayerElem _nextElem;
        private IReadOnlyList<PlayerElem> _lastPlayingElems = new List<PlayerElem>();

        /// <summary>
        /// Holds only one element at a time. A later started element without a successor replaces
        /// it. It is cleared once any successor is found, even one in the same block.
        /// </summary>
        private PlayerElem _lastNewElemWithNoNextElem;

        public class StateChanges
        {
            public List<PlayerElem> StartedAllElems { get; set; } = new List<PlayerElem>();
            public List<PlayerElem> StartedFirstInBlockElems { get; set; } = new List<PlayerElem>();
            public List<PlayerElem> StartedLastInBlockElems { get; set; } = new List<PlayerElem>();
            public List<PlayerElem> OverdueStartedLastInBlockElems { get; set; } = new List<PlayerElem>();
        }

        public StateChanges UpdateStateWith(PlayerState player_state)
        {
            // Compared against the previous snapshot before that snapshot is overwritten below, so
            // only elements absent from it count as started.
            var new_elems = player_state.PlayingElems
                .Where(
                    new_elem => _lastPlayingElems.All(old_elem => !PlayerElem.Comparer.Equals(new_elem, old_elem))
                ).ToList();

            // History and the next element are updated before the lookups below, so newly started
            // elements and their successors can be found.
            UpdatePlayHistory(player_state.PlayingElems);

            _nextElem = player_state.NextElem;
            _lastPlayingElems = player_state.PlayingElems;

            var result = new StateChanges {
                StartedAllElems = new_elems
            };

            // Runs before the loop, so an element held during this call waits for the next update.
            if (_lastNewElemWithNoNextElem != null)
            {
                var next_elem = FindNextElem(_lastNewElemWithNoNextElem);
                if (next_elem != null)
                {
                    if (!BlockInfo.Comparer.Equals(next_elem.BlockInfo, _lastNewElemWithNoNextElem.BlockInfo))
                    {
                        result.OverdueStartedLastInBlockElems.Add(_lastNewElemWithNoNextElem);
                    }

                    _lastNewElemWithNoNextElem = null;
                }
            }

            foreach (var new_elem in result.StartedAllElems)
            {
                var prev_elem = FindPrevElem(new_elem);
                if (prev_elem == null || !BlockInfo.Comparer.Equals(prev_elem.BlockInfo, new_elem.BlockInfo))
                {
                    result.StartedFirstInBlockElems.Add(new_elem);
                }

                var next_elem = FindNextElem(new_elem);
                if (next_elem == null)
                {
                    _lastNewElemWithNoNextElem = new_elem;
                }
                else if (!BlockInfo.Comparer.Equals(next_elem.BlockInfo, new_elem.BlockInfo))
                {
                    result.StartedLastInBlockElems.Add(new_elem);
                }
            }

            return result;
        }

        private void UpdatePlayHistory(IReadOnlyList<PlayerElem> playing_elems)
        {
            // Counts how many leading playing elements already appear, in order, in the history.
            // With history A,B,C and playing B,C,D the count reaches 2, and only D is appended.
            int copy_count = 0;
            foreach (var old_elem in _playHistory)
            {
                if (copy_count >= playing_elems.Count) break;
                var new_elem = playing_elems[copy_count];
                if (PlayerElem.Comparer.Equals(old_elem, new_elem))
                    copy_count++;
            }

            // Добавить не перевернутый суффикс playing_elems в playHistory;
            for (int i = copy_count; i < playing_elems.Count; i++)
            {
                _playHistory.AddLast(playing_elems[i]);
            }

            // Удалить лишнее из playHistory, оставив 20.
            while (_playHistory.Count > 20)
                _playHistory.RemoveFirst();
        }

        public PlayerElem GetFirstPlayingElem()
        {
            return _lastPlayingElems.FirstOrDefault();
        }

        /// <summary>
        /// Scans from newest to oldest, so the newest copy of elem wins. The newest entry's
        /// successor is the announced next element. Returns null when none is announced or elem is
        /// not in the history.
        /// </summary>
        public PlayerElem FindNextElem(PlayerElem elem)
        {
            PlayerElem next = _nextElem;

            foreach (var prev in _playHistory.Reverse())
            {
                if (PlayerElem.Comparer.Equals(prev, elem))
                    return next;
                
                next = prev;
            }

            return null;
        }

        /// <summary>
        /// Uses the oldest copy of elem. Returns null when elem is the oldest entry or is absent.
        /// </summary>
        private PlayerElem FindPrevElem(PlayerElem elem)
        {
            PlayerElem prev = null;

            foreach (var next in _playHistory)
            {
                if (PlayerElem.Comparer.Equals(next, elem))
                    return prev;

                prev = next;
            }

            return null;
        }
    }
}
