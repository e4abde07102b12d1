/*
 * Parses, validates and rewrites Excel A1-style references: cells and ranges such as
 * Sheet1!$B$2:C5, whole columns such as A:C and whole rows such as 1:3. Each part is kept as
 * uppercase text, and zero-based indices are derived from that text when asked for; int.MaxValue
 * stands for the open end of a whole column or row. Every constructor ends in ValidateRange, so a
 * stored address always has start <= end on both axes. Resize, OffsetBy and ExpandBy leave the
 * instance unchanged and build a new address through the same validation. Equality and hashing
 * both go through the fully absolute ToString form.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Talrotro.Util
{
	public class ExcelAddress
	{
		/// <summary>
		/// Matches an optional prefix ('[book]sheet'! or sheet!) and then a cell or cell range, a
		/// row range or a column range. A lone column such as A, or a lone row such as 5, also
		/// matches. The constructor then rejects it, because it is neither whole columns nor whole
		/// rows, so one of its indices cannot be computed.
		/// </summary>
		public static readonly Regex EXCEL_ADDRESS_REGEX = new Regex(
			@"^
( (?<quote>')? (\[(?<book>[^:]+)\])? (?<sheet>[^:]+) (?(quote)') !)?
(
((?<fixcol>\$)? (?<col>[A-Z]{1,3}) (?<fixrow>\$)? (?<row>[0-9]{1,7})
(: (?<fixcol>\$)? (?<col2>[A-Z]{1,3}) (?<fixrow>\$)? (?<row2>[0-9]{1,7}))?) | 
((?<fixrow>\$)? (?<row>[0-9]{1,7}) (: (?<fixrow>\$)? (?<row2>[0-9]{1,7}))?)| 
((?<fixcol>\$)? (?<col>[A-Z]{1,3}) (: (?<fixcol>\$)? (?<col2>[A-Z]{1,3}))?)
)
$",
			RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

		public static readonly Regex EXCEL_ADDRESS_REGEX_CULTURE_INVARIANT = new Regex(
			@"^
( (?<quote>')? (\[(?<book>[^:]+)\])? (?<sheet>[^:]+) (?(quote)') !)?
(
((?<fixcol>\$)? (?<col>[A-Z]{1,3}) (?<fixrow>\$)? (?<row>[0-9]{1,7})
(: (?<fixcol>\$)? (?<col2>[A-Z]{1,3}) (?<fixrow>\$)? (?<row2>[0-9]{1,7}))?) | 
((?<fixrow>\$)? (?<row>[0-9]{1,7}) (: (?<fixrow>\$)? (?<row2>[0-9]{1,7}))?)| 
((?<fixcol>\$)? (?<col>[A-Z]{1,3}) (: (?<fixcol>\$)? (?<col2>[A-Z]{1,3}))?)
)
$",
			RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant
		);

		/// <summary>
		/// Display forms of index 0, which are "A" and "1"; FIRST_INDEX is a const, so declaring it
		/// below these lines does not matter.
		/// </summary>
		public static readonly string FIRST_COL = ColNumToDisplay(ExcelAddress.FIRST_INDEX);
		public static readonly string FIRST_ROW = RowNumToDisplay(ExcelAddress.FIRST_INDEX);

		private const int FIRST_INDEX = 0;

		private readonly string book;
		private readonly string sheet;
		private readonly string column;
		private readonly string row;
		private readonly string column2;
		private readonly string row2;
		/// <summary>
		/// Not readonly, because DoExcelF4Key cycles these flags; ToString() never reads them.
		/// </summary>
		private bool fixrow;
		private bool fixcol;

		public string Book { get { return book; } }

		public string Sheet { get { return sheet; } }

		public string Row { get { return row; } }

		public string Column { get { return column; } }

		public string Row2 { get { return row2; } }

		public string Column2 { get { return column2; } }

		public bool FixRow { get { return fixrow; } }

		public bool FixCol { get { return fixcol; } }

		public int RowNum { get { return WholeColumns ? ExcelAddress.FIRST_INDEX : DisplayRowToNum(row); } }

		public int ColumnNum { get { return WholeRows ? ExcelAddress.FIRST_INDEX : DisplayColToNum(column); } }

		/// <summary>
		/// End row index: the row2 text when it is given, int.MaxValue for whole columns, and the
		/// start row for a single cell. For example, A:C gives 2147483647 and B3 gives 2.
		/// </summary>
		public int Row2Num
		{
			get 
			{
				if (row2 == string.Empty)
				{
					if (WholeColumns) return int.MaxValue;
					if (SingleCell) return DisplayRowToNum(row);
					// Reached when row2 is empty but the address is neither whole columns nor a
					// single cell, for example col A, row 1, col2 B and an empty row2 passed to
					// the public constructor. ValidateRange lets this ArgumentException escape.
					throw new ArgumentException();
				}

				return DisplayRowToNum(row2);
			}
		}

		public int Column2Num
		{
			get
			{
				if (column2 == string.Empty)
				{
					if (WholeRows) return int.MaxValue;
					if (SingleCell) return DisplayColToNum(column);
					throw new ArgumentException();
				}

				return DisplayColToNum(column2);
			}
		}

		/// <summary>
		/// Drops the book and sheet; the public constructor resets both fix flags to true.
		/// </summary>
		public ExcelAddress LocalAddress { get { return new ExcelAddress(string.Empty, string.Empty, column, row, column2, row2); } }

		/// <summary>
		/// True only for column-only ranges such as A:C; WholeRows is the row-only counterpart, as
		/// in 1:3.
		/// </summary>
		private bool WholeColumns { get { return column != string.Empty && column2 != string.Empty && row == string.Empty && row2 == string.Empty; } }

		private bool WholeRows { get { return row != string.Empty && row2 != string.Empty && column == string.Empty && column2 == string.Empty; } }

		private bool SingleCell { get { return column2 == string.Empty && row2 == string.Empty; } }

		/// <summary>
		/// Trims the text first. A string that does not match raises FormatException; a string that
		/// matches but has bad bounds raises ArgumentException.
		/// </summary>
		public ExcelAddress(string address, bool useCultureInvariantRegex = false) : this((useCultureInvariantRegex) ? EXCEL_ADDRESS_REGEX_CULTURE_INVARIANT.Match(address.Trim()) : EXCEL_ADDRESS_REGEX.Match(address.Trim()))
		{ }

		public ExcelAddress(string book, string sheet, string col, string row, string col2, string row2) : this(book, sheet, col, row, col2, row2, true, true)
		{ }

		/// <summary>
		/// Book and sheet are stored as given, not null-coalesced, and are later compared with
		/// string.Empty and searched with IndexOf, so pass string.Empty for "none".
		/// </summary>
		private ExcelAddress(string book, string sheet, string col, string row, string col2, string row2, bool fixrow, bool fixcol)
		{
			this.book = book;
			this.sheet = sheet;
			this.column = (col ?? "").ToUpper();
			this.row = (row ?? "").ToUpper();
			this.column2 = (col2 ?? "").ToUpper();
			this.row2 = (row2 ?? "").ToUpper();
			this.fixrow = fixrow;
			this.fixcol = fixcol;
			ValidateRange();
		}

		private ExcelAddress(Match m)
		{
			if (!m.Success) throw new FormatException();
			book = sheet = column = row = column2 = row2 = string.Empty;

			if (m.Groups["book"].Captures.Count == 1) book = m.Groups["book"].Value;
			if (m.Groups["sheet"].Captures.Count == 1) sheet = m.Groups["sheet"].Value;

			if (m.Groups["col"].Captures.Count == 1) column = m.Groups["col"].Value.ToUpper();
			if (m.Groups["row"].Captures.Count == 1) row = m.Groups["row"].Value.ToUpper();

			if (m.Groups["col2"].Captures.Count == 1) column2 = m.Groups["col2"].Value.ToUpper();
			if (m.Groups["row2"].Captures.Count == 1) row2 = m.Groups["row2"].Value.ToUpper();

			// The pattern can capture a $ once for each end of the range; a single capture is
			// enough to set the flag.
			if (m.Groups["fixrow"].Captures.Count > 0) fixrow = true;
			if (m.Groups["fixcol"].Captures.Count > 0) fixcol = true;
			ValidateRange();
		}

		/// <summary>
		/// Steps the flags the way Excel's F4 key does. The variable order holds fixrow as bit 1
		/// and fixcol as bit 0, and each call lowers it by one, wrapping from 0 to 3: both fixed
		/// (3), then row only (2), column only (1), neither (0), then 3 again.
		/// </summary>
		public void DoExcelF4Key()
		{
			int order = (fixrow ? 2 : 0) + (fixcol ? 1 : 0);
			order = (order > 0) ? (order - 1) : (4 -1);
			fixcol = (order & 0x01) != 0;
			fixrow = (order & 0x02) != 0;
		}

		public override string ToString()
		{
			return ToString(true, true); // 冻结行列
		}

		/// <summary>
		/// Example: the sheet name My Sheet contains a space, so it prints as 'My Sheet'!$A$1,
		/// while Sheet_1 needs no quotes; an empty book and sheet give false.
		/// </summary>
		private bool AddressNeedsQuoting()
		{
			// Sheet names with an apostrophe are quoted by doubling the apostrophe
			string search = "''";

			char anchor = '_';

			// Determine whether the worksheet and book portions of the address need quotes
			// There are complex rules to determine this, but essentially the string needs to be quoted whenever
			// it contains any non-alphanumeric characters other than underscore
			bool quotes = (this.book.IndexOf(search) != -1 || this.sheet.IndexOf(search) != -1);
			string str = this.book + this.sheet;
			for (int ii = 0; (!quotes && ii < str.Length); ++ii)
			{
				char cc = str[ii];
				quotes = (!char.IsLetterOrDigit(cc) && cc != anchor);
			}

			return quotes;
		}

		/// <summary>
		/// Compares the fully absolute text, so the fix flags are ignored, book and sheet are
		/// compared case-sensitively, and A1:A1 equals A1 because both print as $A$1.
		/// </summary>
		public override bool Equals(object obj)
		{
			ExcelAddress other = obj as ExcelAddress;
			if ((object)other == null) return false;
			return this.ToString() == other.ToString();
		}

		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}

		public static bool operator ==(ExcelAddress first, ExcelAddress second)
		{
			return ((object)first != null) ? first.Equals(second) : ((object)second == null || second.Equals(first));
		}

		public static bool operator !=(ExcelAddress first, ExcelAddress second)
		{
			return !(first == second);
		}

		public string ToRCString() // ! 行从0开始
		{
			return "R" + (RowNum + 1) + "C" + (ColumnNum + 1);
		}

		public string ToRCStringEx() // ! 行从0开始
		{
			StringBuilder sb = new StringBuilder();
			if (SingleCell)
			{
				sb.Append("R");
				sb.Append(RowNum + 1);
				sb.Append("C");
				sb.Append(ColumnNum + 1);
			}
			else
			{
				sb.Append("R");
				sb.Append(RowNum + 1);
				sb.Append("C");
				sb.Append(ColumnNum + 1);
				sb.Append(":");
				sb.Append("R");
				// Cast to long before adding 1 because an open end is int.MaxValue; A:C therefore
				// prints R1C1:R2147483648C3 rather than a wrapped negative number.
				sb.Append((long)Row2Num + 1);
				sb.Append("C");
				sb.Append((long)Column2Num + 1); 
			}
			return sb.ToString();
		}

		/// <summary>
		/// Parts with no text, such as the rows of A:C, are written without a $. The end part is
		/// written only when it differs from the start, so B3 prints as $B$3 and A:C prints as
		/// $A:$C.
		/// </summary>
		public string ToString(bool rowAbsolute, bool columnAbsolute)
		{
			string quote = this.AddressNeedsQuoting() ? "'" : string.Empty;
			string result = string.Empty;
			if (book != string.Empty)
			{
				result = quote + "[" + book + "]" + sheet + quote + "!";
			}
			else if (sheet != string.Empty)
			{
				result = quote + sheet + quote + "!";
			}
			result = result + Reference(column, columnAbsolute) + Reference(row, rowAbsolute);
			if ((Column2Num != ColumnNum) || (Row2Num != RowNum)) result = result + ":" + Reference(column2, columnAbsolute) + Reference(row2, rowAbsolute);
			return result;
		}

		/// <summary>
		/// Two ranges overlap when, on both axes, their combined bounding box is shorter than the
		/// sum of their own spans. For A1:B2 and B2:C3 the columns give 2+2=4 against A..C=3, and
		/// the rows give the same, so the result is true. For A1 and B1 the columns give 1+1=2
		/// against 2, so touching ranges do not intersect, while identical ranges do. Different
		/// book or sheet text gives false.
		/// </summary>
		public bool Intersects(ExcelAddress range) // ? 如果范围一样也算交叉
		{
			if (book != range.book || sheet != range.sheet) return false;

			int topRow = Math.Min(RowNum, range.RowNum);
			int leftColumn = Math.Min(ColumnNum, range.ColumnNum);
			int bottomRow = Math.Max(Row2Num, range.Row2Num);
			int rightColumn = Math.Max(Column2Num, range.Column2Num);

			int leftRight = (Column2Num - ColumnNum + 1) + (range.Column2Num - range.ColumnNum + 1);
			int topDown = (Row2Num - RowNum + 1) + (range.Row2Num - range.RowNum + 1);
			int rightLeft = rightColumn - leftColumn + 1;
			int downTop = bottomRow - topRow + 1;

			return downTop < topDown && rightLeft < leftRight;
		}

		/// <summary>
		/// Returns null when the book or sheet differs; otherwise returns the difference between
		/// the top-left cells, column first, so C5 measured from A1 gives 2 and 4.
		/// </summary>
		public Offset GetOffsetFrom(ExcelAddress other)
		{
			if (book != other.book || sheet != other.sheet) return null;
			return new Offset(ColumnNum - other.ColumnNum, RowNum - other.RowNum);
		}

		/// <summary>
		/// Keeps the top-left cell and the fix flags and sets the end to start + size - 1, so B2
		/// with 3 rows and 2 columns becomes B2:C4. A size of 0 puts the end before the start, and
		/// ValidateRange throws ArgumentException.
		/// </summary>
		public ExcelAddress Resize(int rowSize, int columnSize)
		{
			return new ExcelAddress(book, sheet, ColNumToDisplay(ColumnNum), RowNumToDisplay(RowNum), ColNumToDisplay(ColumnNum + columnSize - 1), RowNumToDisplay(RowNum + rowSize - 1), FixRow, FixCol);
		}

		/// <summary>
		/// A zero shift keeps the original text, so empty whole-column or whole-row parts stay
		/// empty, and a single cell keeps its empty end parts. Moving A1 by -1 columns throws
		/// InvalidOperationException from IncrementIndex.
		/// </summary>
		public ExcelAddress OffsetBy(int cols, int rows)
		{
			return new ExcelAddress(book, sheet, (cols != 0) ? ColNumToDisplay(IncrementIndex(ColumnNum, cols)) : column, (rows != 0) ? RowNumToDisplay(IncrementIndex(RowNum, rows)) : row, (cols != 0 && !SingleCell) ? ColNumToDisplay(IncrementIndex(Column2Num, cols)) : column2, (rows != 0 && !SingleCell) ? RowNumToDisplay(IncrementIndex(Row2Num, rows)) : row2, FixRow, FixCol);
		}

		/// <summary>
		/// Grows only the end corner: A1 expanded by 1 and 1 becomes A1:B2. ExpandBy(0, 0) on A1
		/// stores an explicit end of A1, which still prints as $A$1; the fix flags reset to true.
		/// </summary>
		public ExcelAddress ExpandBy(int cols, int rows)
		{
			return new ExcelAddress(book, sheet, column, row, (cols == 0 && WholeRows) ? column2 : ColNumToDisplay(IncrementIndex(Column2Num, cols)), (rows == 0 && WholeColumns) ? row2 : RowNumToDisplay(IncrementIndex(Row2Num, rows)));
		}

		public ExcelAddress GetExternalAddress(string refBook, string refSheet)
		{
			return new ExcelAddress(book == string.Empty ? refBook : book, sheet == string.Empty ? refSheet : sheet, column, row, column2, row2);
		}

		public static bool TryParse(string s, out ExcelAddress address, bool useCultureInvariantRegex = false)
		{
			var m = (useCultureInvariantRegex) ? EXCEL_ADDRESS_REGEX_CULTURE_INVARIANT.Match(s.Trim()) : EXCEL_ADDRESS_REGEX.Match(s.Trim());
			try
			{
				address = m.Success ? new ExcelAddress(m) : null;
				return m.Success;
			}
			catch (ArgumentException)
			{
				address = null;
				return false;
			}
		}

		/// <summary>
		/// Bijective base 26: each pass prepends a letter, then divides by 26 and subtracts one, so
		/// Z is followed by AA. For 27, the first pass gives B, then 27/26-1=0 gives A, producing
		/// AB; negative input gives an empty string.
		/// </summary>
		public static string ColNumToDisplay(int colNum)
		{
			string col = string.Empty;
			for (int temp = colNum; temp >= ExcelAddress.FIRST_INDEX; temp = temp / 26, --temp)
			{
				int num = temp % 26;
				col = Convert.ToChar(Convert.ToInt32('A') + num).ToString() + col;
			}
			return col;
		}

		/// <summary>
		/// Inverse of ColNumToDisplay for one to three uppercase letters; every letter except the
		/// last adds (value+1) times its weight. For AB, B adds 1 and A adds 1*26, giving 27.
		/// </summary>
		public static int DisplayColToNum(string colUpper) // !合法的列有3个字母，ABC，XYZ
		{
			if (colUpper == null) throw new ArgumentException();
			int length = colUpper.Length;
			if (length < 1 || length > 3) throw new ArgumentException();
			int num = 0;
			int weight = 1;
			for (int i = 0; i < length; ++i)
			{
				int index = length - i - 1;
				char ch = colUpper[index];
				int num2 = Convert.ToInt32(ch) - 65; // 'A'=65
				num += (index == (length - 1)) ? (num2) : ((num2 + 1) * weight); // 最后一位不加1
				weight *= 26;
			}
			return num;
		}

		/// <summary>
		/// A single-cell parser that does not use the regex. It reads an optional quote, an
		/// optional [book], an optional sheet ending in '! when quoted or ! otherwise, then
		/// $?letters $?digits, with nothing after. '[Book1]My Sheet'!$B$3 gives workbook Book1,
		/// sheet My Sheet, column $B and row $3. Rows above 1048576, columns past XFD and ranges
		/// are all rejected.
		/// </summary>
		protected static bool ParseExcelCell(string s, out string workbook, out string sheet, out string columnName, out string rowName)
		{
			columnName = string.Empty;
			rowName = string.Empty;
			workbook = string.Empty;
			sheet = string.Empty;

			if (s == null) return false;
			if (s.Length < 2) return false;

			int p = 0;
			bool bracket = false;

			// 处理工作簿和工作表名
			if (s[p] == '\'')
			{
				++p;
				bracket = true;
			}

			if (s[p] == '[')
			{
				int indexBook = s.IndexOf(']', p + 1);
				if (indexBook <= p) return false; // 有'['无']'

				workbook = s.Substring(p + 1, indexBook - (p + 1));
				p = indexBook + 1;

				if (workbook.Length == 0) return false;
			}

			int indexSheetEnd;
			if (bracket)
			{
				indexSheetEnd = s.IndexOf("'!", p);
			}
			else
			{
				indexSheetEnd = s.IndexOf('!', p);
			}

			if (indexSheetEnd >= p)
			{
				sheet = s.Substring(p, indexSheetEnd - p);
				p = indexSheetEnd + 1; // p++
				if (bracket) ++p; // p++ again

				if (sheet.Length == 0) return false;
			}

			// The string is uppercased only after the book and sheet are cut out, so those keep
			// their case while lowercase column letters are still accepted.
			s = s.ToUpper();

			if (p >= s.Length) return false;
			bool fixCol = false;
			if (s[p] == '$')
			{
				fixCol = true;
				++p;
			}

			if (p >= s.Length) return false;
			if (s[p] < 'A' || s[p] > 'Z') return false; // 找不到列名
			StringBuilder colStr = new StringBuilder();
			while (p < s.Length && s[p] >= 'A' && s[p] <= 'Z') // 找不列名字母
			{
				colStr.Append(s[p]);
				++p;
			}

			if (colStr.Length == 0) return false;
			if (p >= s.Length) return false; // 没找到行名

			bool fixRow = false;
			if (s[p] == '$') // 找行名
			{
				fixRow = true;
				++p;
			}

			if (p >= s.Length) return false; // 没找到行名

			if (!Char.IsDigit(s[p])) return false; // 没找到数字-行名
			StringBuilder rowStr = new StringBuilder();
			while (p < s.Length && Char.IsDigit(s[p]))
			{
				rowStr.Append(s[p]);
				++p;
			}

			if (rowStr.Length == 0) return false;

			if (p != s.Length) return false;
			var colName = colStr.ToString();

			if (int.Parse(rowStr.ToString()) > 1048576) return false;
			if (colName.Length > 3 || (colName.Length == 3 && colName.CompareTo("XFD") > 0)) return false;

			columnName = (fixCol ? "$" : "") + colStr;
			rowName = (fixRow ? "$" : "") + rowStr;
			return true;
		}

		protected static bool IsExcelCell(string s)
		{
			string sheet;
			string workbook;
			string row;
			string col;
			return ParseExcelCell(s, out workbook, out sheet,out col, out row);
		}

		/// <summary>
		/// True only for a single cell, so a range such as A1:B2, which the constructor accepts,
		/// returns false here.
		/// </summary>
		public static bool IsAddressFormatValid(string address)
		{
			if (IsExcelCell(address))
			{
				return true;
			}
			return false;
		}
		#region private methods
		private static bool Contains(long fromLeft, long toLeft, long right)
		{
			return Contains(fromLeft, toLeft, right, right);
		}

		private static bool Contains(long fromLeft, long toLeft, long fromRight, long toRight)
		{
			return (fromLeft <= fromRight) && (toLeft >= toRight);
		}

		/// <summary>
		/// Adds in long so the sum cannot wrap. int.MaxValue, the open end of a whole row or
		/// column, is returned unchanged, and any result below 0 throws InvalidOperationException.
		/// </summary>
		private static int IncrementIndex(int current, int addl)
		{
			long ret = (current == int.MaxValue) ? current : current + addl;
			if (!Contains((long) ExcelAddress.FIRST_INDEX, (long)int.MaxValue, ret)) throw new InvalidOperationException();
			return (int)ret;
		}

		private static string Reference(string reference, bool absolute)
		{
			return (reference != string.Empty) ? ((absolute ? "$" : "") + reference) : string.Empty;
		}

		/// <summary>
		/// Enforces 0 &lt;= start &lt;= end &lt;= int.MaxValue for both columns and rows. C1:A1
		/// throws ArgumentException, and so does row 0, because its index is -1.
		/// </summary>
		private void ValidateRange()
		{
			if
				(
				!Contains((long) ExcelAddress.FIRST_INDEX, Column2Num, ColumnNum) || 
				!Contains(ColumnNum, (long) int.MaxValue, Column2Num) || 
				!Contains((long) ExcelAddress.FIRST_INDEX, Row2Num, RowNum) || 
				!Contains(RowNum, (long) int.MaxValue, Row2Num)
				)
			{
				throw new ArgumentException();
			}
		}

		public static string RowNumToDisplay(int rowNum)
		{
			return (rowNum + 1).ToString();
		}

		/// <summary>
		/// "1" gives 0; null or empty text throws ArgumentException, and non-digits make int.Parse
		/// throw FormatException.
		/// </summary>
		public static int DisplayRowToNum(string row)
		{
			if (row == null || row == string.Empty) 
				throw new ArgumentException();
			return int.Parse(row) - 1;
		}
		#endregion
	}
}
