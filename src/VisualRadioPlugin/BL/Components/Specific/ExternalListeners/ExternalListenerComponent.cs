/*
 * Connects the plugin to the event server as an end point, fans incoming server events out to two
 * subscribers, and keeps asking the configured players for notifications. The constructor wires
 * the notify-player subscriber's PlayerDataChanged event into PlayerActionManager, starts a
 * repeating ten-second timer, then connects and subscribes. The subscribers must exist before
 * ReSubscribeEvents runs, because it registers each one on the connection. Each timer tick sends
 * an ASK_NOTIFY request to Player1 and Player2 when their ids are set in the cached config.
 */
using System;
using System.Collections.Generic;
using Solrovan.Events;
using VisualRadioPlugin.BL.Components.Common;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.PlayerActions;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.SignalDetector;
using VisualRadioPlugin.Utils.EventManagers;
using VisualRadioPlugin.Utils.EventManagers.Events;
using Timer = System.Timers.Timer;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners
{
    public class ExternalListenerComponent : BaseEventSubscriber, IEventEndPoint
    {
        private readonly ConfigRepository _configRepository;
        private readonly IEventServerConnection _eventSubscription;
        private readonly IReadOnlyList<IDjinSubscriber> _djinSubscribers;
        private readonly Timer _playerNotifyTimer;
        public const string EVENT_END_POINT_NAME = "VisualRadioPlugin";

        public PlayerActionManager PlayerActionExecutor { get; }

        public override string LocalSubscriberName { get; } = "ExternalListenerComponent";
        public string EventEndPointName { get; } = EVENT_END_POINT_NAME;

        public ExternalListenerComponent(ILocalEventManager event_manager
                                       , ConfigRepository config_repository) : base(event_manager)
        {
            _configRepository = config_repository;

            var signal_detector_djin_subscriber = new SignalDetectorDjinSubscriber(event_manager);
            var notify_player_djin_subscriber = new NotifyPlayerDjinSubscriber(config_repository);

            PlayerActionExecutor = new PlayerActionManager(event_manager, config_repository);
            // Passes on only the player state and DelaySw from the event arguments; the action
            // manager works from those two values.
            notify_player_djin_subscriber.PlayerDataChanged += (sender, args) => { PlayerActionExecutor.OnPlayerDataChanged(args.PlayerState, args.DelaySw); };
                                                                                    

            _djinSubscribers = new List<IDjinSubscriber> { signal_detector_djin_subscriber,
                                                           notify_player_djin_subscriber };

            // Fires every 10 000 ms on a thread-pool thread, so requests repeat twice within each
            // 20 000 ms NOTIFY_MS span that a request asks for.
            _playerNotifyTimer = new Timer(10000) {AutoReset = true};
            _playerNotifyTimer.Elapsed += OnPlayerNotifyTimerTick;
            _playerNotifyTimer.Start();

            // Connecting registers this object as the end point, so server events arrive through
            // OnEvent. Subscriptions are placed on the connection returned here.
            _eventSubscription = Solrovan.Events.EventManager.Connect(this, "MAIN_THREAD");
            ReSubscribeEvents();
        }

        public override void OnLocalEvent(ILocalEvent incoming)
        {

        }

        /// <summary>
        /// Accepts every event; filtering is done by sender in OnEvent and inside each subscriber.
        /// </summary>
        public bool OnAcceptEvent(IEvent evt) { return true; }

        public IEvent OnEvent(IEvent evt)
        {
            // Skips events carrying this component's own sender name, such as its own ASK_NOTIFY
            // requests.
            if (evt.Sender == EventEndPointName)
                return null;

            foreach (var subscriber in _djinSubscribers)
                subscriber.OnEvent(evt);

            // No reply is returned to the server for any event.
            return null;
        }

        private void ReSubscribeEvents()
        {
            // Removes the existing subscriptions on the connection before each subscriber
            // registers its own.
            _eventSubscription.UnSubscribe();

            foreach (var subscriber in _djinSubscribers)
                subscriber.Subscribe(_eventSubscription);
        }


        private void OnPlayerNotifyTimerTick(object sender, System.EventArgs e)
        {
            // Read on every tick, so a changed player id is picked up by the next tick. A null
            // cached config skips both players.
            var player1_address = _configRepository.CachedConfig?.Player1Id;
            if (!string.IsNullOrEmpty(player1_address))
                SendProgressNotifyEvent(player1_address);

            var player2_address = _configRepository.CachedConfig?.Player2Id;
            if (!string.IsNullOrEmpty(player2_address))
                SendProgressNotifyEvent(player2_address);
        }

        private void SendProgressNotifyEvent(string player_address)
        {
            if (string.IsNullOrEmpty(player_address))
                return;

            var evt = Solrovan.Events.EventManager.CreateDigiEvent();

            evt.Sender = EventEndPointName;
            evt.Type = "ASK_NOTIFY";
            evt.Receiver = player_address;

            evt.SetValue("NOTIFY_NAME", "*");
            evt.SetValue("NOTIFY_MS", 20000);
            evt.SetValue("NOTIFY_DIRECT", 1);

            // заказываем плееру "уведомлять"
            Solrovan.Events.EventManager.FireEvent(evt);
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The base class is always disposed first. Timers, the connection and the subscribers
            // are released only on an explicit dispose.
            if (!disposing)
                return;

            // The timer is disposed first so that no new tick starts while the connection is being
            // closed.
            _playerNotifyTimer?.Dispose();
            _eventSubscription?.UnSubscribe();
            _eventSubscription?.Disconnect();

            if (_djinSubscribers == null)
                return;

            foreach (var subscriber in _djinSubscribers)
                subscriber?.Dispose();
        }

    }
}
