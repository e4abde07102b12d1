/*
 * Encodes objects to bytes and decodes them back with a data-contract serializer held by the
 * generic base class; one subclass supplies JSON and the other XML. Each subclass creates its
 * serializer on the first Encode or Decode and then lets the base class do the stream work.
 */
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;

namespace Talrotro.Util.Messaging
{
    public class MessageSerializer<T> where T : class
    {
        /// <summary>
        /// Null until a subclass's CreateSerializerOnDemand sets it; every base method reads it, so
        /// it must be set before they run.
        /// </summary>
        protected XmlObjectSerializer _serializer;

        protected MessageSerializer()
        {
        }

        /// <summary>
        /// Decodes the UTF-8 bytes of the string; because the byte overload is virtual, the call
        /// goes to the subclass's override.
        /// </summary>
        public virtual T Decode(string input)
        {
            return Decode(Encoding.UTF8.GetBytes(input));
        }

        public virtual T Decode(byte[] input)
        {
            T result = null;
            using (MemoryStream stream = new MemoryStream(input))
            {
                // Returns null when the stream holds an object that is not a T, because of the as
                // cast.
                result = _serializer.ReadObject(stream) as T;
            }

            return result;
        }

        public virtual byte[] Encode(T input)
        {
            byte[] outputBytes;
            using (MemoryStream stream = new MemoryStream())
            {
                _serializer.WriteObject(stream, input);
                outputBytes = stream.ToArray();
            }

            return outputBytes;
        }
    }

    public sealed class MessageSerializerJSON<T> : MessageSerializer<T> where T : class
    {
        public MessageSerializerJSON()
            : base()
        {
        }

        public override T Decode(string input)
        {
            CreateSerializerOnDemand();
            return base.Decode(input);
        }

        public override T Decode(byte[] input)
        {
            CreateSerializerOnDemand();
            return base.Decode(input);
        }

        public override byte[] Encode(T input)
        {
            CreateSerializerOnDemand();
            return base.Encode(input);
        }

        private void CreateSerializerOnDemand()
        {
            if (_serializer == null)
            {
                XmlObjectSerializer newSerializer = new DataContractJsonSerializer(typeof(T));
                // If two threads build a serializer at once, only the first one stored is kept;
                // the other is discarded, and all later calls share the stored one.
                Interlocked.CompareExchange(ref _serializer, newSerializer, null);
            }
        }
    }

    public sealed class MessageSerializerXML<T> : MessageSerializer<T> where T : class
    {
        public MessageSerializerXML()
            : base()
        {
        }

        public override T Decode(byte[] input)
        {
            CreateSerializerOnDemand();
            return base.Decode(input);
        }

        public override T Decode(string input)
        {
            CreateSerializerOnDemand();
            return base.Decode(input);
        }

        public override byte[] Encode(T input)
        {
            CreateSerializerOnDemand();
            return base.Encode(input);
        }

        private void CreateSerializerOnDemand()
        {
            if (_serializer == null)
            {
                // Same on-demand creation as the JSON variant, using DataContractSerializer for
                // XML.
                XmlObjectSerializer newSerializer = new DataContractSerializer(typeof(T));
                Interlocked.CompareExchange(ref _serializer, newSerializer, null);
            }
        }
    }
}
