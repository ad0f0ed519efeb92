/*
 * Receives player playback notifications, keeps only those from the configured main and reserve
 * players, and turns each accepted event into a PlayerState snapshot. Events are queued on an
 * ActionBlock with a stopwatch started on arrival, so parsing runs off the caller's thread, one at
 * a time. A new snapshot replaces the stored one only when it differs, and only then is it updated
 * from the schedule and raised through PlayerDataChanged.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks.Dataflow;
using DJinUtils.D3API;
using Solrovan;
using Solrovan.Events;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.ModelExtensions;
using VisualRadioPlugin.Utils;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer
{
    public class PlayerDataChangedArgs
    {
        public Stopwatch DelaySw { get; }

        public PlayerState PlayerState { get; }

        public PlayerDataChangedArgs(Stopwatch delay_sw, PlayerState player_state)
        {
            DelaySw = delay_sw;
            PlayerState = player_state;
        }
    }

    public class NotifyPlayerDjinSubscriber : IDjinSubscriber, IDisposable
    {
        private readonly ConfigRepository _configRepository;
        /// <summary>
        /// Real time "Playing Elems" and "Next Elem" state
        /// </summary>
        private volatile PlayerState _playerState;

        private readonly ActionBlock<(IEvent Evt, Stopwatch SW)> _incomeEventActionBlock;

        private string MainPlayerSender => _configRepository.CachedConfig?.Player1Id;

        private string ReservePlayerSender => _configRepository.CachedConfig?.Player2Id;

        public event EventHandler<PlayerDataChangedArgs> PlayerDataChanged;

        private readonly object _playerStateCompareLock = new object();

        public NotifyPlayerDjinSubscriber(ConfigRepository config_repository)
        {
            _configRepository = config_repository;

            // Default ActionBlock options process items one at a time in posting order; exceptions
            // are caught inside so a bad event is only logged and does not fault the block, which
            // would make later Post calls return false.
            _incomeEventActionBlock =
                new ActionBlock<(IEvent Evt, Stopwatch SW)>(args =>
                    {
                        try
                        {
                            AnalyzePlayerData(args);
                        }
                        catch (Exception ex)
                        {
                            PluginLog.LogException(ex);
                        }
                    });
        }

        public void Subscribe(IEventServerConnection connection)
        {
            connection.Subscribe("PLAYER_PLAYBACK_STATUS", "NOTIFY", "");
        }

        public void OnEvent(IEvent evt)
        {
            if (string.IsNullOrEmpty(evt.Sender)) return;
            // Sender ids are read from the cached config on each event, so config changes apply
            // without resubscribing; when the config is null both ids are null and no non-empty
            // sender matches.
            if (evt.Sender == MainPlayerSender || evt.Sender == ReservePlayerSender)
            {
                // Post returns false when the block declines the item, for example after it has
                // completed or faulted; the event is then dropped with a warning.
                var posted = _incomeEventActionBlock.Post((evt, Stopwatch.StartNew()));
                if (!posted) PluginLog.LogWarning($@"Event from PlayerSender='{evt.Sender}' not posted in queue");
            }
        }

        private void AnalyzePlayerData((IEvent Evt, Stopwatch SW) args)
        {
            var player_sender = args.Evt.Sender;
            if (string.IsNullOrEmpty(player_sender)) return;

            var params_container = ((IValueContainer)args.Evt).FindNode("PARAMS");
            var hres_mode = HotResMode.Off;
            // Without a PARAMS node the mode stays Off and the event is processed; Slave and Undef
            // events are ignored.
            if (params_container != null) hres_mode = (HotResMode)Convert.ToInt32(params_container.GetValue("HRES_MODE"));
            if (hres_mode == HotResMode.Slave || hres_mode == HotResMode.Undef) return;

            var device_main_sender = _configRepository.CachedConfig.Player1Id;
            var device_reserve_sender = _configRepository.CachedConfig.Player2Id;

            // When main and reserve ids differ, reserve events count only while the reserve
            // reports Master; if both ids are equal this check never drops an event.
            if (player_sender == device_reserve_sender && device_main_sender != device_reserve_sender
                                                       && hres_mode != HotResMode.Master) return;

            var progress_container = ((IValueContainer)args.Evt).FindNode("PROGRESS");
            if (progress_container == null) return;
            var elems_count = Convert.ToInt32(progress_container.GetValue("ELEMS"));

            var elems = new System.Collections.Generic.List<PlayerElem>();
            // Elements are read as ELEM_0 up to ELEM_{count-1}; missing nodes and ones TryBuild
            // rejects are skipped, so the list may be shorter than ELEMS.
            for (var i = 0; i < elems_count; i++)
            {
                var elem_container = progress_container.FindNode($"ELEM_{i}");
                if (elem_container != null && PlayerElem.TryBuild(elem_container, out var elem))
                {
                    elems.Add(elem);
                }
            }
            var playing_elems = elems.Where(x => x.IsPlaying()).ToList();
            // The next element is the first non-playing one in list order, or null when every
            // element is playing.
            var next_elem = elems.FirstOrDefault(x => !x.IsPlaying());

            var player_state = new PlayerState(playing_elems, next_elem);
            // The lock makes compare-and-replace atomic, so an identical snapshot returns here and
            // raises nothing.
            lock (_playerStateCompareLock)
            {
                if (PlayerState.Comparer.Equals(_playerState, player_state)) return;
                _playerState = player_state;
            }

            // The schedule update runs outside the lock, after the stored reference is replaced,
            // on the same object that handlers receive.
            player_state.UpdateStateFromSchedule();

            PlayerDataChanged?.Invoke(this, new PlayerDataChangedArgs(args.SW, player_state));
        }

        public void Dispose()
        {
        }
    }
}
