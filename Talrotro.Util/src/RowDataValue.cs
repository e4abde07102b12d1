/*
 * Serializable holder for one cell's value and display metadata, settable through its public
 * parameterless constructor and properties; ToString gives Value's text, or an empty string when
 * Value is null.
 */
using System;
using System.Xml.Serialization;

namespace Talrotro.Util
{
	[Serializable]
	[XmlInclude(typeof(RowDataValue))]
	public class RowDataValue
	{
		public object Value { get; set; }
		public object Tag { get; set; }
		public string Tooltip { get; set; }
		public string Formula { get; set; }
		public bool HasFundamentalFormula { get; set; }
		public CellType CellType { get; set; }
		public int RowIndex { get; set; }
		public int ColumnIndex { get; set; }
		public bool Overrideable { get; set; }
		public bool Overridden { get; set; }

		public RowDataValue() { }

		public override string ToString()
		{
			if (Value != null)
			{
				return Value.ToString();
			}
			return string.Empty;
		}
	}
}
