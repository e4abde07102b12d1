/*
 * BinaryWriter whose short, int and long overloads byte-swap through IPAddress.HostToNetworkOrder
 * before writing. All other overloads keep BinaryWriter's little-endian layout, and strings are
 * written as ASCII.
 */
using System;
using System.IO;
using System.Text;

namespace Talrotro.Util.Api
{
    /// <summary>
    /// A BinaryWriter that writes numbers in network (big-endian) byte order.
    /// </summary>
    public class NetworkOrderWriter : BinaryWriter
    {
        public NetworkOrderWriter(Stream output) : base(output, Encoding.ASCII)
        {
        }

        public override void Write(short value)
        {
            // Example: on a little-endian host, short 0x0102 is written as bytes 01 then 02.
            base.Write(System.Net.IPAddress.HostToNetworkOrder(value));
        }

        public override void Write(int value)
        {
            base.Write(System.Net.IPAddress.HostToNetworkOrder(value));
        }

        public override void Write(long value)
        {
            base.Write(System.Net.IPAddress.HostToNetworkOrder(value));
        }
    }
}
