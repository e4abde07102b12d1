/*
 * Gives read-only indexed access to a counted list of strings.
 */
namespace Talrotro.Util.Collections
{
    public interface IStringList
    {
        int Count { get; }

        string this[int index] { get; }
    }
}
