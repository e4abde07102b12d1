namespace Talrotro.ExpressData
{
    /// <summary>
    /// Stores the location of a model input/output
    /// </summary>
    public class ModelReference
    {
        /// <summary>
        /// The input name
        /// </summary>
        public string name;
        /// <summary>
        /// The report that owns the input
        /// </summary>
        public IReportDataExpressData report;
        /// <summary>
        /// The row of the input/output cell on the axis where it aligns with the view
        /// </summary>
        public int rowLocal;
        /// <summary>
        /// The column of the input/output cell on the axis where it aligns with the view
        /// </summary>
        public int columnLocal;
        /// <summary>
        /// The row of the input/output cell in global coordinates
        /// </summary>
        public int rowGlobal;
        /// <summary>
        /// The column of the input/output cell in global coordinates
        /// </summary>
        public int columnGlobal;

        /// <summary>
        /// Creates an new model input/output
        /// </summary>
        /// <param name="name">The name of the input</param>
        /// <param name="report">The report that owns the input</param>
        /// <param name="columnLocal">The column of the input cell on the axis</param>
        /// <param name="rowLocal">The row of the input cell on the axis</param>
        public ModelReference(string name, IReportDataExpressData report, int columnLocal, int rowLocal)
        {
            // Global coordinates always start at zero here; nothing in this constructor derives
            // them from the local position, so they must be assigned separately before use.
            this.rowGlobal = this.columnGlobal = 0;
            // Note the parameter order is column before row, the reverse of the field
            // declarations; swapping arguments at a call site compiles silently and transposes the
            // cell.
            this.columnLocal = columnLocal;
            this.rowLocal = rowLocal;
            // Name and report are stored as given with no null check, so a null name or report is
            // accepted here.
            this.name = name;
            this.report = report;
        }
    }

    /// <summary>
    /// Stores the location of a view cell
    /// </summary>
    public struct ViewReference
    {
        /// <summary>
        /// The row of the view cell in local coordinates
        /// </summary>
        public int row;
        /// <summary>
        /// The column of the view cell in local coordinates
        /// </summary>
        public int column;
        /// <summary>
        /// The pre-computed value of the view cell, to compare with the systems calcuated value
        /// </summary>
        public string defaultValue;
    }
}
