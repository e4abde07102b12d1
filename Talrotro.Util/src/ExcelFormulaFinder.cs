using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

using Microsoft.Office.Interop.Excel;

using Talrotro.Util.Excel;

namespace Talrotro.Util
{
    /// <summary>
    /// Finds formulae in Excel ranges
    /// </summary>
    public class ExcelFormulaFinderVba
    {
        /// <summary>
        /// Excel Application object
        /// </summary>
        private readonly Application excelApp;

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="excelApp">
        /// Excel Application object
        /// </param>
        public ExcelFormulaFinderVba(Application excelApp)
        {
            this.excelApp = excelApp;
        }

        #endregion Construction

        #region Public methods

        /// <summary>
        /// Execute formula finder on a range
        /// </summary>
        /// <param name="excelRange">an ExcelAddress representing the address of a range in the form "Sheet1!B9:H12".</param>
        /// <param name="value">value to find</param>
        /// <returns>An IExcelFormulaFindReader</returns>
        public IExcelFormulaFindReader Execute(ExcelAddress excelRange, string value)
        {
            return this.Execute(excelRange, value, false);
        }

        /// <summary>
        /// Execute the formula search in the same way that a .Net formula search works but only return a results reader that contains array formulas that start and end within the searched range.
        /// For example, an array formula that begins outside the search range and ends within the search range will not be returned. Similarly, an array formula that spans the entire search range 
        /// will not be returned. Single cell formulas are always returned
        /// </summary>
        /// <param name="excelRange">an ExcelAddress representing the address of a range in the form "Sheet1!B9:H12".</param>
        /// <param name="value">value to find</param>
        /// <param name="checkArraysAreContainedInRange">a flag indicating whether (if marked true) only array formulas that start and end within the search range will be returned. False will return all array formulas, even if their calculated
        /// range extends beyond the search range.</param>
        /// <returns>An IExcelFormulaFindReader</returns>
        /// Note: some of the .Net search fn params are *omitted* because they are not used in our implementation (SearchWithin, SearchOrder and SearchFormat).
        /// The casing functionality is automatically set to ignore case.
        public IExcelFormulaFindReader Execute(ExcelAddress excelRange, string value, bool checkArraysAreContainedInRange)
        {
            // ExcelUtilVba.Find runs the search on the Excel side and returns packed string
            // records that ResultsReader parses lazily.
            return new ResultsReader(ExcelUtilVba.Find(this.excelApp, excelRange, value), checkArraysAreContainedInRange, excelRange);
        }

        #endregion Public Methods

        #region ResultsReader

        /// <summary>
        /// Class that contains a set of read-only cursors used to iterate across the results set
        /// returned from the VBA find.
        /// The data in the results set is represented as a serial array object. The indices of the array have "special" meaning:
        /// 
        /// Index        Element
        ////////////////////////////////////////////////
        ///  0        Array formula "flag" (OK, technically not an index)
        ///  1        Cell Address
        ///  2        Formula
        ///  3        Array Extent
        ///  4        CellText
        /// 
        /// The convention for an array flag is to use have a unique character per index. For versatility we use a delimiter
        /// (currently "%%") to separate individual data points for each search result cell. 
        /// 
        /// Index 0: Array flag:
        /// all non-array formulas start with the character "F"
        /// all single cell array formulas start with the character "T"
        /// all array formulas that extend over more than one cell start with the character "|"
        /// 
        /// Index 1: Cell address:
        /// Self-explanatory; the address uses row and column indexes rather than the column name as is the default in Excel.
        /// 
        /// Index 2: Cell formula:
        /// Self-explanatory;
        /// 
        /// Index 3: Array Extent:
        /// Only present for array formulas; this is the range occupied by the array. Although any address format is transmitted across the wire
        /// we only use Excel A1-1 format addresses
        /// 
        /// Index 4: Cell text:
        /// Self-explanatory; 
        /// 
        /// </summary>
        private class ResultsReader : IExcelFormulaFindReader
        {
            /// <summary>
            /// Creates a new ResultsReader.
            /// </summary>
            /// <param name="results">Returned object array describing the data present in the search results range</param>
            /// <param name="checkArraysAreContainedInRange">flag to determine whether to check that all array formulas start and end within the range being searched or whether all data over the search range should be returned</param>
            /// <param name="searchRange">The range being searched for formulas</param>
            public ResultsReader(object[] results, bool checkArraysAreContainedInRange, ExcelAddress searchRange)
            {
                // "%%" separates the fields of each packed record; the split keeps empty fields so
                // positions stay fixed.
                this.separator = new[] { "%%" };
                this.results = results;
                this.checkArraysAreContainedInRange = checkArraysAreContainedInRange;
                this.searchRange = searchRange;
                // Starts before the first record so the first MoveNext lands on index 0.
                this.index = -1;
            }

            #region Private data members

            /// <summary>
            /// .Net string split parameters for the returned data format
            /// </summary>
            private readonly string[] separator;

            /// <summary>
            /// Returned object array described in the class header
            /// </summary>
            private readonly object[] results;

            /// <summary>
            /// Flag whether to check if all array formulas start and end within the searched range
            /// </summary>
            private readonly bool checkArraysAreContainedInRange;

            /// <summary>
            /// The current address of the search range
            /// </summary>
            private readonly ExcelAddress searchRange;

            /// <summary>
            /// Current reader index
            /// </summary>
            private int index;

            /// <summary>
            /// Store for the current address
            /// </summary>
            private ExcelAddress address;

            /// <summary>
            /// Store for the current formula
            /// </summary>
            private string formula;

            /// <summary>
            /// Store for the current cell text
            /// </summary>
            private string cellText;

            /// <summary>
            /// Flag to indicate whetheer the current formula is an array formula
            /// </summary>
            private bool isArrayFormula;

            /// <summary>
            /// Flag to indicate whether an array formula's calculated range is vertical. 
            /// </summary>
            private bool isArrayVertical;

            /// <summary>
            /// Store for the current array formula's calculated address
            /// </summary>
            private ExcelAddress currentArrayAddress;

            #endregion Private Data Members

            #region IExcelFormulaFindReader implementation

            #region IExcelFormulaFindReader Interface

            /// <summary>
            /// Move to the next element in the array.
            /// MoveNext sets pointers to the current address, formula, cell text, and is the current formula an array formla.
            /// If we are checking that all array formulas are contained in the search range rather than return all array, MoveNext will
            /// keep stepping (clearing and resetting the pointers each time) until an array formula is found that is fully contained.
            /// </summary>
            /// <returns>A boolean indicating whether the resultsreader wants to iterate again</returns>
            public bool MoveNext()
            {
                // The loop stops at the end of the array or at the first null entry, which marks
                // the end of the packed results, even if later slots are filled.
                while ((this.results != null) && (++this.index < this.results.Length) && (this.results[this.index] != null))
                {
                    // Split current record into its components
                    string[] parsedResults = ((string)this.results[this.index]).Split(this.separator, StringSplitOptions.None);

                    // "T" (one-cell array) and "|" (multi-cell array) both set the array flag.
                    this.isArrayFormula = parsedResults[0] != "F";
                    this.address = new ExcelAddress(parsedResults[1]);
                    this.formula = parsedResults[2];

                    // Not all returned cells are array formulas, so check before assuming the next address in the 
                    // returned array is the address of the array
                    if (parsedResults[3].Length > 0)
                    {
                        this.currentArrayAddress = new ExcelAddress(parsedResults[3]);
                        // The extent is vertical when it spans one column; for a single cell this
                        // is also true.
                        this.isArrayVertical = this.currentArrayAddress.ColumnNum == this.currentArrayAddress.Column2Num;
                    }
                    else
                    {
                        this.currentArrayAddress = null;
                    }

                    // Sometimes the VBA find method breaks, and erroneously returns a data element of length one. Don't return it.
                    if (parsedResults.Length >= 5)
                    {
                        this.cellText = parsedResults[4];
                    }

                    // Only stop at this element if we have not exceeded the bounds of the 
                    // array from the search range.
                    if (!this.checkArraysAreContainedInRange || this.CurrentArrayIsEnclosed)
                    {
                        break;
                    }
                }

                // This repeats the loop condition so that ending on a skipped last record reports
                // false even though the fields hold that record's data.
                return (this.results != null && this.index < this.results.Length && this.results[this.index] != null);
            }

            /// <summary>
            /// Address property (see IExcelFormulaFindReader for details)
            /// </summary>
            public ExcelAddress Address
            {
                get
                {
                    return this.address;
                }
            }

            /// <summary>
            /// Formula property (see IExcelFormulaFindReader for details)
            /// </summary>
            public string Formula
            {
                get
                {
                    return this.formula;
                }
            }

            /// <summary>
            /// Cell text property (see IExcelFormulaFindReader for details)
            /// </summary>
            public string CellText
            {
                get
                {
                    return this.cellText;
                }
            }

            /// <summary>
            /// IsArrayFormula property (see IExcelFormulaFindReader for details)
            /// </summary>
            public bool IsArrayFormula
            {
                get
                {
                    return this.isArrayFormula;
                }
            }

            /// <summary>
            /// IsArrayVertical property (see IExcelFormulaFindReader for details)
            /// </summary>
            public bool IsArrayVertical
            {
                get
                {
                    if (!this.isArrayFormula)
                    {
                        throw new InvalidOperationException("Array direction requested on a non-array formula");
                    }
                    else
                    {
                        return this.isArrayVertical;
                    }
                }
            }

            /// <summary>
            /// ArrayMaxSize property (see IExcelFormulaFindReader for details)
            /// </summary>
            public int ArrayMaxSize
            {
                get
                {
                    // If the formula is a non-array formula the size is 1x1, which is by default returned by setting the size to 1
                    // An array formula can still  occupy a 1x1 range, in which case the size is, again, returned by default. Otherwise, 
                    // calculate the size of the array by checking the horizontality/verticality of the address
                    int size = 1;

                    if (this.currentArrayAddress != null)
                    {
                        // A one-row extent gives its width: C5:F5 gives 6 - 3 + 1 = 4 cells.
                        if (this.currentArrayAddress.RowNum == this.currentArrayAddress.Row2Num)
                        {
                            size = this.currentArrayAddress.Column2Num - this.currentArrayAddress.ColumnNum + 1;
                        }
                        else if (this.currentArrayAddress.ColumnNum == this.currentArrayAddress.Column2Num)
                        {
                            // A one-column extent gives its height: B2:B9 gives 9 - 2 + 1 = 8
                            // cells.
                            size = this.currentArrayAddress.Row2Num - this.currentArrayAddress.RowNum + 1;
                        }
                    }

                    return size;
                }
            }

            #endregion IExcelFormulaFindReader Interface

            #region IDisposable Interface

            /// <summary>
            /// IDisposable implementation
            /// </summary>
            public void Dispose()
            {
                GC.SuppressFinalize(this);
            }

            #endregion IDisposable Interface

            #endregion IExcelFormulaFindReader implementation

            #region Helpers

            /// <summary>
            /// Indicate whether the current found array formula starts and ends within the search range.
            /// </summary>
            private bool CurrentArrayIsEnclosed
            {
                get
                {
                    bool contained = true;

                    if (this.isArrayFormula)
                    {
                        // Dereferences currentArrayAddress, so an array record must carry an extent
                        // at index 3; an empty one leaves it null and this throws.
                        contained = this.currentArrayAddress.RowNum >= this.searchRange.RowNum &&
                            this.currentArrayAddress.Row2Num <= this.searchRange.Row2Num &&
                            this.currentArrayAddress.ColumnNum >= this.searchRange.ColumnNum &&
                            this.currentArrayAddress.Column2Num <= this.searchRange.Column2Num;
                    }

                    return contained;
                }
            }

            #endregion Helpers
        }

        #endregion ResultsReader
    }

    /// <summary>
    /// Finds formulae in Excel ranges
    /// </summary>
    public class ExcelFormulaFinder
    {
        /// <summary>
        /// Excel Application object
        /// </summary>
        private readonly Application excelApp;

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="excelApp">
        /// Excel Application object
        /// </param>
        public ExcelFormulaFinder(Application excelApp)
        {
            this.excelApp = excelApp;
        }

        #endregion Construction

        #region Public methods

        /// <summary>
        /// Execute formula finder
        /// </summary>
        /// <param name="excelRange">
        /// an ExcelAddress representing the address of a range in the form
        /// "Sheet1!B9:H12".
        /// </param>
        /// <param name="value">value to find</param>
        /// <returns>An IExcelFormulaFindReader</returns>
        public IExcelFormulaFindReader Execute(ExcelAddress excelRange, string value)
        {
            IExcelFormulaFindReader returnValue;

            // A 1x1 range goes to SingleCellReader, which tests the formula directly; the range
            // reader's wraparound logic itself uses a single-cell test on the top-left cell.
            if (excelRange.ColumnNum == excelRange.Column2Num && excelRange.RowNum == excelRange.Row2Num)
            {
                returnValue = new SingleCellReader(this.excelApp, excelRange, value);
            }
            else
            {
                returnValue = new RangeFinderReader(this.excelApp, excelRange, value);
            }

            return returnValue;
        }
        #endregion Public Methods

        #region RangeFinderReader

        /// <summary>
        /// A formula reader that performs a find over a range of cells.
        /// </summary>
        private class RangeFinderReader : IExcelFormulaFindReader
        {
            /// <summary>
            /// Constructs a new RangeFinderReader.
            /// </summary>
            /// <param name="excelApp">Excel application</param>
            /// <param name="address">Range to find in</param>
            /// <param name="value">value to find</param>
            public RangeFinderReader(Application excelApp, ExcelAddress address, string value)
            {
                this.visited = new Dictionary<ExcelAddress, bool>();
                // This COM range is held until Dispose, which MoveNext also calls once the search
                // ends.
                this.searchRange = excelApp.Range[address.ToString()];
                this.value = value;
                // The top-left cell is tested up front with its own reader because Find searches
                // after the first cell of the range, so MoveNext needs to know in advance whether
                // the search will wrap back to it.
                this.firstCellMatch = new SingleCellReader(excelApp, address.Resize(1, 1), this.value).MoveNext();
            }

            #region Data Members

            /// <summary>
            /// Indicates whether this reader has been disposed
            /// </summary>
            private bool disposed;

            /// <summary>
            /// The range being searched
            /// </summary>
            private Range searchRange;

            /// <summary>
            /// A copy of the value being searched for
            /// </summary>
            private readonly string value;

            /// <summary>
            /// A flag indicating whether the first cell in the search range is a match
            /// </summary>
            private readonly bool firstCellMatch;

            /// <summary>
            /// Indicates whether the initial find has been performed
            /// </summary>
            private bool initialized;

            /// <summary>
            /// Current place in the IEnumerator
            /// </summary>
            private Range currentCell;

            /// <summary>
            /// dictionary of visited cells.
            /// </summary>
            private readonly Dictionary<ExcelAddress, bool> visited;

            #endregion Data Members

            #region IExcelFormulaFindReader implementation

            #region IExcelFormulaFindReader Interface

            /// <summary>
            /// Implements MoveNext.
            /// </summary>
            /// <returns>Whether another formula was found.</returns>
            /// This function steps through the search range implementing a wraparound series of finds, so that each formula
            /// in the search range (in row then column major order) is checked from upper left to lower right, then it checks 
            /// the first cell to see if it is a match. This is required to deal with possibly multiple "circular searches".
            public bool MoveNext()
            {
                if (!this.initialized)
                {
                    // The search looks in formulas and matches on part of the cell, so "SUM" finds
                    // "=SUM(A1)"; the omitted arguments fall back to Excel's current find
                    // settings.
                    this.currentCell = this.searchRange.Find(
                                        this.value,
                                        Missing.Value,
                                        XlFindLookIn.xlFormulas,
                                        XlLookAt.xlPart,
                                        Missing.Value,
                                        XlSearchDirection.xlNext,
                                        Missing.Value,
                                        Missing.Value,
                                        Missing.Value);

                    // When the top-left cell matches, Find starts after it and would report it
                    // last, or first on wraparound; stepping back once with FindPrevious makes
                    // iteration begin at that cell so it is visited in order and marked before the
                    // wrap.
                    if (this.firstCellMatch && this.currentCell != null)
                    {
                        // Since we're in wraparound mode we need to check whether the first cell - which has been searched for already and MUST be a match to this.value -
                        // represents the beginning of the search range. If this is true, call FindPrevious once to move to the LAST cell in the search, while retaining the automatic wraparound capability.
                        Range startCell = null;
                        try
                        {
                            startCell = this.currentCell;
                            // FindPrevious relies on the settings of the Find call just above, so
                            // nothing that runs its own find on the same application may come
                            // between them.
                            this.currentCell = this.searchRange.FindPrevious(this.currentCell);
                        }
                        finally
                        {
                            // The previous cell's COM reference is released only after the new one
                            // is obtained, because FindPrevious needs it as its starting point.
                            ExcelUtil.Release(ref startCell);
                        }
                    }

                    this.initialized = true;
                }
                else
                {
                    Range nextCell = null;
                    try
                    {
                        nextCell = this.currentCell;
                        // FindNext continues from the settings of the last Find made in the Excel
                        // session, so a search run elsewhere between MoveNext calls can change
                        // what is found.
                        this.currentCell = this.searchRange.FindNext(this.currentCell);
                    }
                    finally
                    {
                        // The released reference is the cell FindNext started from;
                        // this.currentCell already holds the new result, so releasing it here does
                        // not affect the next step.
                        ExcelUtil.Release(ref nextCell);
                    }
                }

                // Excel's Find wraps around the range and never reports an end, so the first
                // address seen twice ends iteration; the reader then disposes itself and every
                // later call returns false.
                if (this.currentCell != null && !this.CheckVisited())
                {
                    // A found cell without a formula is skipped by recursing; each step marks one
                    // more cell visited, so recursion depth is bounded by the number of distinct
                    // matching cells and ends once Find wraps back to a visited address.
                    return (bool)this.currentCell.HasFormula || this.MoveNext();
                }
                else
                {
                    this.Dispose();
                    return false;
                }
            }

            /// <summary>
            /// Implements Address.
            /// </summary>
            public ExcelAddress Address
            {
                get
                {
                    return ExcelUtil.GetAddress(this.currentCell);
                }
            }

            /// <summary>
            /// Implements Formula.
            /// </summary>
            public string Formula
            {
                get
                {
                    // Formula returns an object through COM; for a multi-cell selection this would
                    // not be a string, but currentCell is always a single found cell.
                    return this.currentCell.Formula.ToString();
                }
            }

            /// <summary>
            /// Implements cell text
            /// </summary>
            public string CellText
            {
                get
                {
                    // Text can be null through COM, so it is checked before ToString is called.
                    return this.currentCell.Text == null ? null : this.currentCell.Text.ToString();
                }
            }

            /// <summary>
            /// Implements IsArrayFormula.
            /// </summary>
            public bool IsArrayFormula
            {
                get
                {
                    return (bool)this.currentCell.HasArray;
                }
            }

            /// <summary>
            /// Implements IsArrayVertical.
            /// </summary>
            public bool IsArrayVertical
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// Implements ArrayMaxSize.
            /// </summary>
            public int ArrayMaxSize
            {
                get
                {
                    throw new NotSupportedException();
                }
            }


            #endregion IExcelFormulaFindReader Interface

            /// <summary>
            /// Returns true when the current address has been seen before and records it otherwise,
            /// so every call has a side effect and must be made once per step.
            /// </summary>
            private bool CheckVisited()
            {
                ExcelAddress currentAddress = this.Address;

                if (this.visited.ContainsKey(currentAddress))
                {
                    return true;
                }
                else
                {
                    this.visited.Add(currentAddress, true);
                    return false;
                }
            }

            #region IDisposable Interface

            /// <summary>
            /// Implementation of IDisposable
            /// </summary>
            public void Dispose()
            {
                if (!this.disposed)
                {
                    // The flag is set before releasing so the Dispose call that MoveNext makes
                    // when the search ends can be followed by a caller's Dispose without double
                    // release.
                    this.disposed = true;

                    // Clean up our local variables afterwards
                    ExcelUtil.Release(ref this.searchRange);
                    // After this, Address, Formula and the other properties throw or fail because
                    // currentCell is no longer set.
                    ExcelUtil.Release(ref this.currentCell);

                    GC.SuppressFinalize(this);
                }
            }

            #endregion IDisposable Interface

            #endregion IExcelFormulaFindReader implementation
        }

        #endregion RangeFinderReader

        #region SingleCellReader

        /// <summary>
        /// Utility class; works on a single range (which must be 1x1).
        /// </summary>
        private class SingleCellReader : IExcelFormulaFindReader
        {
            /// <summary>
            /// Constructor for SingleCellReader
            /// </summary>
            /// <param name="excelApp">Excel application</param>
            /// <param name="address">Address of single cell to read from</param>
            /// <param name="value">The value being looked for.</param>
            public SingleCellReader(Application excelApp, ExcelAddress address, string value)
            {
                // The value is escaped so it is matched as literal text; matching ignores case.
                this.valueFindRegex = new Regex(Regex.Escape(value), RegexOptions.Compiled | RegexOptions.IgnoreCase);
                // The COM range is released in the finally block right after its properties are
                // copied, so the reader keeps no reference to Excel.
                Range cell = excelApp.Range[address.ToString()];

                try
                {
                    this.address = ExcelUtil.GetAddress(cell);
                    this.formula = cell.Formula.ToString();
                    this.cellText = cell.Text.ToString();
                    this.isArrayFormula = (bool)cell.HasArray;
                    this.hasFormula = (bool)cell.HasFormula;
                }
                finally
                {
                    ExcelUtil.Release(ref cell);
                }
            }

            /// <summary>
            /// address of cell being searched
            /// </summary>
            private readonly ExcelAddress address;

            /// <summary>
            /// formula of cell being searched
            /// </summary>
            private readonly string formula;

            /// <summary>
            /// cell text
            /// </summary>
            private readonly string cellText;

            /// <summary>
            /// flag to indicate whether formula is an array formula
            /// </summary>
            private readonly bool isArrayFormula;

            /// <summary>
            /// flag to indicate whether the cell holds a formula, not a constant
            /// </summary>
            private readonly bool hasFormula;

            /// <summary>
            /// Regex used to find search value in formula
            /// </summary>
            private readonly Regex valueFindRegex;

            /// <summary>
            /// Indicates whether we've read from this reader yet
            /// </summary>
            private bool initialized;

            #region IExcelFormulaFindReader implementation

            #region IExcelFormulaFindReader Interface

            /// <summary>
            /// MoveNext implementation (trivial, as reader has one element at most).
            /// </summary>
            /// <returns>Whether the reader has been opened before.</returns>
            public bool MoveNext()
            {
                if (this.initialized)
                {
                    return false;
                }
                else
                {
                    this.initialized = true;
                    // A cell holding no formula still has formula text, so, as in the range reader,
                    // only a cell with a formula is a match.
                    return this.hasFormula && this.formula != null && this.valueFindRegex.IsMatch(this.formula);
                }
            }

            /// <summary>
            /// Implements Address.
            /// </summary>
            public ExcelAddress Address
            {
                get
                {
                    return address;
                }
            }

            /// <summary>
            /// Implements Formula.
            /// </summary>
            public string Formula
            {
                get
                {
                    return formula;
                }
            }

            /// <summary>
            /// Implements CellText.
            /// </summary>
            public string CellText
            {
                get
                {
                    return cellText;
                }
            }

            /// <summary>
            /// Implements IsArrayFormula.
            /// </summary>
            public bool IsArrayFormula
            {
                get
                {
                    return this.isArrayFormula;
                }
            }

            /// <summary>
            /// Implements IsArrayVertical
            /// </summary>
            public bool IsArrayVertical
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// Implements ArrayMaxSize
            /// </summary>
            public int ArrayMaxSize
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            #endregion IExcelFormulaFindReader Interface

            #region IDisposable Interface

            private bool disposed = false;

            /// <summary>
            /// Implementation of IDisposable
            /// </summary>
            public void Dispose()
            {
                if (!disposed)
                {
                    this.disposed = true;
                    GC.SuppressFinalize(this);
                }
            }

            #endregion IDisposable Interface

            #endregion IExcelFormulaFindReader implementation
        }

        #endregion SingleCellReader
    }
}
