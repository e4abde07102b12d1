namespace Talrotro.Util.Collections
{
    /// <summary>
    /// To be used in case when a KeyValue collection enumeration cannot be performed using IEnumerable
    /// (when a collection should be able to change, such as ImageDB).
    /// </summary>
    public interface IKeyValueReader
    {
        /// <summary>
        /// Meaningful only after MoveNext has returned true.
        /// </summary>
        KeyValue Current { get; }

        /// <summary>
        /// Returns false once entries are exhausted; the collection may change during reading.
        /// </summary>
        bool MoveNext();
    }
}
