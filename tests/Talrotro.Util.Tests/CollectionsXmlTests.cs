/*
 * Tests key/value readers, string-list views and the XPath and XmlUtility helpers. ReadAll drains
 * any IKeyValueReader into "key=value" strings, so parse errors surface as exceptions during
 * iteration.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Talrotro.Util.Collections;
using Xunit;

namespace Talrotro.Util.Tests
{
    // Key/value and string-list readers, XPath and XmlUtility.
    public class CollectionsXmlTests
    {
        private static List<string> ReadAll(IKeyValueReader reader)
        {
            var pairs = new List<string>();
            while (reader.MoveNext()) pairs.Add(reader.Current.Key + "=" + reader.Current.Value);
            return pairs;
        }

        [Fact]
        public void NamedParamsReader_ReadsPairsAndNameValueLines()
        {
            // The inputs are "k=v;" pairs on one line, a blank entry, and a names line ("a, b\nc",
            // split at commas and newlines) paired with the next line's values. The trim wrapper
            // turns " tip = " into "tip=".
            var sets = new StringListAdapter("foo=bar;tap=tip;", "", "a, b\nc", "1,2, 3", " tip = ");
            Assert.Equal(new[] { "foo=bar", "tap=tip", "a=1", "b=2", "c=3", "tip=" }, ReadAll(new KeyValueReaderTrim(new NamedParamsReader(sets))));

            // A names line with no values line, a value count that doesn't match, and a second "="
            // in a pair all throw.
            Assert.Throws<KeyValueReaderException>(() => ReadAll(new NamedParamsReader(new StringListAdapter("a;b"))));
            Assert.Throws<KeyValueReaderException>(() => ReadAll(new NamedParamsReader(new StringListAdapter("a;b", "1"))));
            Assert.Throws<KeyValueReaderException>(() => ReadAll(new KeyEqualsValueReader("a=b=c")));
        }

        [Fact]
        public void StringLists_ViewAndAssembleLines()
        {
            IStringList lines = new StringListArray(new object[] { "head", "#3#ab", "cd", "ef", "tail" });
            // The "#3#" header at index 1 says the packet spans three lines. They are joined into
            // "abcdef" with the header removed, which shrinks the list from five items to three.
            var packet = new StringListPacketAssembler(lines, 1, @"^#(\d+)#");
            Assert.Equal(new[] { "head", "abcdef", "tail" }, new[] { packet[0], packet[1], packet[2] });
            Assert.Equal(3, packet.Count);

            // Dropping "head", then "cd" by its new index 1, and joining with ["z", "y"] gives
            // five items. Find returns the index, or null when the item is absent.
            IStringList view = new StringListJoin(new StringListExclude(new StringListSubset(lines, 1), 1), new StringListReplace(new StringListAdapter("x", "y"), 0, "z"));
            Assert.True(StringListAdapter.AreEqual(new StringListAdapter("#3#ab", "ef", "tail", "z", "y"), view));
            Assert.Equal(3, StringListAdapter.Find(view, "z"));
            Assert.Null(StringListAdapter.Find(view, "x"));

            // Pads the one-item list to three entries with "?".
            var safe = new StringListSafe(new StringListAdapter("a"), 3, "?");
            Assert.Equal(new[] { "a", "?", "?" }, new[] { safe[0], safe[1], safe[2] });
        }

        [Fact]
        public void XPathAndXmlUtility_ReadAndEscape()
        {
            // All five XML special characters are escaped, and the attribute reads back as the
            // original text once parsed.
            string name = new XmlUtility().FixIllegalCharacters("A&B <\"x\"> 'y'");
            Assert.Equal("A&amp;B &lt;&quot;x&quot;&gt; &apos;y&apos;", name);
            var xml = "<fields><field id='1' name='" + name + "'/><field id='2'>PX_LAST</field></fields>";

            var doc = new XPathDocument(new StringReader(xml));
            Assert.Equal("A&B <\"x\"> 'y'", XPath.GetString(doc, "/fields/field[@id='1']/@name"));
            Assert.Equal(new[] { "1", "2" }, XPath.GetStrings(doc, "//field/@id"));
            Assert.Null(XPath.GetString(doc, "//missing"));
            Assert.Equal("none", XPath.GetOptionalString(doc, "//missing", "none"));
            Assert.Equal("PX_LAST", XPath.GetString(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "//field[@id=2]"));
            Assert.Throws<XPathException>(() => XPath.GetString(doc, "//field["));
        }
    }
}
