/*
 * Converts address strings into Offset values.
 */
namespace Talrotro.Util
{
    public interface IAddressResolver
    {
        /// <summary>
        /// Besides the offset, it reports through out flags whether the row and column parts are
        /// absolute.
        /// </summary>
        Offset ResolveAddress(string address, out bool rowAbsolute, out bool columnAbsolute);

        bool ResolveAddressRange(string address, out Offset startOffset, out Offset endOffset);
    }
}
