/*
 * Extensions that walk a peekable consumer through one run of usable gaze samples: each returned
 * iterator moves the consumer on and yields its items for as long as the next item passes the
 * test, and stops before the first that fails without taking it, so the caller can handle that
 * item itself. Disposing a returned iterator leaves the consumer untouched.
 */
using System;
using System.Collections.Generic;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    internal static class ValidListIteratorExtensions
    {
        /// <summary>
        /// Moves the consumer on through the following run of items that are valid.
        /// </summary>
        /// <param name="iterator">The consumer to move.</param>
        /// <returns>The items of the run; the first invalid item is left as the consumer's next item.</returns>
        public static IEnumerator<CombinedGazeData> GetValidListIterator(this PeekableConsumerEnumerator<CombinedGazeData> iterator)
        {
            return IterateWhileNextMatches(iterator, gazeData => gazeData.IsValid);
        }

        /// <summary>
        /// Moves the consumer on through the following run of items that have a valid gaze direction.
        /// </summary>
        /// <param name="iterator">The consumer to move.</param>
        /// <returns>The items of the run; the first item without a valid direction is left as the consumer's next item.</returns>
        public static IEnumerator<CombinedGazeData> GetValidDirectionListIterator(this PeekableConsumerEnumerator<CombinedGazeData> iterator)
        {
            return IterateWhileNextMatches(iterator, gazeData => gazeData.HasValidDirection());
        }

        private static IEnumerator<CombinedGazeData> IterateWhileNextMatches(PeekableConsumerEnumerator<CombinedGazeData> iterator, Func<CombinedGazeData, bool> predicate)
        {
            while (iterator.HasNext() && predicate(iterator.PeekNext()))
            {
                iterator.MoveNext();
                yield return iterator.Current;
            }
        }
    }
}
