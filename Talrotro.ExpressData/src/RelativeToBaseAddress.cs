/*
 * One use of a named parameter by a cell: the report and local position that hold it, and a global
 * position that starts at 0 until AddModelInfo fills it in.
 */
namespace Talrotro.ExpressData {
    public class RelativeToBaseAddress {
        public string name;
        public IReportDataExpressData report;
        public int rowLocal;
        public int columnLocal;
        public int rowGlobal;
        public int columnGlobal;

        public RelativeToBaseAddress(string name, IReportDataExpressData report, int columnLocal, int rowLocal) {
            rowGlobal = columnGlobal = 0;
            this.columnLocal = columnLocal;
            this.rowLocal = rowLocal;
            this.name = name;
            this.report = report;
        }
    }

}
