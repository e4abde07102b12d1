/*
 * Forward-only enumerator over an object array, used to enumerate a DataMatrix's rows. Position
 * starts before the first element, and MoveNext advances it. Reading Current outside the array
 * raises InvalidOperationException, as the IEnumerator contract requires.
 */
using System;
using System.Collections;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>Generic enumerator.</summary>
    internal class GenericEnumerator : IEnumerator
    {
        private readonly object[] _list;

        private int _position = -1;

        public GenericEnumerator(object[] list)
        {
            this._list = list;
        }

        public bool MoveNext()
        {
            _position++;
            // Position keeps growing past the end, so every later call still returns false.
            return (_position < _list.Length);
        }

        public void Reset()
        {
            _position = -1;
        }

        public object Current
        {
            get
            {
                try
                {
                    // Reading before the first MoveNext, at position −1, or after the end throws
                    // IndexOutOfRangeException. That is rethrown as InvalidOperationException.
                    return _list[_position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
