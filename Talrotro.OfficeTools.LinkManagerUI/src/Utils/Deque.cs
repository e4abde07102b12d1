/*
 * Wraps a LinkedList<T> so items can be added and removed at either end in constant time. Head and
 * Tail only read a value; the Dequeue methods read it and remove it.
 */
using System.Collections.Generic;

namespace Talrotro.OfficeTools.LinkManagerUI.Utils
{
    /// <summary>
    /// Double-ended queue over a linked list. Not thread-safe: CommandDeque locks around it.
    /// </summary>
    public class Deque<T> : IDeque<T>
    {
        private readonly LinkedList<T> _items = new LinkedList<T>();

        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// On an empty deque First is null, so Head, Tail and both Dequeue methods throw
        /// NullReferenceException. Check Count first.
        /// </summary>
        public T Head
        {
            get { return _items.First.Value; }
        }

        public T Tail
        {
            get { return _items.Last.Value; }
        }

        public T DequeueHead()
        {
            // The value is read before RemoveFirst, because the node is detached afterwards.
            T item = _items.First.Value;
            _items.RemoveFirst();
            return item;
        }

        public T DequeueTail()
        {
            T item = _items.Last.Value;
            _items.RemoveLast();
            return item;
        }

        public void EnqueueHead(T item)
        {
            _items.AddFirst(item);
        }

        public void EnqueueTail(T item)
        {
            _items.AddLast(item);
        }

        public void Clear()
        {
            _items.Clear();
        }
    }
}
