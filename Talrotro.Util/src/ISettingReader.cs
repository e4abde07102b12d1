namespace Talrotro.Util
{
    using System;

    /// <summary>
    /// Provides read access to a value that might be updated.
    /// </summary>
    public interface ISettingReader<T>
    {
        /// <summary>
        /// Raised with the new value after the setting changes.
        /// </summary>
        event Action<T> Updated;

        T Value { get; }
    }
}
