using Talrotro.OfficeTools.WPF.Controls.Renderer;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>This class hold the column info for a DataMatrix object.</summary>
    public class MatrixColumn
    {
        public string Name { get; set; }

        public CellTemplateType CellTemplate { get; set; }

        public string StringFormat { get; set; }

        public override string ToString()
        {
            // A column converted to text shows as its name, and as null when the column is
            // unnamed.
            return Name;
        }
    }
}
