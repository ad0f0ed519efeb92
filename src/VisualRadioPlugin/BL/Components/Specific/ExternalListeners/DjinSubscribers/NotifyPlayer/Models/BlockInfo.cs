/*
 * Immutable pair of a block id and a block file name, with a value comparer that treats two
 * instances as equal only when their runtime types, ids and file names all match.
 */
using System.Collections.Generic;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models
{
    public class BlockInfo
    {
        public long BlkId { get; }
        public string BlkFileName { get; }

        public BlockInfo(long blk_id, string blk_file_name)
        {
            BlkId = blk_id;
            BlkFileName = blk_file_name;
        }

        #region Comparer

        /// <summary>
        /// Shared stateless comparer instance; use it for sets or dictionary keys, because the
        /// class itself does not override Equals and so keeps reference equality.
        /// </summary>
        public static IEqualityComparer<BlockInfo> Comparer { get; } = new BlkIdBlkFileNameEqualityComparer();

        private sealed class BlkIdBlkFileNameEqualityComparer : IEqualityComparer<BlockInfo>
        {
            public bool Equals(BlockInfo x, BlockInfo y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                if (x.GetType() != y.GetType()) return false;
                return x.BlkId == y.BlkId && x.BlkFileName == y.BlkFileName;
            }

            public int GetHashCode(BlockInfo obj)
            {
                unchecked
                {
                    // The id hash is scaled by 397 before the XOR so both fields shape the result;
                    // a null file name contributes 0, and unchecked lets the product wrap on
                    // overflow instead of throwing.
                    return (obj.BlkId.GetHashCode() * 397) ^ (obj.BlkFileName != null ? obj.BlkFileName.GetHashCode() : 0);
                }
            }
        }

        #endregion
    }
}
