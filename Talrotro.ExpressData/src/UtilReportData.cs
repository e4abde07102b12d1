/*
 * Builds a tree of report-data objects from XML layout descriptions. Each element's local name
 * selects a factory delegate held by a per-T singleton. Xml2IReportData first turns every
 * TableView under the view set into a vertical stack of T items keyed by viewRef, because the
 * DataTableView factory looks views up by id. Only then does it build the top pane. The static
 * helpers treat an array of child reports as laid side by side or stacked, summing, maximising or
 * locating a child by column or row offset.
 */
namespace Talrotro.ExpressData {
	using System;
	using System.Collections.Generic;
	using System.Xml.XPath;
	using Talrotro.Util.Report;
	
	/// <summary>
	/// Maps a viewRef string to the vertical stack of T items built for that TableView; filled by
	/// Xml2IReportData and read by the DataTableView factory.
	/// </summary>
	public class DictionaryView<T>: Dictionary<String, ReportDataStackPanelVertical<T>>
	{
		public DictionaryView()
		{
		}
	}

	public class UtilReportData<T> {

		/// <summary>
		/// Element local name to factory pairs, copied into _factories by the constructor; a
		/// duplicate name would make Dictionary.Add throw during type initialization.
		/// </summary>
		private object[,] _pairs = {
		{ "DataTableView", new Factory(delegate(XPathNavigator node, DictionaryView<T> views)
		                               {
		                               	// The id must match a viewRef read earlier, otherwise the
		                               	// dictionary indexer throws KeyNotFoundException.
		                               	return views[node.GetAttribute("id", "")];
		                               }
		                              )
		},
		{ "StackPanel", new Factory(delegate(XPathNavigator node, DictionaryView<T> views) {
		                            	// The comparison is exact and case-sensitive, so a missing
		                            	// attribute (empty string) or "horizontal" gives a
		                            	// vertical panel.
		                            	if (node.GetAttribute("Orientation", "") != Orientation.Horizontal.ToString()) {
		                            		return new ReportDataStackPanelVertical<T>(node, views);
		                            	} else {
		                            		return new ReportDataStackPanelHorizontal<T>(node, views);
		                            	}
		                            }
		                           )
		},
		{ "Grid", new Factory(delegate(XPathNavigator node, DictionaryView<T> views) {
		                      	return new ReportDataGrid<T>(node, views);
		                      }
		                     )
		},
		{ "StackItem", new Factory(delegate(XPathNavigator node, DictionaryView<T> views) {
		                           // StackItem and GridItem both build the same leaf item from the
		                           // node.
		                           return new ReportDataExpressDataItem<T>(node);
		                           }
		                          )
		},
		{ "GridItem", new Factory(delegate(XPathNavigator node, DictionaryView<T> views) {
		                          return new ReportDataExpressDataItem<T>(node);
		                          }
		                         )
		}

		};


		Dictionary<string, Factory> _factories;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		UtilReportData ()
		{
			_factories = new Dictionary<string, Factory>();
			// GetLength(0) is the number of pairs, five here.
			for (int i = 0; i < _pairs.GetLength(0); i++) {
				_factories.Add(_pairs[i,0] as string, _pairs[i, 1] as Factory);
			}
		}
		/// <summary>
		/// Runs once per closed type T, so each T gets its own singleton and factory table.
		/// </summary>
		static UtilReportData() {
			_self = new UtilReportData<T>();
		}

		static UtilReportData<T> _self;
		public static UtilReportData<T> Singleton {
			get {
				return _self;
			}
		}

		private delegate IReportDataExpressData Factory(XPathNavigator node, DictionaryView<T> views);

		public static IReportData Xml2IReportData(XPathNavigator topPane, XPathNavigator viewSet, int maxDragFormulaRows) {
			DictionaryView<T> views = new DictionaryView<T>();
			XPathNodeIterator viewsNode = viewSet.Select("TableView");

			while (viewsNode.MoveNext()) {
				// Cloned so the stored navigator keeps its position after the iterator moves on.
				XPathNavigator viewsClone = viewsNode.Current.Clone();
				string key = viewsClone.GetAttribute("viewRef", "");

				XPathNodeIterator stackNodes = viewsClone.SelectChildren(XPathNodeType.Element);
				IReportDataExpressData[] reports = new IReportDataExpressData[stackNodes.Count];

				int i = 0;
				while (stackNodes.MoveNext()) {
					// T must have a public constructor taking a single XPathNavigator; each
					// element child of the TableView becomes one T.
					reports[i++] = (IReportDataExpressData)typeof(T).GetConstructor(new Type[] {typeof(XPathNavigator)}).Invoke(new Object[] {stackNodes.Current.Clone()});
				}

				// A repeated viewRef replaces the earlier view.
				views[key] = new ReportDataStackPanelVertical<T>(reports);
			}
			
			// The path is absolute, so it is taken from the document root, not relative to
			// topPane.
			XPathNodeIterator paramsNode = topPane.Select("/*/Parameters/Parameter");
			string[,] param = new string[paramsNode.Count, 2];
			
			int pairIndex = 0;
			while (paramsNode.MoveNext()) {
				string name  = paramsNode.Current.GetAttribute("name", "");
				string value = paramsNode.Current.GetAttribute("value", "");
				paramsNode.Current.MoveToAttribute("encloseInQuotes", "");
				bool useQuotes = false;
				// TryParse leaves useQuotes false when the attribute is missing or not a boolean;
				// e.g. encloseInQuotes="true" with value abc stores "abc" including the quotes.
				Boolean.TryParse(paramsNode.Current.Value, out useQuotes);
				value = String.Format(useQuotes ? "\"{0}\"" : "{0}", value);
				
				param[pairIndex,0] = name;
				param[pairIndex++,1] = value;
			}
			
			
			// An unknown top-level element name throws KeyNotFoundException.
			var ret = _self._factories[topPane.LocalName](topPane, views);
			// Parameters are preprocessed only when T is exactly
			// ReportDataTransposableExpressData.
			if (typeof(T) == typeof(ReportDataTransposableExpressData)) {
				UtilParameterReference.ScanAndPreprocess(ret, param, maxDragFormulaRows);
			}
			
			return ret;
		}
		
		public static IReportDataExpressData[] Xml2IReportData(XPathNavigator pane, DictionaryView<T> views) {
			int i = 0;
			XPathNodeIterator stackNodes = pane.SelectChildren(XPathNodeType.Element);
			IReportDataExpressData[] reports = new IReportDataExpressData[stackNodes.Count];
			
			while (stackNodes.MoveNext()) {
				XPathNavigator stackNodeClone = stackNodes.Current.Clone();
				// Each element child is built by the factory for its own local name, in document
				// order.
				reports[i++] = _self._factories[stackNodeClone.LocalName](stackNodeClone, views);
			}
			
			return reports;
		}

		/// <summary>
		/// Width of children placed side by side; an empty array gives 0.
		/// </summary>
		public static int SumColumns(IReportDataExpressData[] reports) {
			int ret = 0;
			foreach (IReportDataExpressData report in reports) {
				ret += report.Columns;
			}
			return ret;
		}

		public static int SumRows(IReportDataExpressData[] reports) {
			int ret = 0;
			foreach (IReportDataExpressData report in reports) {
				ret += report.Rows;
			}
			return ret;
		}

		/// <summary>
		/// Width of children stacked vertically; an empty array gives 0.
		/// </summary>
		public static int MaxColumns(IReportDataExpressData[] reports) {
			int ret = 0;
			foreach (IReportDataExpressData report in reports) {
				ret = Math.Max(ret, report.Columns);
			}
			return ret;
		}

		public static int MaxRows(IReportDataExpressData[] reports) {
			int ret = 0;
			foreach (IReportDataExpressData report in reports) {
				ret = Math.Max(ret, report.Rows);
			}
			return ret;
		}
		
		/// <summary>
		/// Walks children left to right, subtracting widths; with widths 3 and 2, column 4 becomes
		/// 1 in the second child. A column past the total returns an empty string; row is passed
		/// through unchanged.
		/// </summary>
		public static object ReportDataFromColumn(IReportDataExpressData[] reports, int column, int row) {
			foreach (IReportDataExpressData report in reports) {
				if (column < report.Columns) {
					return report[column, row];
				} else {
					column = column - report.Columns;
				}
			}
			return String.Empty;
		}

		public static object ReportDataFromRow(IReportDataExpressData[] reports, int column, int row) {
			foreach (IReportDataExpressData report in reports) {
				if (row < report.Rows) {
					return report[column, row];
				} else {
					row = row - report.Rows;
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Like ReportDataFromColumn but returns the child, leaving column rewritten to be local to
		/// it; null when column is past the total width.
		/// </summary>
		public static IReportDataExpressData CalcChildFromColumn(IReportDataExpressData[] reports, ref int column, ref int row) {
			foreach (IReportDataExpressData report in reports) {
				if (column < report.Columns) {
					return report;
				} else {
					column = column - report.Columns;
				}
			}
			return null;
		}

		public static IReportDataExpressData CalcChildFromRow(IReportDataExpressData[] reports, ref int column, ref int row) {
			foreach (IReportDataExpressData report in reports) {
				if (row < report.Rows) {
					return report;
				} else {
					row = row - report.Rows;
				}
			}
			return null;
		}

		/// <summary>
		/// The first child element's child count gives the row count and the second's gives the
		/// column count; every later element is placed at [Grid.Column, Grid.Row]. A missing
		/// attribute makes Convert.ToInt32 throw FormatException on the empty string.
		/// </summary>
		public static IReportDataExpressData[,] Xml2IReportDataGrid(XPathNavigator grid, DictionaryView<T> views) {
			XPathNodeIterator columnNode = grid.SelectChildren(XPathNodeType.Element);
			columnNode.MoveNext();
			int rows    = columnNode.Current.SelectChildren(XPathNodeType.Element).Count;
			columnNode.MoveNext();
			int columns = columnNode.Current.SelectChildren(XPathNodeType.Element).Count;
			
			IReportDataExpressData[,] reports = new IReportDataExpressData[columns, rows];
			while (columnNode.MoveNext()) {
				var rowNode = columnNode.Current.Clone();
				int row       = Convert.ToInt32(rowNode.GetAttribute("Grid.Row", ""));
				int rowColumn = Convert.ToInt32(rowNode.GetAttribute("Grid.Column", ""));
				reports[rowColumn, row] = _self._factories[rowNode.LocalName](rowNode, views);
			}
			return reports;
		}
	}

	public struct BaseAddress {
		public int row;
		public int column;
		public string defaultValue;
	}
	
	public enum Orientation {
	  Horizontal,
	  Vertical
	}

	/// <summary>
	/// Values are distinct bits, so styles can be combined bitwise, e.g. Bold | Standout is 3.
	/// </summary>
	internal enum ReportExcelStyle {
		Default = 0,
		Bold = 1,
		Standout = 2,
		HighlightInput = 4,
		AlternatingRows = 8
	}
	
	public interface IReportDataExpressData: IReportData {
		string GetDisplayParameter(int column, int row);
		bool GetUseParameterRefList(int column, int row, List<RelativeToBaseAddress> modelRefs);
		
	}

	internal delegate string InovkeDelegate();

}
