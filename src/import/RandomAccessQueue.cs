/*
 * A first-in first-out queue of fixed capacity, kept in a ring buffer, whose items can also be
 * read by their position from the oldest. Enqueue on a full queue and Dequeue on an empty one
 * throw InvalidOperationException.
 */
using System;

namespace Tobii.Ivt.import
{
    /// <summary>
    /// A fixed-capacity queue whose items can be read by index, 0 being the oldest.
    /// </summary>
    /// <typeparam name="T">The type of the queued items.</typeparam>
    internal sealed class RandomAccessQueue<T>
    {
        private readonly T[] _items;
        private int _head;
        private int _count;

        private RandomAccessQueue(int size)
        {
            _items = new T[size];
        }

        /// <summary>
        /// Creates an empty queue that can hold at most size items.
        /// </summary>
        /// <param name="size">The capacity of the queue.</param>
        public static RandomAccessQueue<T> NewFixedSizeQueue(int size)
        {
            return new RandomAccessQueue<T>(size);
        }

        /// <summary>
        /// Gets the number of items in the queue.
        /// </summary>
        public int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// Adds an item after the newest one.
        /// </summary>
        /// <exception cref="InvalidOperationException">The queue is full.</exception>
        public void Enqueue(T item)
        {
            if (_count == _items.Length)
            {
                throw new InvalidOperationException("The queue is full.");
            }

            _items[(_head + _count) % _items.Length] = item;
            _count++;
        }

        /// <summary>
        /// Removes and returns the oldest item.
        /// </summary>
        /// <exception cref="InvalidOperationException">The queue is empty.</exception>
        public T Dequeue()
        {
            if (_count == 0)
            {
                throw new InvalidOperationException("The queue is empty.");
            }

            var item = _items[_head];
            _items[_head] = default(T);
            _head = (_head + 1) % _items.Length;
            _count--;
            return item;
        }

        /// <summary>
        /// Gets the item at the given position, 0 being the oldest.
        /// </summary>
        /// <param name="index">The position from the oldest item.</param>
        public T ElementAt(int index)
        {
            return _items[(_head + index) % _items.Length];
        }
    }
}
