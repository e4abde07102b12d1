namespace Talrotro.Util
{
    using System;

    /// <summary>
    /// Provide a sequentual search for the header cells where header cell is A1:A1 style address
    /// that contains a formula starting with connector call (e.g. "=BDP...")
    /// </summary>
    public interface IExcelFormulaFindReader : IDisposable
    {
        /// <summary>
        /// Moves to the next header cell in the sequence and returns 'true'
        /// in case of success. Otherwise returns 'false' and the state of the reader
        /// remains unchanged.
        /// </summary>
        bool MoveNext();

        /// <summary>
        /// Valid only after MoveNext has returned true; reflects the current header cell.
        /// </summary>
        ExcelAddress Address { get; }

        /// <summary>
        /// Returns the formula of the header cell it it has one too.
        /// Formula like '=XIRR(B3:B12;C3:C12)' should be handled by the special processing logic.
        /// </summary>
        string Formula { get; }

        /// <summary>
        /// Returns the cell text reported by the application (Excel)
        /// </summary>
        string CellText { get; }

        /// <summary>
        /// Returns true if the formula is array formula (e.g. originally surrounded by curly brackets
        /// and entered into the sheet with Ctrl+Shift+Enter)
        /// </summary>
        bool IsArrayFormula { get; }

        /// <summary>
        /// Is is true then MaxArraySize determines max.number of rows.
        /// Otherwise MaxArraySize determies
        /// </summary>
        bool IsArrayVertical { get; }

        /// <summary>
        /// Returns hard-coded limit on the formula array size.
        /// See ARRAYBDPMAXSIZE.
        /// </summary>
        int ArrayMaxSize { get; }
    }
}
