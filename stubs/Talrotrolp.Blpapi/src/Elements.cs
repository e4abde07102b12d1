// Stands in for the terminal API's (Talrotrolp.Blpapi) message model: names, elements, requests, messages, events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Talrotrolp.Blpapi
{
    public class Name
    {
        private readonly string _text;

        public Name(string text) { _text = text; }

        public override string ToString() { return _text; }
    }

    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message) { }
    }

    /// <summary>A named element: a list of values (simple values or elements) and named sub-elements.</summary>
    public class Element
    {
        private readonly List<object> _values = new List<object>();
        private readonly List<Element> _elements = new List<Element>();
        private readonly ICollection<string> _allowed;

        /// <summary>allowed: the sub-element names a request's schema allows; null allows any (a reply).</summary>
        public Element(string name, ICollection<string> allowed = null)
        {
            Name = new Name(name);
            _allowed = allowed;
        }

        public Name Name { get; private set; }

        public int NumValues { get { return _values.Count; } }

        public object GetValue() { return GetValue(0); }

        public object GetValue(int index)
        {
            if (index >= _values.Count)
                throw new IndexOutOfRangeException("Element " + Name + " has no value " + index);
            return _values[index];
        }

        public void SetValue(object value)
        {
            _values.Clear();
            _values.Add(value);
        }

        public void AppendValue(object value) { _values.Add(value); }

        public bool HasElement(string name) { return _elements.Any(e => e.Name.ToString() == name); }

        /// <summary>A request makes the schema's sub-elements on first use; an unknown name throws.</summary>
        public Element GetElement(string name)
        {
            Element element = _elements.FirstOrDefault(e => e.Name.ToString() == name);
            if (element != null)
                return element;
            if (_allowed == null || !_allowed.Contains(name))
                throw new NotFoundException("Element " + Name + " has no sub-element " + name);
            element = new Element(name);
            _elements.Add(element);
            return element;
        }

        /// <summary>Adds a sub-element (building a reply).</summary>
        public Element Add(string name, params object[] values)
        {
            Element element = new Element(name);
            element._values.AddRange(values);
            _elements.Add(element);
            return element;
        }

        internal void Add(Element element) { _elements.Add(element); }

        /// <summary>The values of a sub-element, none when it is absent.</summary>
        internal IEnumerable<object> ValuesOf(string name)
        {
            Element element = _elements.FirstOrDefault(e => e.Name.ToString() == name);
            return element == null ? Enumerable.Empty<object>() : element._values;
        }

        public override string ToString()
        {
            return Name + " = {" + string.Join(", ", _values.Select(v => Convert.ToString(v)).Concat(_elements.Select(e => e.ToString()))) + "}";
        }
    }

    public class Request
    {
        internal Request(string operation, ICollection<string> schema)
        {
            Operation = operation;
            AsElement = new Element(operation, schema);
        }

        public string Operation { get; private set; }

        public Element AsElement { get; private set; }

        public Element GetElement(string name) { return AsElement.GetElement(name); }

        public void Set(string name, int value) { GetElement(name).SetValue(value); }

        public void Set(string name, string value) { GetElement(name).SetValue(value); }
    }

    public class CorrelationID
    {
        public CorrelationID(object value) { Object = value; }

        public object Object { get; private set; }
    }

    public class Message
    {
        internal Message(string messageType, Element body, CorrelationID correlationId)
        {
            MessageType = new Name(messageType);
            AsElement = body;
            CorrelationID = correlationId;
        }

        public Name MessageType { get; private set; }

        public Element AsElement { get; private set; }

        public CorrelationID CorrelationID { get; private set; }

        public Element GetElement(string name) { return AsElement.GetElement(name); }

        public override string ToString() { return MessageType + ": " + AsElement; }
    }

    public class Event : IEnumerable<Message>
    {
        public enum EventType
        {
            ADMIN = 1, SESSION_STATUS = 2, SUBSCRIPTION_STATUS = 3, REQUEST_STATUS = 4, RESPONSE = 5,
            PARTIAL_RESPONSE = 6, SUBSCRIPTION_DATA = 8, SERVICE_STATUS = 9, TIMEOUT = 10
        }

        private readonly List<Message> _messages;

        internal Event(EventType type, params Message[] messages)
        {
            Type = type;
            _messages = messages.ToList();
        }

        public EventType Type { get; private set; }

        public IEnumerator<Message> GetEnumerator() { return _messages.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
