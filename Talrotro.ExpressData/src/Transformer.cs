namespace Talrotro.ExpressData
{
	using NLog;
	using System;
	using System.Xml;
	using System.Xml.Xsl;
	using System.Text;
	using System.IO;
	using System.Xml.XPath;

	public class Transformer
	{
		/// <summary>
		/// The same value as SOURCE_ME; this pair of constants are separate names for one string.
		/// </summary>
		private const string SOURCE_ME = "ClientRT.Transformer";
		private const string CONFIG_SECTION = "ClientRT.Transformer";

		public Transformer() {}

		public static XmlReader TransformToXmlReader(string szInputXml, XslCompiledTransform xslt, string[,] param ) {
			// The input's character count is only the starting capacity of the output buffer; the
			// stream grows past it as needed.
			return TransformToXmlReader(XmlReader.Create(new StringReader(szInputXml)), szInputXml.Length, xslt, param);
		}

		public static string Transform(string szInputXml, string xslPath, string[,] param )
		{
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(szInputXml);
            return Transform(doc, xslPath, param);
		}

		public static string Transform(string szInputXml, XslCompiledTransform xslt, string[,] param)
		{
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(szInputXml);
            return TransformToString(doc, xslt, param);
		}

		/// <summary>
		/// Each node must carry "name" and "file" attributes; a missing one makes the Attributes
		/// lookup null and throws.
		/// </summary>
		public static string Transform(XmlDocument doc, string xslPath, XmlNodeList paramList)
		{
			int paramCount = 0;
			string[,] param = new string[paramList.Count, 2];

			foreach (XmlNode paramsNode in paramList)
			{
				param[paramCount  ,0] = paramsNode.Attributes["name"].Value;
				// The post-increment sits on the second write so both columns of a row share the
				// same index.
				param[paramCount++,1]  = paramsNode.Attributes["file"].Value;
			}

			return Transform(doc, xslPath, param);
		}

		public static string Transform(XmlDocument doc, string xslPath, string[,] param)
		{
			XslCompiledTransform transform = new XslCompiledTransform();
			transform.Load(xslPath);
			return TransformToString(doc, transform, param);
		}

		/// <summary>
		/// Transform the XML data in the reader using the given XSLT and return the result as an XmlReader.
		/// </summary>
		/// <param name="reader">An XmlReader holding the XML input.</param>
		/// <param name="length">The initial capacity of the output buffer.</param>
		/// <param name="xslt">The XSLT used to translate the XML input.</param>
		/// <param name="param">A 2-dimensional array of strings, name-file pairs. Each file is loaded as an XML document and passed as the named parameter.</param>
		public static XmlReader TransformToXmlReader(XmlReader reader, int length, XslCompiledTransform xslt, string[,] param)
		{
			return StreamToXmlReader(TransformToStream(reader, length, xslt, param));
		}

		/// <summary>
		/// Transform the XML data in the reader using the given XSLT.
		/// </summary>
		/// <param name="reader">An XmlReader holding the XML input.</param>
		/// <param name="length">The initial capacity of the output buffer.</param>
		/// <param name="xslt">The XSLT used to translate the input.</param>
		/// <param name="param">A 2-dimensional array of strings, name-file pairs. Each file is loaded as an XML document and passed as the named parameter.</param>
		/// <returns>A stream positioned at the start of the output.</returns>
		public static Stream TransformToStream(XmlReader reader, int length, XslCompiledTransform xslt, string[,] param)
		{
			// variables for the diagnostic timeing
			try
			{
				// A failure anywhere below, including a parameter file that will not load, is
				// caught and yields the "<R/>" fallback.
				XsltArgumentList argList = new XsltArgumentList();

				// walk the params, they are name-file pairs; each file is
				// loaded as a document and passed as a node set
				for (int i = (param.Length / 2) - 1; i >= 0; i--)
				{
					// DTDs are refused in parameter files, so a file with a DOCTYPE fails and
					// sends the whole call to the fallback result.
					XPathDocument paramDoc = new XPathDocument(new XmlTextReader(param[i, 1]) { DtdProcessing = DtdProcessing.Prohibit });
					// Selecting "/" passes the parameter as a node set rooted at the document
					// node, so the stylesheet addresses it from its root.
					XPathNodeIterator paramNode = paramDoc.CreateNavigator().Select("/");

					argList.AddParam(param[i, 0], "", paramNode);
				}

				// Open a stream, run the transform, seek to the beginning
				MemoryStream stm = new MemoryStream(length);
				DateTime dt = DateTime.Now;
				// The transform writes into the stream and leaves the position at the end; the
				// seek below is needed or every reader sees no data.
				xslt.Transform(reader, argList, stm);
				
				stm.Seek(0, SeekOrigin.Begin);
				TimeSpan t = DateTime.Now - dt;

				
				// this needs to be done before we do anything else
				stm.Seek(0, SeekOrigin.Begin);

				// Return the stream
				return stm;
			}
			catch
			{
			}

			// if the transform failed return an empty result
			return new MemoryStream(Encoding.UTF8.GetBytes("<R/>"));

		}

		/// <summary>
		/// Read the stream and return the data as a string.
		/// </summary>		
		/// <param name="stream">The stream.</param>
		/// <returns>The text of the stream.</returns>
		public static string StreamToString(Stream stream)
		{
			// Reads from the current position, so the stream must already be rewound, as
			// TransformToStream leaves it.
			return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
		}


		/// <summary>
		/// Convert the input stream into a XmlReader and then return the reader.
		/// </summary>		
		/// <param name="stream">The stream.</param>
		/// <returns>The reader.</returns>
		public static XmlReader StreamToXmlReader(Stream stream)
		{
 			return XmlReader.Create(new StreamReader(stream,Encoding.UTF8));
		}

		/// <summary>
		/// Load the input stream into an XPathDocument and return its navigator.
		/// </summary>		
		/// <param name="stream">The stream.</param>
		/// <returns>The navigator.</returns>
		public static XPathNavigator StreamToNavigator(Stream stream)
		{
			// XPathDocument loads the whole stream at once, so the result can be navigated freely,
			// unlike the forward-only XmlReader.
			return new XPathDocument(stream).CreateNavigator(); 
		}


		public static string TransformToString(XmlDocument doc, XslCompiledTransform xslt, string[,] param)
		{
			return StreamToString(TransformToStream(doc, xslt, param));
		}


		public static XmlReader TransformToXmlReader(XmlDocument doc, XslCompiledTransform xslt, string[,] param)
		{
			return StreamToXmlReader(TransformToStream(doc, xslt, param));
		}


		public static XPathNavigator TransformToNavigator(XmlDocument doc, XslCompiledTransform xslt, string[,] param)
		{
			return StreamToNavigator(TransformToStream(doc, xslt, param));
		}



		/// <summary>
		/// The output buffer starts at the input document's text length; for example a
		/// 10,000-character document gets a 10,000-byte initial buffer.
		/// </summary>
		public static Stream TransformToStream(XmlDocument doc, XslCompiledTransform xslt, string[,] param)
		{
			// variables for the diagnostic timeing
			try
			{
				XsltArgumentList argList = new XsltArgumentList();

				// walk the params, they are name-file pairs; each file is
				// loaded as a document and passed as a node set
				for (int i = (param.Length / 2) - 1; i >= 0; i--)
				{
					XPathDocument paramDoc = new XPathDocument(new XmlTextReader(param[i, 1]) { DtdProcessing = DtdProcessing.Prohibit });
					XPathNodeIterator paramNode = paramDoc.CreateNavigator().Select("/");

					argList.AddParam(param[i, 0], "", paramNode);
				}

				// Open a stream, run the transform, seek to the beginning
				MemoryStream stm = new MemoryStream(doc.OuterXml.Length);
				DateTime dt = DateTime.Now;
				xslt.Transform(doc, argList, stm);
				
				stm.Seek(0, SeekOrigin.Begin);
				// this needs to be done before we do anything else
				stm.Seek(0, SeekOrigin.Begin);
				TimeSpan t = DateTime.Now - dt;

				// Return the stream
				return stm;
			}
			catch
			{
			}

			// if the transform failed return an empty result
			return new MemoryStream(Encoding.UTF8.GetBytes("<R/>"));
		} 
	} 
}
