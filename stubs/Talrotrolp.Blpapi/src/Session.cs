// Stands in for the terminal API's (Talrotrolp.Blpapi) session: it serves the chart service //blp/gexcelsv (and no
// other service) from the chart store, queuing each answer as an event that NextEvent hands out in order.
using System;
using System.Collections.Generic;

namespace Talrotrolp.Blpapi
{
    public class SessionOptions
    {
    }

    public class Service
    {
        private readonly Dictionary<string, string[]> _operations;

        internal Service(string name, Dictionary<string, string[]> operations)
        {
            Name = name;
            _operations = operations;
        }

        public string Name { get; private set; }

        public Request CreateRequest(string operation)
        {
            string[] schema;
            if (!_operations.TryGetValue(operation, out schema))
                throw new NotFoundException("Service " + Name + " has no operation " + operation);
            return new Request(operation, schema);
        }
    }

    public class Session
    {
        public enum StopOption { SYNC, ASYNC }

        private readonly Queue<Event> _events = new Queue<Event>();
        private readonly Dictionary<string, Service> _open = new Dictionary<string, Service>();
        private bool _started;

        public Session(SessionOptions options)
        {
        }

        public bool Start()
        {
            _started = true;
            Status(Event.EventType.SESSION_STATUS, "SessionStarted");
            return true;
        }

        /// <summary>Only the chart service is served here.</summary>
        public bool OpenService(string name)
        {
            if (!_started || name != ChartStore.ServiceName)
            {
                Status(Event.EventType.SERVICE_STATUS, "ServiceOpenFailure");
                return false;
            }
            _open[name] = new Service(name, ChartStore.Operations);
            Status(Event.EventType.SERVICE_STATUS, "ServiceOpened");
            return true;
        }

        public Service GetService(string name)
        {
            Service service;
            return _open.TryGetValue(name, out service) ? service : null;
        }

        public CorrelationID SendRequest(Request request, CorrelationID correlationId)
        {
            Element reply;
            try
            {
                reply = ChartStore.Open().Answer(request);
            }
            catch (Exception e)
            {
                reply = new Element("ErrorResponse");
                reply.Add("ErrorCode", e is KeyNotFoundException ? 404 : 500);
                reply.Add("ErrorMessage", e.Message);
            }
            _events.Enqueue(new Event(Event.EventType.RESPONSE, new Message(reply.Name.ToString(), reply, correlationId)));
            return correlationId;
        }

        /// <summary>The next queued event; with none left, a timeout.</summary>
        public Event NextEvent()
        {
            return _events.Count > 0 ? _events.Dequeue() : new Event(Event.EventType.TIMEOUT);
        }

        public void Stop(StopOption option)
        {
            _started = false;
            _open.Clear();
        }

        private void Status(Event.EventType type, string status)
        {
            _events.Enqueue(new Event(type, new Message(status, new Element(status), null)));
        }
    }
}
