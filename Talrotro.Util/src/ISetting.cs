/*
 * Layers a writable value and a default value over the read-only setting reader.
 */
namespace Talrotro.Util
{
    public interface ISettingDefault<T> : ISetting<T>, ISettingReader<T>
    {
        T DefaultValue { get; }
    }

    public interface ISetting<T> : ISettingReader<T>
    {
        /// <summary>
        /// The new modifier hides the reader's get-only Value so that this interface adds a setter.
        /// </summary>
        new T Value { get; set; }
    }
}
