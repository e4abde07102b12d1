namespace Talrotro.Util
{
    /// <summary>
    /// A lightweight version of <see cref="ExcelFormula"/> that keeps the original formula text.
    /// </summary>
    public class ExcelFormulaExt : ExcelFormula
    {
        /// <summary>
        /// Kept so that ToString, Equals and GetHashCode work on the exact text given, not on the
        /// text rebuilt from the parse.
        /// </summary>
        private readonly string OrigFormula;

        #region Constructors
        /// <summary>
        /// Construct whilst using the default CSVReader.
        /// </summary>
        /// <param name="formula">Formula to parse.</param>
        public ExcelFormulaExt(string formula) : this(formula, new CSVReader())
        {
        }
        /// <summary>
        /// Parses with throwOnPartialCapture set to false.
        /// </summary>
        public ExcelFormulaExt(string formula, ICSVReader csvReader) : base(formula, false, csvReader)
        {
            OrigFormula = formula;
        }
        #endregion
        #region Overriden - ToString / Equals / GetHashCode
        /// <summary>
        /// Override of <see cref="System.Object.ToString()"/>.
        /// </summary>
        /// <returns>The original formula provided to the constructor.</returns>
        public override string ToString()
        {
            return OrigFormula;
        }
        /// <summary>
        /// Override of <see cref="System.Object.Equals(System.Object)"/>.
        /// </summary>
        /// <param name="obj"><see cref="System.Object"/> to which to compare.</param>
        /// <returns><see cref="System.Boolean"/> indicating equality with the object.</returns>
        public override bool Equals(object obj)
        {
            var formula = obj as ExcelFormulaExt;
            if (formula == null) return false;
            return ToString() == formula.ToString();
        }
        /// <summary>
        /// Override of <see cref="System.Object.GetHashCode()"/>
        /// </summary>
        /// <returns><see cref="System.Int32"/> indicating the hash for this object.</returns>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
        #endregion
        #region Equality and Inequality
        /// <summary>
        /// Override of operator "==".
        /// </summary>
        /// <param name="first">The left <see cref="ExcelFormulaExt"/> object.</param>
        /// <param name="second">The right <see cref="ExcelFormulaExt"/> object.</param>
        /// <returns><see cref="System.Boolean"/> indicating whether the formulae are equal.</returns>
        public static bool operator ==(ExcelFormulaExt first, ExcelFormulaExt second)
        {
            // The casts to object avoid calling this operator again, which would recurse without
            // end.
            if ((object)first != null) return first.Equals(second);      // (x == null) = false
            if ((object)second != null) return second.Equals(first);   // (null == x) = false
            return true;								                // (null == null) = true
        }
        /// <summary>
        /// Override of operator "!=".
        /// </summary>
        /// <param name="first">The left <see cref="ExcelFormulaExt"/> object.</param>
        /// <param name="second">The right <see cref="ExcelFormulaExt"/> object.</param>
        /// <returns><see cref="System.Boolean"/> indicating whether the formulae are not equal.</returns>
        public static bool operator !=(ExcelFormulaExt first, ExcelFormulaExt second)
        {
            return !(first == second); // (x != null) = true, (null != x) = true, (null != null) = false
        }
        #endregion
    }
}
