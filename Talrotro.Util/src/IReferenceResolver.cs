/*
 * Builds reference strings from one Offset or a pair, applying absolute row and column flags.
 */
namespace Talrotro.Util
{
    public interface IReferenceResolver
    {
        string Resolve(Offset offset, bool rowAbsolute, bool columnAbsolute);

        string ResolveRange(Offset offset1, Offset offset2, bool rowAbsolute, bool columnAbsolute);
    }
}
