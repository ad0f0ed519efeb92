// Stand-in for Solrovan.Events (the host's event bus), in process: end points connect, subscribe and get matching events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrovan.Events
{
    public interface IEvent : IValueContainer
    {
        string Sender { get; set; }

        string Receiver { get; set; }

        string Type { get; set; }
    }

    public interface IEventEndPoint
    {
        string EventEndPointName { get; }

        bool OnAcceptEvent(IEvent evt);

        IEvent OnEvent(IEvent evt);
    }

    public interface IEventServerConnection
    {
        void Subscribe(string eventname, string channel, string sender, string onlywithsender = null);

        void UnSubscribe();

        void Disconnect();
    }

    public class DigiEvent : ValueContainer, IEvent
    {
        public string Sender { get; set; }

        public string Receiver { get; set; }

        public string Type { get; set; }

        public string Channel { get; set; }

        public DigiEvent() : base("EVENT", "EVENT")
        {
        }
    }

    public static class EventManager
    {
        private class Subscription
        {
            public string EventName;
            public string Channel;
            public string Sender;

            public bool Matches(DigiEvent evt)
            {
                return Fits(EventName, evt.Type) && Fits(Channel, evt.Channel) && Fits(Sender, evt.Sender);
            }

            private static bool Fits(string filter, string value)
            {
                return string.IsNullOrEmpty(filter) || filter == value;
            }
        }

        private class Connection : IEventServerConnection
        {
            public readonly IEventEndPoint EndPoint;
            public readonly List<Subscription> Subscriptions = new List<Subscription>();

            public Connection(IEventEndPoint end_point)
            {
                EndPoint = end_point;
            }

            public void Subscribe(string eventname, string channel, string sender, string onlywithsender = null)
            {
                lock (_connections)
                    Subscriptions.Add(new Subscription { EventName = eventname, Channel = channel, Sender = onlywithsender ?? sender });
            }

            public void UnSubscribe()
            {
                lock (_connections)
                    Subscriptions.Clear();
            }

            public void Disconnect()
            {
                lock (_connections)
                    _connections.Remove(this);
            }
        }

        private static readonly List<Connection> _connections = new List<Connection>();

        public static IEventServerConnection Connect(IEventEndPoint end_point, string thread_name)
        {
            var connection = new Connection(end_point);
            lock (_connections)
                _connections.Add(connection);
            return connection;
        }

        public static IEvent CreateDigiEvent()
        {
            return new DigiEvent();
        }

        /// <summary>Delivers the event to every connected end point (the receiver only, when one is named) that subscribed to it.</summary>
        public static void FireEvent(IEvent evt)
        {
            var digi_event = (DigiEvent)evt;
            List<IEventEndPoint> targets;
            lock (_connections)
                targets = _connections.Where(x => x.Subscriptions.Any(s => s.Matches(digi_event))
                                                  && (string.IsNullOrEmpty(evt.Receiver) || x.EndPoint.EventEndPointName == evt.Receiver))
                                      .Select(x => x.EndPoint).ToList();

            foreach (var end_point in targets)
                if (end_point.OnAcceptEvent(evt))
                    end_point.OnEvent(evt);
        }
    }
}
