/*
 * Computes how many milliseconds remain before a configured action fires for the playing element.
 * The constructor fixes the config and element. Init then adds the following element and a
 * stopwatch that runs from the element's reported position. GetRemainedTimeToTrigger combines
 * these values.
 */
using System;
using System.Diagnostics;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models;
using VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Conditions;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.PlayerActions
{
    public class PlayerActionConfig
    {
        public ActionSequenceConfig Config { get; }
        public PlayerElem CurrentElem { get; }
        public PlayerElem NextElem { get; private set; }
        public Stopwatch CurrentOffsetFromElemPosition { get; private set; }
        public bool IsOverdue { get; set; }

        public PlayerActionConfig(ActionSequenceConfig config, PlayerElem current_elem, bool is_overdue = false)
        {
            Config = config;
            CurrentElem = current_elem;
            IsOverdue = is_overdue;
        }

        /// <summary>
        /// Must run before GetRemainedTimeToTrigger unless IsOverdue is set, because that method
        /// reads this stopwatch.
        /// </summary>
        public void Init(PlayerElem next_elem, Stopwatch current_offset)
        {
            NextElem = next_elem;
            CurrentOffsetFromElemPosition = current_offset;
        }

        public int GetRemainedTimeToTrigger()
        {
            if (IsOverdue) return 0;

            int current_timeline = CurrentElem.GetElemPositionMs() + (int)CurrentOffsetFromElemPosition.ElapsedMilliseconds;
            // A Seconds offset becomes milliseconds, so 10 gives 10000. Any other offset is a
            // percentage of the element length, capped at 100, so 50 on a 180000 ms element gives
            // 90000.
            int planned_timeline = Config.OffsetType == OffsetType.Seconds ? 
                Config.OffsetValue * 1000 : 
                Math.Min(Config.OffsetValue, 100) * CurrentElem.GetElemSizeMs() / 100;

            switch (Config.ExecuteType)
            {
                case ExecuteType.Begin:
                    // Запуск в…
                    return planned_timeline - current_timeline;

                // Counts back from the element's end. With size 180000, planned 10000 and current
                // 7000, the result is 163000. A negative result means the moment has already
                // passed.
                case ExecuteType.End:
                    // Запуск за…
                    return CurrentElem.GetElemSizeMs() - planned_timeline - current_timeline;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
