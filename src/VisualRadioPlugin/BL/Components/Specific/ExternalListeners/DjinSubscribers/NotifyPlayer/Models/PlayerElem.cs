/*
 * Models one element reported by the player, together with the schedule data attached to it later.
 * TryBuild reads named values from a value container and passes them to the constructor. The
 * schedule extension then sets ScheduleFileInfo and ScheduleElemInfo, which the attribute checks
 * read. Position and size are stored in tenths of a second and turned into milliseconds on
 * request. Comparer ignores position and the settable properties, so one element stays equal to
 * itself while its playback advances.
 */
using System;
using System.Collections.Generic;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.Utils;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models
{
    /// <summary>
    /// Block type plus the block's user attributes and the media element's user and regular
    /// attributes, copied from the schedule.
    /// </summary>
    public class ScheduleElemInfo
    {
        public BlockMediaType BlockType { get; set; }

        public Dictionary<string, string> BlockUserAttribs { get; set; }

        public Dictionary<string, string> ElemUserAttribs { get; set; }

        public Dictionary<string, string> ElemRegularAttribs { get; set; }
    }
    
    public class PlayerElem
    {
        /// <summary>
        /// Tenths of a second, going by the ×100 in GetElemPositionMs: 35 gives 3500 ms.
        /// </summary>
        private readonly int _posS10;

        private readonly int _sizeS10;

        public long ElemId { get; }
        
        public MediaType ElemType { get; }

        public string Name { get; }

        public string Artist { get; }

        /// <summary>
        /// Set by UpdateStateFromSchedule on the final playing element only.
        /// </summary>
        public bool IsLast { get; set; }

        public BlockInfo BlockInfo { get; }

        /// <summary>
        /// Null until the schedule extension parses the block file name.
        /// </summary>
        public ScheduleFileInfo ScheduleFileInfo { get; set; }

        /// <summary>
        /// Null until a matching schedule element is found; the attribute checks then return false.
        /// </summary>
        public ScheduleElemInfo ScheduleElemInfo { get; set; }

        public PlayerElem(long blk_id, string blk_file_name, long elem_id, MediaType elem_type, string name, string artist, int pos_s10, int size_s10)
        {
            ElemId = elem_id;
            
            ElemType = elem_type;

            Name = name;

            Artist = artist;           

            _posS10 = pos_s10;

            _sizeS10 = size_s10;

            BlockInfo = new BlockInfo(blk_id, blk_file_name);
        }

        /// <summary>
        /// A position of exactly zero counts as not playing.
        /// </summary>
        public bool IsPlaying()
        {
            return _posS10 != 0;
        }

        public int GetElemPositionMs()
        {
            // Int multiplication: a size of 1200 gives 120000 ms.
            return _posS10 * 100;
        }

        public int GetElemSizeMs()
        {
            return _sizeS10 * 100;
        }

        /// <summary>
        /// The key must be present; a null or empty value matches any stored value, otherwise the
        /// match is an exact, case-sensitive string comparison.
        /// </summary>
        public bool ContainsBlockAttribute(string user_attrib, string value)
        {
            if (ScheduleElemInfo == null) return false;

            if (!ScheduleElemInfo.BlockUserAttribs.ContainsKey(user_attrib)) return false;
            
            return string.IsNullOrEmpty(value) || ScheduleElemInfo.BlockUserAttribs[user_attrib] == value;
        }

        public bool ContainsElemAttribute(string user_attrib, string value)
        {
            if (ScheduleElemInfo == null) return false;

            if (!ScheduleElemInfo.ElemUserAttribs.ContainsKey(user_attrib)) return false;
            
            return string.IsNullOrEmpty(value) || ScheduleElemInfo.ElemUserAttribs[user_attrib] == value;
        }

        /// <summary>
        /// Any exception from reading or converting a value is logged, and player_elem is set to
        /// null with false returned; a null value converts to 0 or an empty string rather than
        /// failing.
        /// </summary>
        public static bool TryBuild(Solrovan.IValueContainer elem, out PlayerElem player_elem)
        {
            try
            {
                player_elem = new PlayerElem(Convert.ToInt64(elem.GetValue("BLOCK_ID")),
                Convert.ToString(elem.GetValue("BLK_FILE_NAME")),
                Convert.ToInt64(elem.GetValue("ID")),
                (MediaType)Convert.ToInt32(elem.GetValue("ELEM_TYPE")),
                Convert.ToString(elem.GetValue("NAME")),
                Convert.ToString(elem.GetValue("ARTIST")),
                Convert.ToInt32(elem.GetValue("POS_S10")),
                Convert.ToInt32(elem.GetValue("SIZE_S10")));

                return true;
            }
            catch (Exception e)
            {
                PluginLog.LogException(e);
                player_elem = null;
                return false;
            }
        }

        public static IEqualityComparer<PlayerElem> Comparer { get; } = new PlayerElemEqualityComparer();

        private sealed class PlayerElemEqualityComparer : IEqualityComparer<PlayerElem>
        {
            public bool Equals(PlayerElem x, PlayerElem y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                // Objects of different runtime types never compare equal, even with identical
                // fields.
                if (x.GetType() != y.GetType()) return false;
                // Position is left out, so one element seen at two playback positions still counts
                // as the same element.
                return BlockInfo.Comparer.Equals(x.BlockInfo, y.BlockInfo)
                       && x.ElemId == y.ElemId
                       && x.ElemType == y.ElemType
                       && x.Name == y.Name
                       && x.Artist == y.Artist
                       && x._sizeS10 == y._sizeS10;
            }

            public int GetHashCode(PlayerElem obj)
            {
                unchecked
                {
                    // Uses the same fields as Equals; unchecked lets the ×397 mixing wrap on
                    // overflow instead of throwing.
                    var hashCode = BlockInfo.Comparer.GetHashCode(obj.BlockInfo);
                    hashCode = (hashCode * 397) ^ obj.ElemId.GetHashCode();
                    hashCode = (hashCode * 397) ^ (int)obj.ElemType;
                    hashCode = (hashCode * 397) ^ (obj.Name != null ? obj.Name.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (obj.Artist != null ? obj.Artist.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ obj._sizeS10.GetHashCode();
                    return hashCode;
                }
            }
        }
    }
}
