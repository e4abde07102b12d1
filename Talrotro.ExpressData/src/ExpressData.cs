/*
 * Loads a report description from a file path or a stream and builds two matching reports from its
 * Layout panel: one with formulas and one with styles. DropDataStream does the work. It reads the
 * raw text, substitutes the placeholders of Parameter elements marked scanForPlaceHolders, and
 * parses the result. It then gives each DataTableView under Layout a running id, keeps a navigator
 * over that document in TopNavigator, and returns the output of an embedded XSLT.
 * ToIReportDataAndStyle reads TableViewsNavigator first because that read is what sets
 * TopNavigator. Each read of DropDataStream repeats the whole chain from the source.
 */
using Talrotro.Util.Report;
using NLog;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Reflection;

namespace Talrotro.ExpressData
{
    public class ExpressData
    {
        /// <summary>
        /// Navigator over the placeholder-expanded input with ids added, not over the XSLT output;
        /// it stays null until DropDataStream has run.
        /// </summary>
        private XPathNavigator TopNavigator;
        private const string EXPRESS_DATA = "BBExpressData";
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        private string _filePath;
        private Stream _stream;

        /// <summary>
        /// A null path throws ArgumentNullException before any file access; otherwise a fresh
        /// instance does the conversion.
        /// </summary>
        public static void XmlFileToIReportDataAndStyle(string filePath, out IReportData formula, out IReportData style)
        {
            if (null == filePath)
            {
                throw new ArgumentNullException();
            }
            new ExpressData(filePath).ToIReportDataAndStyle(out formula, out style);
        }

        /// <summary>
        /// The size comes from the formula report alone; the style report is built and then
        /// discarded.
        /// </summary>
        public static Size CalculateReportSizeFromXmlFile(string filePath)
        {
            IReportData formula;
            IReportData style;
            XmlFileToIReportDataAndStyle(filePath, out formula, out style);
            return new Size(formula.Columns, formula.Rows);
        }

        /// <summary>
        /// Runs the full parse, transform and build path once on an embedded sample document and
        /// throws the results away.
        /// </summary>
        public static void PrimeJITCompiler()
        {
            IReportData formula;
            IReportData style;
            new ExpressData(Util.EmbeddedResource.Open(typeof(ExpressData).Assembly, "Talrotro.ExpressData.XML.priming.xml")).ToIReportDataAndStyle(out formula, out style);
        }

        public ExpressData(string filePath)
        {
            _filePath = filePath;
            // For example, a path given with surrounding quotes, "report.xml", becomes report.xml;
            // every quote character is removed, not only the outer ones.
            RemoveQuotesFromPath();
        }

        public ExpressData(Stream stream)
        {
            // RawDropData reads this stream to its end inside a using block, and disposing the
            // StreamReader closes the stream, so an instance built this way can be converted once.
            _stream = stream;
        }

        private void ToIReportDataAndStyle(out IReportData formula, out IReportData style)
        {
            // This read must come before the next line: it runs DropDataStream, which assigns
            // TopNavigator.
            XPathNavigator tableViewNav = TableViewsNavigator;

            XPathNavigator layoutPanelsNav = TopNavigator.SelectSingleNode("/*/Layout/*");
            // The value stays 0 when the attribute is absent, empty or not an integer, and also
            // when reading it throws, because the catch below swallows any exception.
            int defaultDragAndDropRows = 0;
            try
            {
                var layoutNode = TopNavigator.SelectSingleNode("/*/Layout");
                if (null != layoutNode)
                {
                    var maxDragFormulaRowsText = layoutNode.GetAttribute("MaxDragFormulaRows", "");
                    if (!string.IsNullOrEmpty(maxDragFormulaRowsText))
                    {
                        if (!int.TryParse(maxDragFormulaRowsText, out defaultDragAndDropRows))
                        {
                            defaultDragAndDropRows = 0;
                        }
                    }
                }
            }
            catch { };

            // The error text quotes at most the first 80 characters of the document's outer XML.
            if (null == layoutPanelsNav)
            {
                //no data
                int len = Math.Min(TopNavigator.OuterXml.Length, 80);
                throw new XmlSchemaException($"Missing top-level Layout panel. ({TopNavigator.OuterXml.Substring(0, len)})");
            }
            //The view navigator is the topmost navigator - we step just past it into its first child
            tableViewNav.MoveToFirstChild();
            {
                // The formula report gets clones, so it cannot move these navigators. The style
                // report then starts from the same Layout panel and the same first child of the
                // transformed document.
                IReportData formulaReport = UtilReportData<ReportDataTransposableExpressData>.Xml2IReportData(layoutPanelsNav.Clone(), tableViewNav.Clone(), defaultDragAndDropRows);
                tableViewNav.MoveToRoot();
                tableViewNav.MoveToFirstChild(); //Actually this is the node type I always thought of as the root
                IReportData styleReport = UtilReportData<ReportDataExpressDataStyle>.Xml2IReportData(layoutPanelsNav, tableViewNav, defaultDragAndDropRows);
                // Through the gate, every style cell reads as an int (0 for non-int values), and
                // (-1,-1) reads as Dynamic.
                IReportData gatedStyle = new ReportDataExpressDataStyleGate(styleReport);
                formula = formulaReport; style = gatedStyle;
            }
        }

        private XmlReader TableViewsXmlReader
        {
            get
            {
                return Transformer.StreamToXmlReader(DropDataStream);
            }
        }

        private XPathNavigator TableViewsNavigator
        {
            get
            {
                return Transformer.StreamToNavigator(DropDataStream);
            }
        }

        /// <summary>
        /// Every read re-reads the source, rebuilds TopNavigator and renumbers the ids, so the
        /// result is not cached.
        /// </summary>
        private Stream DropDataStream
        {
            get
            {
                var tableViews = ExpandedDropData;
                try
                {
                    int upper = (tableViews.Length < 1024) ? tableViews.Length : 1024;
                    tableViews.Replace("xmlns=", "xmlnx=", 0, upper);
                }
                catch { }
                // The stylesheet is loaded from the assembly's embedded resources on each read.
                XslCompiledTransform script = Util.EmbeddedResource.LoadXslt(typeof(ExpressData).Assembly, "Talrotro.ExpressData.XML.FromExpressToDataSet.xslt");
                StringReader reader = new StringReader(tableViews.ToString());
                XmlDocument xmlDoc = new XmlDocument();
                try
                {
                    xmlDoc.Load(reader);
                }
                catch (XmlException e)
                {
                    int len = Math.Min(tableViews.Length, 80);
                    string message = $"{e.Message}  Invalid XML ({tableViews.ToString().Substring(0, len)}...).";
                    LOGGER.ErrorException(message, e);
                    throw;
                }

                TopNavigator = xmlDoc.CreateNavigator();
                // Each DataTableView anywhere under Layout gets id 1, 2, 3 and so on in document
                // order, because i is incremented before use. These ids are written into xmlDoc
                // before the transform, so the XSLT can read them.
                XPathNodeIterator nodes = TopNavigator.Select("/*/Layout//DataTableView");
                int i = 0;
                while (nodes.MoveNext())
                {
                    var Nav = nodes.Current;
                    Nav.CreateAttribute("", "id", "", (i = i + 1).ToString());
                }
                // The transform is run with an empty parameter array.
                return Transformer.TransformToStream(xmlDoc, script, new string[0, 0]);
            }
        }

        private void RemoveQuotesFromPath()
        {
            _filePath = _filePath.Replace("\"", "");
        }

        private StringBuilder RawDropData
        {
            get
            {
                try
                {
                    // A stream given to the constructor takes precedence; the file path is used
                    // only when there is no stream.
                    using (StreamReader sr = (_stream == null) ? new StreamReader(_filePath) : new StreamReader(_stream))
                    {
                        return new StringBuilder(sr.ReadToEnd());
                    }
                }
                catch (Exception e)
                {
                    string message = $"Failed to open Drag and Drop file ({_filePath}).";
                    LOGGER.ErrorException(message, e);
                    throw;
                }
            }
        }

        private StringBuilder ExpandedDropData
        {
            get
            {
                try
                {
                    StringBuilder sb = RawDropData;

                    using (XmlReader xmlReader = XmlReader.Create(new StringReader(sb.ToString())))
                    {
                        xmlReader.MoveToContent();
                        // Only Parameter elements that are siblings of the first one found are
                        // visited. If there is none, the loop body runs once and changes nothing.
                        xmlReader.ReadToDescendant("Parameter");
                        do
                        {
                            // ReadContentAsBoolean accepts XML booleans such as "true" or "1"; a
                            // value it cannot read throws, and that exception is logged and
                            // rethrown below. Replacements are applied in document order, so a
                            // later parameter works on text already changed by earlier ones.
                            if (xmlReader.MoveToAttribute("scanForPlaceHolders") && xmlReader.ReadContentAsBoolean())
                            {
                                var name = xmlReader.GetAttribute("name");
                                var value = xmlReader.GetAttribute("value");
                                // Replaces every "{name}" placeholder in the whole text with the
                                // parameter's value (escaped for XML), before the text is parsed.
                                sb.Replace("{" + name + "}", System.Security.SecurityElement.Escape(value));
                            }
                        }
                        while (xmlReader.ReadToNextSibling("Parameter"));
                    }
                    return sb;
                }
                catch (Exception e)
                {
                    string message = $"Failed to open Drag and Drop file ({_filePath}).";
                    LOGGER.ErrorException(message, e);
                    throw;
                }
            }
        }
    }
}
