/*
 * Lets several consumers read one source sequence, each at its own pace, while the source is
 * enumerated only once. Items are pulled from the source one at a time, only when the foremost
 * consumer (or one of its look-aheads) asks for an item not yet read, and are kept in a shared
 * buffer indexed by their position in the source. Every consumer starts at the first item, so
 * nothing is dropped until CompleteAddingConsumers has been called; after that the items that
 * every live consumer has moved past are trimmed away. The source enumerator is disposed when the
 * source ends, or when adding is complete and no live consumer is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tobii.Ivt.import
{
    /// <summary>
    /// Shares one lazily read source between several consumers, each enumerating it from the start at its own pace.
    /// </summary>
    /// <typeparam name="T">The type of the items in the source.</typeparam>
    internal sealed class MultiConsumerEnumerable<T> : IEnumerable<T>
    {
        private readonly IEnumerable<T> _source;
        private readonly List<T> _buffer;
        private readonly List<PeekableConsumerEnumerator<T>> _consumers = new List<PeekableConsumerEnumerator<T>>();
        private IEnumerator<T> _sourceEnumerator;
        private bool _sourceEnded;
        private bool _addingCompleted;

        // Source index of the item held in _buffer[0].
        private int _firstBufferedIndex;

        /// <summary>
        /// Creates a multi-consumer view of the source.
        /// </summary>
        /// <param name="source">The sequence to share; it is enumerated at most once.</param>
        public MultiConsumerEnumerable(IEnumerable<T> source)
        {
            _source = source;
            _buffer = new List<T>();
        }

        /// <summary>
        /// Creates a multi-consumer view of the source with a pre-sized shared buffer.
        /// </summary>
        /// <param name="source">The sequence to share; it is enumerated at most once.</param>
        /// <param name="capacity">The initial capacity of the shared buffer.</param>
        public MultiConsumerEnumerable(IEnumerable<T> source, int capacity)
        {
            _source = source;
            _buffer = new List<T>(capacity);
        }

        /// <summary>
        /// Adds a new consumer, positioned before the first item of the source.
        /// </summary>
        /// <exception cref="InvalidOperationException">CompleteAddingConsumers has already been called.</exception>
        public PeekableConsumerEnumerator<T> GetEnumerator()
        {
            if (_addingCompleted)
            {
                throw new InvalidOperationException("No consumers can be added after CompleteAddingConsumers has been called.");
            }

            var consumer = new PeekableConsumerEnumerator<T>(this);
            _consumers.Add(consumer);
            return consumer;
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Marks that no more consumers will be added, so buffered items can be released once
        /// every live consumer has moved past them. Calling it again has no further effect.
        /// </summary>
        public void CompleteAddingConsumers()
        {
            if (_addingCompleted)
            {
                return;
            }

            _addingCompleted = true;
            Trim();
        }

        /// <summary>
        /// Gets the item at the given source index, reading the source up to it if needed.
        /// Returns false if the source ends before that index.
        /// </summary>
        internal bool TryGetItem(int index, out T item)
        {
            while (index >= _firstBufferedIndex + _buffer.Count && !_sourceEnded)
            {
                if (_sourceEnumerator == null)
                {
                    _sourceEnumerator = _source.GetEnumerator();
                }

                if (_sourceEnumerator.MoveNext())
                {
                    _buffer.Add(_sourceEnumerator.Current);
                }
                else
                {
                    _sourceEnded = true;
                    DisposeSource();
                }
            }

            if (index < _firstBufferedIndex + _buffer.Count)
            {
                item = _buffer[index - _firstBufferedIndex];
                return true;
            }

            item = default(T);
            return false;
        }

        /// <summary>
        /// Called by a consumer when it is disposed; it no longer holds any item back.
        /// </summary>
        internal void ConsumerDisposed(PeekableConsumerEnumerator<T> consumer)
        {
            _consumers.Remove(consumer);
            Trim();
        }

        /// <summary>
        /// Once adding is complete, drops the buffered items every live consumer has moved past.
        /// </summary>
        internal void Trim()
        {
            if (!_addingCompleted)
            {
                return;
            }

            if (_consumers.Count == 0)
            {
                _firstBufferedIndex += _buffer.Count;
                _buffer.Clear();
                _sourceEnded = true;
                DisposeSource();
                return;
            }

            // Each consumer still needs the item after its Current, and everything beyond it.
            var firstNeededIndex = int.MaxValue;
            foreach (var consumer in _consumers)
            {
                firstNeededIndex = Math.Min(firstNeededIndex, consumer.Position + 1);
            }

            var releasable = Math.Min(firstNeededIndex - _firstBufferedIndex, _buffer.Count);
            if (releasable > 0)
            {
                _buffer.RemoveRange(0, releasable);
                _firstBufferedIndex += releasable;
            }
        }

        private void DisposeSource()
        {
            if (_sourceEnumerator != null)
            {
                _sourceEnumerator.Dispose();
                _sourceEnumerator = null;
            }
        }
    }

    /// <summary>
    /// One consumer of a <see cref="MultiConsumerEnumerable{T}" />, able to peek and look ahead without moving.
    /// </summary>
    /// <typeparam name="T">The type of the items in the source.</typeparam>
    internal sealed class PeekableConsumerEnumerator<T> : IPeekableEnumerator<T>
    {
        private readonly MultiConsumerEnumerable<T> _owner;
        private T _current;

        internal PeekableConsumerEnumerator(MultiConsumerEnumerable<T> owner)
        {
            _owner = owner;
            Position = -1;
        }

        /// <summary>
        /// Source index of Current; -1 before the first MoveNext.
        /// </summary>
        internal int Position { get; private set; }

        /// <summary>
        /// Gets the item the consumer is positioned at.
        /// </summary>
        public T Current
        {
            get { return _current; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// Moves to the next item, reading it from the source if no other consumer has yet.
        /// </summary>
        /// <returns>False if the source has no more items.</returns>
        public bool MoveNext()
        {
            T next;
            if (!_owner.TryGetItem(Position + 1, out next))
            {
                return false;
            }

            Position++;
            _current = next;
            _owner.Trim();
            return true;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">Always.</exception>
        public void Reset()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Tells whether there is an item after Current, reading the source if needed.
        /// </summary>
        public bool HasNext()
        {
            T next;
            return _owner.TryGetItem(Position + 1, out next);
        }

        /// <summary>
        /// Gets the item after Current without moving.
        /// </summary>
        /// <exception cref="InvalidOperationException">There is no item after Current.</exception>
        public T PeekNext()
        {
            T next;
            if (!_owner.TryGetItem(Position + 1, out next))
            {
                throw new InvalidOperationException("There is no next item.");
            }

            return next;
        }

        /// <summary>
        /// Lazily enumerates the items after Current, in order, without moving this consumer.
        /// The consumer should not move past the look-ahead while it is being read.
        /// </summary>
        public IEnumerable<T> LookAhead()
        {
            var index = Position + 1;
            T item;
            while (_owner.TryGetItem(index, out item))
            {
                yield return item;
                index++;
            }
        }

        /// <summary>
        /// Removes this consumer, so it no longer holds any buffered item back.
        /// </summary>
        public void Dispose()
        {
            _owner.ConsumerDisposed(this);
        }
    }
}
