using System.IO.Packaging;
using System.Windows;
using System.Windows.Media.Animation;
using WpfRichText.Ex.XamlToHtmlParser;

namespace WpfRichText.Ex.XamlToHtmlParser
{
    /// <summary>
    /// Kinds of token the HTML scanner returns; EOF ends reading, so loops stop on it.
    /// </summary>
    internal enum HtmlTokenType
    {
        OpeningTagStart,	// "<"
        ClosingTagStart,	// "</"
        TagEnd,			// ">"
        EmptyTagEnd,	// "/>"
        EqualSign,		// "="
        Name,			// sequence of name characters, tag names or attributes
        Atom,			// unquoted attribute value
        Text,			// arbitrary text content between xml tags
        Comment,		// comment
        EOF				// end of document reached
    }
}
