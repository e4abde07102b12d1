/*
 * Static helpers that evaluate an XPath expression against a navigator, stream or navigable
 * document. They return the string value of the first match, of all matches, or a default.
 */
using System.Xml.XPath;
using System.IO;

namespace Talrotro.Util
{
	/// <summary>
	/// Abstract with a protected constructor so it is not instantiated; all members are static.
	/// </summary>
	public abstract class XPath
	{
		protected XPath() {}

		/// <summary>
		/// Helper function for extracting a string from an xml document.  Throws
		/// an exception if the xpath is not valid for the document.
		/// </summary>
		public static string GetString(XPathNavigator navigator, string sXPath)
		{
			XPathNodeIterator it = navigator.Select(sXPath);

			// Only the first selected node is used, and no match yields null.
			if (it.MoveNext())
			{
				return it.Current.Value;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Helper function for extracting a string array from an xml document.
		/// </summary>
		public static string[] GetStrings(XPathNavigator navigator, string sXPath)
		{
			XPathNodeIterator it = navigator.Select(sXPath);
			// The array is sized from the iterator's Count before moving, so it holds exactly one
			// entry per match and is empty when nothing matches.
			string[] saValues = new string[it.Count];

			int i = 0;
			while (it.MoveNext())
			{
				saValues[i++] = it.Current.Value;
			}
			return saValues;
		}

		public static string[] GetStrings(IXPathNavigable navigable,
			string sXPath)
		{
			return GetStrings(navigable.CreateNavigator(), sXPath);
		}

		public static string GetString(Stream stream,
			string sXPath)
		{
			// The whole stream is parsed into a new document on every call.
			XPathDocument doc = new XPathDocument(stream);
			return GetString(doc.CreateNavigator(), sXPath);
		}

		public static string GetString(
			IXPathNavigable navigable,
			string sXPath)
		{
			return GetString(navigable.CreateNavigator(), sXPath);
		}

		public static string GetOptionalString(
			XPathNavigator navigator,
			string sXPath,
			string sDefaultValue)
		{
			string sValue = GetString(navigator, sXPath);
			
			// Only a missing node gives the default; a node whose value is empty returns the empty
			// string.
			if (null == sValue)
			{
				return sDefaultValue;
			}
			return sValue;
		}

		public static string GetOptionalString(
			IXPathNavigable navigable,
			string sXPath,
			string sDefaultValue)
		{
			return GetOptionalString(navigable.CreateNavigator(), sXPath, sDefaultValue);
		}
	}
}
