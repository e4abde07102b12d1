/*
 * Contract for a double-ended queue: Head and Tail read the two ends, and each end has its own
 * enqueue and dequeue.
 */
namespace Talrotro.OfficeTools.LinkManagerUI.Utils
{
    public interface IDeque<T>
    {
        T Head
        {
            get;
        }

        T Tail
        {
            get;
        }

        T DequeueHead();
        T DequeueTail();

        void EnqueueHead(T item);
        void EnqueueTail(T item);
    }
}
