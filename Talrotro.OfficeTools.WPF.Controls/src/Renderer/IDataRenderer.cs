/*
 * Receives the rows and column names of a result, together with flags and the cell template kind,
 * to lay them out.
 */
using System.Collections.Generic;

namespace Talrotro.OfficeTools.WPF.Controls.Renderer
{
    public interface IDataRenderer
    {
        void OnDataLayout(List<object[]> rows, List<string> columns, bool hasBulkFields, bool hasSegments, CellTemplateType cellTemplateType);
    }
}
