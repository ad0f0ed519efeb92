/*
 * Turns status messages from the signal detector manager on the event server into a local event
 * carrying a per-channel on/off map. Subscribe registers for the status event from that sender.
 * OnEvent drops anything from another sender or of another type. The status handler reads each
 * channel container's id and status values, then fires ExternalDetectorsStateChangedEvent through
 * the injected local event manager. Nothing is kept between messages.
 */
using System;
using System.Linq;
using CommonUtils.Annotations;
using Solrovan;
using Solrovan.Events;
using VisualRadioPlugin.BL.Components.Specific.Detectors.Events;
using VisualRadioPlugin.Utils.EventManagers;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.SignalDetector
{
    public class SignalDetectorDjinSubscriber : IDjinSubscriber
    {
        // этот компонент слушает только сообщения от signal_detector_manager_plugin
        private const string SIGNAL_DETECTOR_MANAGER_PLUGIN = "SignalDetectorManagerPlugin";

        public string Sender { get; } = SIGNAL_DETECTOR_MANAGER_PLUGIN;

        // сообщения об изменении состояния сигнала детектора(детекторов)
        private const string STATUS_EVENT_NAME = "status";
        private const string SENDER_NAME = "SignalDetectorManagerPlugin";

        private readonly ILocalEventManager _eventManager;


        public SignalDetectorDjinSubscriber([NotNull] ILocalEventManager event_manager)
        {
            _eventManager = event_manager ?? throw new ArgumentNullException(nameof(event_manager));
        }

        public void OnEvent(IEvent evt)
        {
            // Checked here as well because the owning component hands every incoming server event
            // to all of its subscribers.
            if (evt.Sender != SIGNAL_DETECTOR_MANAGER_PLUGIN)
                return;

            if (evt.Type == STATUS_EVENT_NAME) 
                OnSignalDetectorChannelStatusEvent(evt);
        }


        public void Subscribe(IEventServerConnection connection)
        {
            // подписываемся на изменения состояния сигнала детекторов
            connection.Subscribe(eventname: STATUS_EVENT_NAME,
                                 channel: null,
                                 sender: SIGNAL_DETECTOR_MANAGER_PLUGIN,
                                 onlywithsender: SENDER_NAME);
        }


        private void OnSignalDetectorChannelStatusEvent(IEvent evt)
        {
            // Built fresh for each message, so the fired event describes only the channels present
            // in this message. A message with no channel containers still fires, with an empty
            // map.
            var channel_signal_detector_states = new System.Collections.Generic.Dictionary<string, bool>();

            // фильтруем пустые контейнеры
            foreach (var container in evt.OfType<IValueContainer>().Where(x=>x.ContainerName=="channel"))
            {
                var detector_value = container.Values.OfType<IValue>().FirstOrDefault(x => x.Name == "id");
                var id = detector_value?.Value?.ToString();

                var detector_status = container.Values.OfType<IValue>().FirstOrDefault(x => x.Name == STATUS_EVENT_NAME);
                // A missing status converts to false, since Convert.ToBoolean of null is false. A
                // number is true when non-zero. A string must read True or False, in any case, or
                // the conversion throws.
                var detector_signal_state = Convert.ToBoolean(detector_status?.Value);

                // Channels without an id are skipped even though their status was already
                // converted.
                if (string.IsNullOrEmpty(id))
                    continue;
                // Add throws on a channel id repeated within one message, which aborts the handler
                // before any event is fired.
                channel_signal_detector_states.Add(id, detector_signal_state);
            }

            _eventManager.FireEvent(new ExternalDetectorsStateChangedEvent(this, channel_signal_detector_states));
        }

        public void Dispose()
        {
            
        }
    }
}
