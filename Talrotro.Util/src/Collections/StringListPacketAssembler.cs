/*
 * Presents a string list in which one entry, the packet header at packetIndex, is merged with the
 * entries that follow it into a single string. The first capture group of the header regex gives
 * how many underlying entries the packet spans. The merged entry drops the header text, and later
 * indexes shift down, so the list shrinks by that count minus one.
 */
using System;
using System.Text.RegularExpressions;

namespace Talrotro.Util.Collections
{
    public class StringListPacketAssembler : IStringList
    {
        private readonly IStringList underlying;
        private readonly int packetIndex;
        private readonly Regex headerRegex;
        private readonly int packetSize;

        public StringListPacketAssembler(IStringList underlying, int packetIndex, string regexPacketHeader)
        {
            this.underlying = underlying;
            this.packetIndex = packetIndex;
            this.headerRegex = new Regex(regexPacketHeader, RegexOptions.Compiled);
            // The size is read once here, so underlying[packetIndex] must exist at construction.
            this.packetSize = PacketSize(underlying[packetIndex], this.headerRegex);
        }

        public StringListPacketAssembler(IStringList underlying, int packetIndex, Regex regexPacketHeader)
        {
            this.underlying = underlying;
            this.packetIndex = packetIndex;
            this.headerRegex = regexPacketHeader;
            this.packetSize = PacketSize(underlying[packetIndex], this.headerRegex);
        }

        public int Count
        {
            // Example: 5 underlying entries and a packet of 3 give Count 3.
            get { return underlying.Count - (packetSize - 1); }
        }

        public string this[int index]
        {
            get
            {
                if (index < packetIndex)
                {
                    return underlying[index];
                }
                else if (index == packetIndex)
                {
                    // Continuing the example with packetIndex 1, index 1 returns the header entry
                    // with the regex matches removed, followed by entries 2 and 3; index 2 then
                    // reads underlying[4].
                    string result = TrimPacketHeader(underlying[index], headerRegex);
                    for (int i = 1; i < packetSize; ++i)
                    {
                        result += underlying[index + i];
                    }
                    return result;
                }
                else
                {
                    return underlying[index + (packetSize - 1)];
                }
            }
        }

        private static int PacketSize(string s, Regex r)
        {
            if (s != null && s.Length > 0)
            {
                Match m = r.Match(s);
                if (m.Success)
                {
                    // Group 1 must hold an integer, otherwise int.Parse throws FormatException.
                    return int.Parse(m.Groups[1].Value);
                }
            }
            // An empty or non-matching entry means a packet of one, so the list reads through
            // unchanged.
            return 1;
        }

        private static string TrimPacketHeader(string s, Regex r)
        {
            if (s == null || s.Length == 0)
            {
                return s;
            }
            // Replace removes every match in the entry, not only the first.
            return r.Replace(s, string.Empty);
        }
    }
}
