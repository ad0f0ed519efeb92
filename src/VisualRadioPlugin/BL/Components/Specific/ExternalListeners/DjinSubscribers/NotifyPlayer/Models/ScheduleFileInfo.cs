/*
 * Holds the schedule folder and date that a block file name refers to; TryBuild parses the name
 * through ScheduleHelper and returns null instead of an instance when parsing fails.
 */
using System;
using DJinUtils.D3API;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models
{
    public class ScheduleFileInfo
    {
        public string ScheduleFolderPath { get; set; }

        public DateTime ScheduleDate { get; set; }

        public ScheduleFileInfo(string schedule_folder_path, DateTime schedule_date)
        {
            ScheduleFolderPath = schedule_folder_path;
            ScheduleDate = schedule_date;
        }

        public static ScheduleFileInfo TryBuild(string blk_file_name)
        {
            if (!ScheduleHelper.TryParseBlockFileName(blk_file_name, out var schedule_folder_path, out var schedule_date)) return null;
            return new ScheduleFileInfo(schedule_folder_path, schedule_date);
        }
    }
}
