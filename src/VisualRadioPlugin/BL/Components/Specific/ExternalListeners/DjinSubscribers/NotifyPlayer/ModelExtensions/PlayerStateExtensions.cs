/*
 * Fills in schedule details for the elements the player reports, working from each element's block
 * file name. UpdateStateFromSchedule first marks the final playing element as last. It then parses
 * a ScheduleFileInfo for every playing element and for the next element, and groups the parsed
 * ones by schedule folder. For each folder, UpdatePlayerElemFromSchedule runs on the main thread
 * context, opens one schedule per date, and finds the blocks whose file name matches.
 * UpdateScheduleElemInfo then copies block type and attributes onto elements whose ElemId equals a
 * media element's id in that block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrovan;
using Solrovan.AirSchedule;
using Solrovan.SolrovanEnvironment;
using DJinUtils.D3API;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;
using VisualRadioPlugin.Utils;
using VisualRadioPlugin.Utils.Helpers;


namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.ModelExtensions
{
    public static class PlayerStateExtensions
    {
		public static void UpdateStateFromSchedule(this PlayerState player_state)
        {
            // With no playing elements the method returns here, so NextElem gets no schedule data
            // either.
            if (!player_state.PlayingElems.Any())
                return;

            // Clearing every flag first leaves exactly one element marked, even when the same
            // objects were marked in an earlier call.
            player_state.PlayingElems.ForEach(x => x.IsLast = false);
            player_state.PlayingElems.Last().IsLast = true;

            // A copy, so adding NextElem does not change PlayingElems; NextElem gets a
            // ScheduleFileInfo but never IsLast.
            var all_playing_elems = player_state.PlayingElems.ToList();
            if (player_state.NextElem != null)
                all_playing_elems.Add(player_state.NextElem);

            all_playing_elems.ForEach(y =>
                { 
                    // A missing BlockInfo passes a null name; any element whose result is null is
                    // dropped by the filter below and left without schedule data.
                    y.ScheduleFileInfo = ScheduleFileInfo.TryBuild(y.BlockInfo?.BlkFileName);
                });

            IList<PlayerElem> all_exist_playing_elems = all_playing_elems.Where(x => x.ScheduleFileInfo != null).ToList();
            // Grouping means each folder is looked up once per call, with all of its elements
            // handled together.
            foreach (var group in all_exist_playing_elems.GroupBy(x => x.ScheduleFileInfo.ScheduleFolderPath))
            {
                string schedule_folder_path = group.Key;

                // Elements whose parsed folder path is null or empty are skipped.
                if (string.IsNullOrEmpty(schedule_folder_path)) continue;

                UpdatePlayerElemFromSchedule(schedule_folder_path, group.ToList());
            }
        }

        private static void UpdatePlayerElemFromSchedule(string schedule_folder_path, IList<PlayerElem> player_elems)
        {
            if (!player_elems.Any())
                return;

            // The whole lookup runs as a delegate through the main thread context; the catch
            // inside it logs failures so none reach the caller.
            PluginManagerImpl.MainThreadContext.Send(o =>
                {
                    try
                    {
                        IScheduleFolder schedule_folder = ScheduleManager.GetScheduleFolder(schedule_folder_path);
                        if (schedule_folder == null)
                        {
                            PluginLog.LogWarning($"Try to get schedule folder: {schedule_folder_path}. IScheduleFolder is null.");
                            return;
                        }

                        // One group per schedule date, so each day's schedule is opened once, and
                        // the using block disposes it before the next date.
                        foreach (var dt_schedule in player_elems.GroupBy(x => x.ScheduleFileInfo.ScheduleDate))
                        {
                            DateTime schedule_date = dt_schedule.Key;

                            List<PlayerElem> list_elems = dt_schedule.ToList();

                            using (ISchedule schedule = schedule_folder.OpenSchedule(schedule_date))
                            {
                                if (schedule == null)
                                {
                                    PluginLog.LogWarning($"Try to load schedule on date {schedule_date.ToShortDateString()}. ISchedule is null.");
                                    continue;
                                }

                                if (schedule.Blocks == null)
                                {
                                    PluginLog.LogWarning($"Try to load schedule on date {schedule_date.ToShortDateString()}. ISchedule.Blocks is null.");
                                    continue;
                                }

                                foreach (IScheduleBlock schedule_block in schedule.Blocks)
                                {
                                    // A block is handled only when at least one element's block
                                    // file name matches it under CompareBlkFileName.
                                    if (list_elems.Any(x =>
                                        ScheduleHelper.CompareBlkFileName(x.BlockInfo?.BlkFileName, schedule_block.FileName)))
                                    {
                                        int block_type = ScheduleBlockHelper.GetBlockType(schedule_block);

                                        var block_elems = list_elems.Where(x =>
                                            ScheduleHelper.CompareBlkFileName(x.BlockInfo?.BlkFileName, schedule_block.FileName)).ToList();

                                        UpdateScheduleElemInfo(schedule_block, block_type, block_elems);

                                        // player_elems spans every date in this folder, so once
                                        // all of them hold ScheduleElemInfo the remaining blocks
                                        // and dates are skipped; an element still holding a value
                                        // from an earlier call also counts.
                                        if (player_elems.All(x => x.ScheduleElemInfo != null))
                                            return;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        PluginLog.LogException(e);
                    }
                }, null);
        }

        /// <summary>
        /// Walks every element of the block and assigns info to each player element with the same
        /// id; if two schedule elements share an id, the later one wins.
        /// </summary>
        private static void UpdateScheduleElemInfo(IScheduleBlock schedule_block, int block_type, IReadOnlyCollection<PlayerElem> block_elems)
        {
            if (schedule_block.Elements == null)
            {
                PluginLog.LogWarning($"Try to update element info from schedule block filename={schedule_block.FileName}. ISchedule.Elements is null.");
                return;
            }

            foreach (var elem in schedule_block.Elements)
            {
                // A direct cast, so an element that is not an IMediaElem throws; the exception
                // ends the whole folder's delegate and is logged there.
                var media_elem = (IMediaElem)elem;
                foreach (var player_elem in block_elems.Where(x => x.ElemId == media_elem.IdInScheduleBlock))
                {
                    // Each match gets its own ScheduleElemInfo, with the block attributes read
                    // again for every match.
                    player_elem.ScheduleElemInfo = new ScheduleElemInfo
                    {
                        BlockType = (BlockMediaType)block_type,
                        BlockUserAttribs = ScheduleBlockHelper.GetUserAttributes(schedule_block),
                        ElemUserAttribs = MediaElemHelper.GetUserAttributes(media_elem),
                        ElemRegularAttribs = MediaElemHelper.GetAttributes(media_elem)
                    };
                }
            }
        }
    }
}
