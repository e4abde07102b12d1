/*
 * Defines the messaging model. A Message pairs a MessageHeader with a Hash of string pairs, and
 * both serialize under short data-contract names. Headers come from static factory methods or from
 * deserialization; the factories stamp a UTC creation time, a random number and a MessageID built
 * from both, and equality of messages and headers rests on that ID alone. Enum and time members
 * are not serialized directly: they are copied into short and string fields just before
 * serialization and restored, with the ID, just after deserialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Talrotro.Util.Messaging
{
    /// <summary>
    /// Serializes one element per entry, with short key and value element names and no XML
    /// namespace.
    /// </summary>
    [CollectionDataContract(Name = "hash_", ItemName = "i_", KeyName = "k_",
                            ValueName = "v_", Namespace = "")]
    public class Hash : Dictionary<string, string>
    {
        public Hash()
            : base() { }

        public Hash(IDictionary<string, string> newVal)
            : base(newVal) { }
    }

    [DataContract(Name = "messageHash_", Namespace = "")]
    public class Message
    {
        [DataMember(Name = "hdr_", Order = 1)]
        public MessageHeader Header
        {
            get;
            set;
        }

        [DataMember(Name = "hash_", Order = 2)]
        public Hash Content
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only lookup into Content: it returns null when Content is null, and a missing key
        /// throws KeyNotFoundException, as the Dictionary indexer does.
        /// </summary>
        public object this[string key]
        {
            get
            {
                if (Content != null)
                {
                    return Content[key];
                }
                return null;
            }
        }

        /// <summary>
        /// Two messages are equal when their headers share a MessageID, whatever their content;
        /// GetHashCode follows the same rule, so the two stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Because this is a reference type, need to make sure it's not a reference to this.
            if (obj == (object)this)
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
                return false;

            Message m = (Message)obj;
            return Header.Equals(m.Header);
        }

        public override int GetHashCode()
        {
            return Header.GetHashCode();
        }

        /// <summary>
        /// Stores the text as the only entry of the hash, under a fixed key.
        /// </summary>
        public static Message CreateOnewayMessage(string messageContent, bool isApplicationMessage)
        {
            return new Message()
            {
                Content = new Hash(new Dictionary<string, string>
                            {
                                {"", messageContent}
                            }),
                Header = MessageHeader.CreateOnewayHeader(isApplicationMessage)
            };
        }

        /// <summary>
        /// The dictionary is copied, so later changes to messageContent do not reach the message.
        /// </summary>
        public static Message CreateOnewayMessage(IDictionary<string, string> messageContent, bool isApplicationMessage)
        {
            return new Message()
                        {
                            Content = new Hash(new Dictionary<string, string>(messageContent)),
                            Header = MessageHeader.CreateOnewayHeader(isApplicationMessage)
                        };
        }

        public static Message CreateRequestMessage(IDictionary<string, string> messageContent, bool isApplicationMessage)
        {
            return new Message()
            {
                Content = new Hash(new Dictionary<string, string>(messageContent)),
                Header = MessageHeader.CreateRequestHeader(isApplicationMessage)
            };
        }

        public static Message CreateResponseMessage(IDictionary<string, string> messageContent, MessageHeader header)
        {
            return new Message()
            {
                Content = new Hash(new Dictionary<string, string>(messageContent)),
                Header = MessageHeader.CreateResponseHeader(header)
            };
        }
    }
    [DataContract(Name = "hdr_", Namespace = "")]
    public class MessageHeader
    {
        public enum MessageDomain : short
        {
            Unknown = 0,
            Application = 1,
            Infrastructure = 2
        }

        public enum MessagePacketType : short
        {
            Oneway = 0,
            Request = 1,
            Response = 2,
            Event = 4
        }

        public enum MessageContentType : short
        {
            Text = 0,
            Hash = 1
        }
        /// <summary>
        /// Custom format for created: 'T' is literal, and FFF writes up to three fraction digits
        /// and drops trailing zeros.
        /// </summary>
        private const string Iso8601DateFormatString = "yyyy-MM-ddTHH:mm:ss.FFF";
        private static readonly int DefaultVersion = 1;

        public static readonly int MESSAGE_ENCODING_JSON = 5386;
        public static readonly int MESSAGE_ENCODING_XML = 5387;

        /// <summary>
        /// Correlator for headers built without one; the request and one-way factories always use
        /// it.
        /// </summary>
        public static readonly int INVALID_CORRELATOR_VALUE = -1;

        [DataMember(Name = "v_", Order = 1)]
        public int version;

        [DataMember(Name = "d_", Order = 4)]
        private short domainForSerialization;

        [DataMember(Name = "pk_", Order = 5)]
        private short packetTypeForSerialization;

        [DataMember(Name = "ct_", Order = 6)]
        private short contentTypeForSerialization;

        private static System.Random rGen = new System.Random();

        private MessageHeader()
        {
        }

        /// <summary>
        /// Stamps version, domain, packet and content type and the UTC creation time, draws rand,
        /// and derives MessageID from the time and rand.
        /// </summary>
        private MessageHeader(MessageDomain messageDomain, MessagePacketType pType, MessageContentType cType)
        {
            version = DefaultVersion;
            domain = messageDomain;
            packetType = pType;
            contentType = cType;
            created = System.DateTime.Now.ToUniversalTime();
            // System.Random is not thread-safe, so calls on this shared instance are locked.
            lock (rGen) { rand = rGen.Next(); }

            correlator = INVALID_CORRELATOR_VALUE;
            MessageID = DeriveUniqueId(created, rand);
        }

        /// <summary>
        /// Same as above, except that the given correlator replaces INVALID_CORRELATOR_VALUE.
        /// </summary>
        private MessageHeader(MessageDomain messageDomain, MessagePacketType pType, MessageContentType cType, long corr)
        {
            version = DefaultVersion;
            domain = messageDomain;
            packetType = pType;
            contentType = cType;
            created = System.DateTime.Now.ToUniversalTime();
            lock (rGen) { rand = rGen.Next(); }

            correlator = corr;
            MessageID = DeriveUniqueId(created, rand);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Because this is a reference type, need to make sure it's not a reference to this.
            if (obj == (object)this)
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
                return false;

            MessageHeader h = (MessageHeader)obj;
            return MessageID == h.MessageID;
        }

        public override int GetHashCode()
        {
            return MessageID.GetHashCode();
        }

        /// <summary>
        /// Serialized text form of created; it is set only in OnSerializing, so it stays null on a
        /// header that has never been serialized.
        /// </summary>
        [DataMember(Name = "c_", Order = 2)]
        public string createdForSerialization
        {
            get;
            private set;
        }

        public System.DateTime created
        {
            get;
            private set;
        }

        [DataMember(Name = "r_", Order = 3)]
        public int rand
        {
            get;
            private set;
        }

        public MessageDomain domain
        {
            get;
            private set;
        }

        public MessagePacketType packetType
        {
            get;
            private set;
        }

        public MessageContentType contentType
        {
            get;
            private set;
        }

        [DataMember(Name = "co_", Order = 7)]
        public long correlator
        {
            get;
            private set;
        }

        /// <summary>
        /// topic is the only header property with a public setter; topic and sender start as empty
        /// strings, not null.
        /// </summary>
        private string _topic = string.Empty;
        [DataMember(Name = "t_", Order = 8)]
        public string topic
        {
            get { return _topic; }
            set { _topic = value; }
        }

        private string _sender = string.Empty;
        [DataMember(Name = "s_", Order = 9)]
        public string sender
        {
            get { return _sender; }
            private set { _sender = value; }
        }

        [DataMember(Name = "l_", Order = 10)]
        public int ttl
        {
            get;
            private set;
        }

        /// <summary>
        /// Not serialized; it is rebuilt from created and rand after deserialization.
        /// </summary>
        public string MessageID
        {
            get;
            private set;
        }

        /// <summary>
        /// Joins rand and the formatted time with a question mark: rand 42 gives "42?" followed by
        /// the time text. Two headers created in the same millisecond with the same rand get the
        /// same ID.
        /// </summary>
        private static string DeriveUniqueId(System.DateTime dt, int rnd)
        {
            return
                string.Format(
                    "{0}?{1}", rnd, dt.ToString(Iso8601DateFormatString));
        }

        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            createdForSerialization = created.ToString(Iso8601DateFormatString);
            domainForSerialization = (short)domain;
            contentTypeForSerialization = (short)contentType;
            packetTypeForSerialization = (short)packetType;
        }

        /// <summary>
        /// Restores the enum and time members from their serialized fields, then rebuilds MessageID
        /// from the parsed time and rand.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            created = System.DateTime.Parse(createdForSerialization);
            domain = (MessageDomain)domainForSerialization;
            contentType = (MessageContentType)contentTypeForSerialization;
            packetType = (MessagePacketType)packetTypeForSerialization;

            MessageID = DeriveUniqueId(created, rand);
        }

        public static MessageHeader CreateRequestHeader(bool isApplication)
        {
            return new MessageHeader(isApplication ? MessageDomain.Application : MessageDomain.Infrastructure,
                             MessagePacketType.Request, MessageContentType.Hash);
        }

        /// <summary>
        /// Changes the passed header in place to Response and returns that same object, so the
        /// request is altered too, and request and response share one MessageID and compare equal.
        /// </summary>
        public static MessageHeader CreateResponseHeader(MessageHeader requestHeader)
        {
            requestHeader.packetType = MessagePacketType.Response;
            return requestHeader;
        }

        public static MessageHeader CreateOnewayHeader(bool isApplication)
        {
            return new MessageHeader(isApplication ? MessageDomain.Application : MessageDomain.Infrastructure,
                             MessagePacketType.Oneway, MessageContentType.Hash);
        }
    }
}
