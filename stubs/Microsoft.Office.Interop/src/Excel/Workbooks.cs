// Stands in for Office's interop assembly (Microsoft.Office.Interop.Excel): Excel is a host these machines lack.
// The in-memory books, sheets and cells behind ApplicationClass.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks
    {
        private readonly ApplicationClass app;
        internal readonly List<Workbook> List = new List<Workbook>();
        internal Workbook Active;
        private int added;

        internal Workbooks(ApplicationClass app) { this.app = app; }

        public int Count => List.Count;

        /// <summary>A book by name or by 1-based position; Excel's "bad index" COM error when there is none.</summary>
        public Workbook this[object Index]
        {
            get
            {
                var book = Index is string name ? List.Find(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase))
                    : Convert.ToInt32(Index) >= 1 && Convert.ToInt32(Index) <= List.Count ? List[Convert.ToInt32(Index) - 1] : null;
                return book ?? throw new COMException("Invalid index.", ApplicationClass.DISP_E_BADINDEX);
            }
        }

        public Workbook Add([Optional] object Template)
        {
            return AddBook("Book" + ++added);
        }

        /// <summary>The file's content is not read (no file format here): the book opens empty under the file's name.</summary>
        public Workbook Open(string Filename, [Optional] object UpdateLinks, [Optional] object ReadOnly, [Optional] object Format,
            [Optional] object Password, [Optional] object WriteResPassword, [Optional] object IgnoreReadOnlyRecommended,
            [Optional] object Origin, [Optional] object Delimiter, [Optional] object Editable, [Optional] object Notify,
            [Optional] object Converter, [Optional] object AddToMru, [Optional] object Local, [Optional] object CorruptLoad)
        {
            return AddBook(System.IO.Path.GetFileName(Filename));
        }

        private Workbook AddBook(string name)
        {
            var book = new Workbook(app, name);
            book.Sheets.Add("Sheet1");
            List.Add(book);
            Active = book;
            return book;
        }
    }

    public class Workbook
    {
        private readonly ApplicationClass app;

        internal Workbook(ApplicationClass app, string name)
        {
            this.app = app;
            Name = name;
            Sheets = new Sheets(this);
        }

        public string Name { get; }
        public Sheets Sheets { get; }
        public bool Saved { get; set; } = true;
        /// <summary>Defined names: name to the address it refers to.</summary>
        public Dictionary<string, string> Names { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void Save() { Saved = true; }
        public void Activate() { app.Workbooks.Active = this; }
        internal ApplicationClass App => app;
    }

    public class Sheets
    {
        internal readonly Workbook Parent;
        internal readonly List<Worksheet> List = new List<Worksheet>();
        internal Worksheet Active;

        internal Sheets(Workbook parent) { Parent = parent; }

        /// <summary>A sheet by name or by 1-based position; Excel's "bad index" COM error when there is none.</summary>
        public object this[object Index] => Find(Index) ?? throw new COMException("Invalid index.", ApplicationClass.DISP_E_BADINDEX);

        internal Worksheet Find(object index)
        {
            if (index is string name) return List.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            int i = Convert.ToInt32(index);
            return i >= 1 && i <= List.Count ? List[i - 1] : null;
        }

        internal Worksheet Add(string name)
        {
            if (Find(name) != null) throw new COMException("That name is already taken.", ApplicationClass.APP_DEFINED_ERROR);
            var sheet = new Worksheet(Parent, name);
            List.Add(sheet);
            Active = sheet;
            return sheet;
        }
    }

    public class Worksheet
    {
        public const int Rows = 1048576, Columns = 16384;
        internal readonly Dictionary<(int row, int col), Cell> Cells = new Dictionary<(int, int), Cell>();

        internal Worksheet(Workbook parent, string name) { Parent = parent; Name = name; }

        public Workbook Parent { get; }
        public string Name { get; internal set; }
        /// <summary>Outline (group) level of each grouped row, 0-based rows.</summary>
        public Dictionary<int, int> RowOutlineLevels { get; } = new Dictionary<int, int>();

        public Range get_Range(object Cell1, [Optional] object Cell2)
        {
            return Parent.App.Resolve(Cell1, Cell2, this);
        }

        /// <summary>The cell at a 0-based row and column, created empty on first use.</summary>
        public Cell Cell(int row, int col)
        {
            if (!Cells.TryGetValue((row, col), out var cell)) Cells[(row, col)] = cell = new Cell();
            return cell;
        }

        internal Cell Peek(int row, int col) => Cells.TryGetValue((row, col), out var cell) ? cell : null;
    }

    /// <summary>One cell's content and the decorations the add-in's macros put on it.</summary>
    public class Cell
    {
        public object Value;
        public string Formula;
        public string NumberFormat = "General";
        /// <summary>The array-formula block this cell belongs to, or null.</summary>
        public Range Array;
        public string Comment;
        public string Hyperlink;
        /// <summary>A macro button: its action and its label.</summary>
        public string[] Button;
        public int Indent;
        public object Font;

        internal bool IsEmpty => Value == null && Formula == null;

        /// <summary>What Range.Formula reads: the formula, else the constant as typed.</summary>
        internal string FormulaText => Formula ?? Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture) ?? "";

        /// <summary>Takes a value as Excel takes typed input: "=..." is a formula (not calculated here), numeric text a
        /// number, a date its serial number with a date format.</summary>
        internal void Input(object input)
        {
            Array = null;
            Formula = null;
            Value = null;
            if (input is string s && s.StartsWith("=")) Formula = s;
            else if (input is string t) Value = double.TryParse(t, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? (object)d : t.Length == 0 ? null : t;
            else if (input is DateTime date)
            {
                Value = date.ToOADate();
                if (NumberFormat == "General") NumberFormat = "m/d/yyyy";
            }
            else if (input is bool) Value = input;
            else if (input == null || input is System.Reflection.Missing || input is DBNull) { }
            else if (input is IConvertible c && !(input is char)) Value = c.ToDouble(System.Globalization.CultureInfo.InvariantCulture);
            else Value = input.ToString();
        }
    }
}
