// Stand-in for Solrovan.AirSchedule, Solrovan.SolrovanEnvironment and DJinUtils.D3API (the host's schedules and
// environment): schedules live in memory and whoever plays the host fills them; block file names have the form
// "<schedule folder>/<yyyyMMdd>/<block name>".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Solrovan.AirSchedule;

namespace Solrovan.AirSchedule
{
    public interface IMediaElem
    {
        long IdInScheduleBlock { get; }
    }

    public interface IScheduleBlock
    {
        string FileName { get; }

        IEnumerable Elements { get; }
    }

    public interface ISchedule : IDisposable
    {
        IEnumerable<IScheduleBlock> Blocks { get; }
    }

    public interface IScheduleFolder
    {
        ISchedule OpenSchedule(DateTime date);
    }

    public class MediaElem : IMediaElem
    {
        public long IdInScheduleBlock { get; set; }

        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public Dictionary<string, string> UserAttributes { get; } = new Dictionary<string, string>();
    }

    public class ScheduleBlock : IScheduleBlock
    {
        public string FileName { get; set; }

        public int BlockType { get; set; }

        public List<MediaElem> MediaElems { get; } = new List<MediaElem>();

        public IEnumerable Elements => MediaElems;

        public Dictionary<string, string> UserAttributes { get; } = new Dictionary<string, string>();
    }

    public class Schedule : ISchedule
    {
        public List<ScheduleBlock> ScheduleBlocks { get; } = new List<ScheduleBlock>();

        public IEnumerable<IScheduleBlock> Blocks => ScheduleBlocks;

        public void Dispose()
        {
        }
    }

    public class ScheduleFolder : IScheduleFolder
    {
        public Dictionary<DateTime, Schedule> Schedules { get; } = new Dictionary<DateTime, Schedule>();

        public ISchedule OpenSchedule(DateTime date)
        {
            return Schedules.TryGetValue(date.Date, out var schedule) ? schedule : null;
        }
    }
}

namespace Solrovan.SolrovanEnvironment
{
    public static class ConfigurationImpl
    {
        /// <summary>The host's system folder; whoever plays the host sets it.</summary>
        public static string SystemPath { get; set; } = AppContext.BaseDirectory;

        public static string GetSystemPath()
        {
            return SystemPath;
        }
    }

    public static class PluginManagerImpl
    {
        public static SynchronizationContext MainThreadContext { get; set; } = new SynchronizationContext();
    }

    public static class ScheduleManager
    {
        public static Dictionary<string, ScheduleFolder> Folders { get; } = new Dictionary<string, ScheduleFolder>();

        public static IScheduleFolder GetScheduleFolder(string path)
        {
            return Folders.TryGetValue(path, out var folder) ? folder : null;
        }
    }
}

namespace DJinUtils.D3API
{
    public static class ScheduleHelper
    {
        public static bool TryParseBlockFileName(string blk_file_name, out string schedule_folder_path, out DateTime schedule_date)
        {
            schedule_folder_path = null;
            schedule_date = default;
            if (string.IsNullOrEmpty(blk_file_name)) return false;

            var name_start = blk_file_name.LastIndexOfAny(new[] { '/', '\\' });
            if (name_start <= 0) return false;
            var date_start = blk_file_name.LastIndexOfAny(new[] { '/', '\\' }, name_start - 1);
            if (date_start <= 0) return false;

            var date_text = blk_file_name.Substring(date_start + 1, name_start - date_start - 1);
            if (!DateTime.TryParseExact(date_text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out schedule_date))
                return false;
            schedule_folder_path = blk_file_name.Substring(0, date_start);
            return true;
        }

        public static bool CompareBlkFileName(string first, string second)
        {
            return !string.IsNullOrEmpty(first) && string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class ScheduleBlockHelper
    {
        public static int GetBlockType(IScheduleBlock block)
        {
            return ((ScheduleBlock)block).BlockType;
        }

        public static Dictionary<string, string> GetUserAttributes(IScheduleBlock block)
        {
            return ((ScheduleBlock)block).UserAttributes;
        }
    }

    public static class MediaElemHelper
    {
        public static Dictionary<string, string> GetUserAttributes(IMediaElem elem)
        {
            return ((MediaElem)elem).UserAttributes;
        }

        public static Dictionary<string, string> GetAttributes(IMediaElem elem)
        {
            return ((MediaElem)elem).Attributes;
        }
    }
}
