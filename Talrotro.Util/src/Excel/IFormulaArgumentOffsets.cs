/*
 * Turns a formula string into an array of Offset values.
 */
namespace Talrotro.Util.Excel
{
    public interface IFormulaArgumentOffsets
    {
        Offset[] Offsets(string formula);
    }
}
