/*
 * Parameterless exception the key/value readers throw when entries cannot be paired.
 */
using System;

namespace Talrotro.Util.Collections
{
    public class KeyValueReaderException : Exception
    {
        public KeyValueReaderException() : base()
        {
        }
    }
}
