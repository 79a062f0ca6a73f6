/*
 * Extension helpers over sequences: they test for emptiness, take and split runs, merge
 * neighbours, build pairs and triplets, zip two sequences, remove duplicates, hash, and copy into
 * arrays or read-only collections. Helpers built with yield or LINQ chains are lazy. Their bodies
 * and any exceptions run only when the result is enumerated, and each new enumeration runs them
 * again. The other helpers run at once. Split relies on ToArray to copy each finished chunk,
 * AsTriplets and ForEachConsecutivePair are built on the triplet and pair iterators, and
 * UniqueOrDefault is built on DistinctBy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tobii.Ivt.import
{
    public static class Enumerables
    {
        /// <summary>
        /// Similar to Linq's TakeWhile, except that the item that causes the predicate to return false is included in the result.
        /// </summary>
        /// <typeparam name="T">The type of the elements of <see cref="me" />.</typeparam>
        /// <param name="me">A sequence to return elements from.</param>
        /// <param name="predicate">A function to test each element for a condition.</param>
        /// <returns>An <see cref="IEnumerable{T}" /> that contains the elements from the input sequence that occur before the element at which the test no longer passes.</returns>
        public static IEnumerable<T> InclusiveTakeWhile<T>(this IEnumerable<T> me, Predicate<T> predicate)
        {
            // Stops at the first failing item but still yields it: for 1, 2, 5, 3 with x < 4 the
            // result is 1, 2, 5. If every item passes, the whole sequence comes back.
            foreach (var item in me)
            {
                if (!predicate(item))
                {
                    yield return item;
                    yield break;
                }

                yield return item;
            }
        }

        /// <summary>
        /// Check if IEnumerable is empty
        /// </summary>
        /// <typeparam name="T">The type of the elements of <see cref="me" />.</typeparam>
        /// <param name="me">The IEnumerable to check if empty</param>
        /// <returns>True if enumerable is empty otherwise False</returns>
        /// 
        public static bool IsEmpty<T>(this IEnumerable<T> me)
        {
            // Each cast looks for a Count that can be read without enumerating. Only a plain
            // sequence falls through to Any, which starts an enumeration and can consume the first
            // item of a one-shot source.
            var readOnlyCollection = me as IReadOnlyCollection<T>;
            if (readOnlyCollection != null)
            {
                return readOnlyCollection.Count == 0;
            }

            var collection = me as ICollection<T>;
            if (collection != null)
            {
                return collection.Count == 0;
            }

            var defaultCollection = me as ICollection;
            if (defaultCollection != null)
            {
                return defaultCollection.Count == 0;
            }

            return !me.Any();
        }

        /// <summary>
        /// Check if IEnumerable is empty or null
        /// </summary>
        /// <typeparam name="T">The type of the elements in the IEnumerable</typeparam>
        /// <param name="me">The IEnumerable to check if empty or null</param>
        /// <returns>True if enumerable is empty or null otherwise False</returns>
        /// 
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> me)
        {
            // A null sequence counts as empty here, whereas IsEmpty on null reaches Any, which
            // throws ArgumentNullException.
            return me == null || me.IsEmpty();
        }

        /// <summary>
        /// Check if none of the items in IEnumerable matches a condition
        /// </summary>
        /// <typeparam name="T">The type of the elements in the IEnumerable</typeparam>
        /// <param name="me">The IEnumerable to check</param>
        /// <param name="criteria">The function to test each element for a condition</param>
        /// <returns>True if none of the elements matches the condition otherwise False</returns>
        /// 
        public static bool None<T>(this IEnumerable<T> me, Func<T, bool> criteria)
        {
            // An empty sequence gives true, because Any finds nothing.
            return !me.Any(criteria);
        }

        /// <summary>
        /// Returns an enumerable collection that circularly iterates over the first element again at the end of enumeration.
        /// </summary>
        /// <typeparam name="T">The types of the elements of <see cref="me" />.</typeparam>
        /// <param name="me">A sequence to circularly return elements from.</param>
        /// <returns>An <see cref="IEnumerable{T}" /> that contains the elements from the source sequence and the first element in the list.</returns>
        /// 
        public static IEnumerable<T> Circularly<T>(this IEnumerable<T> me)
        {
            // me.First() runs when Circularly is called, not when the result is enumerated, so an
            // empty source throws InvalidOperationException at once. The source is then enumerated
            // again by Concat. For 1, 2, 3 the result is 1, 2, 3, 1.
            return me.Concat(new List<T> { me.First() });
        }

        /// <summary>
        /// Returns the first element of a sequence, or none if the sequence contains no elements.
        /// </summary>
        /// <typeparam name="T">The type of the elements of <see cref="me" />.</typeparam>
        /// <param name="me">The sequence to return the first element of.</param>
        /// <returns>An <see cref="IEnumerable{T}" /> of either containing the first result of the sequence or none if empty.</returns>
        /// 
        public static IEnumerable<T> FirstOrNone<T>(this IEnumerable<T> me)
        {
            // Returns zero or one items instead of a default value, so a missing element can be
            // told apart from an element that equals default.
            return me.Take(1);
        }

        /// <summary>
        /// Returns the first element of a sequence that satisfies a specified condition or none if no such element is found or none if the sequence contains no elements.
        /// </summary>
        /// <typeparam name="T">The type of the elements of <see cref="me" />.</typeparam>
        /// <param name="me">The sequence to return the first element of.</param>
        /// <param name="predicate">The function to test each element if it matches the condition</param>
        /// <returns>An <see cref="IEnumerable{T}" /> of either containing the first result of the sequence matching the condition or none if empty or no matches.</returns>
        /// 
        public static IEnumerable<T> FirstOrNone<T>(this IEnumerable<T> me, Func<T, bool> predicate)
        {
            return me.Where(predicate).Take(1);
        }

        /// <summary>
        /// Convert a nested IEnumerable into a single flatten IEnumerable
        /// </summary>
        /// <typeparam name="T">The type of the nested elements in an IEnumerable</typeparam>
        /// <param name="me">The nested IEnumerable</param>
        /// <returns>A single flatten IEnumerable</returns>
        /// 
        public static IEnumerable<T> Flatten<T>(this IEnumerable me)
        {
            // Every outer element must be an IEnumerable<T>, or Cast throws InvalidCastException
            // during enumeration; { {1, 2}, {3} } gives 1, 2, 3.
            return me.Cast<IEnumerable<T>>().SelectMany(item => item);
        }

        /// <summary>
        /// Returns the maximum value in a sequence of integer values or zero if the sequence contains no elements.
        /// </summary>
        /// <param name="me">A sequence of integer values to determine the maximum value of.</param>
        /// <returns>The maximum value in the sequence or zero if the sequence contains no elements.</returns>
        /// 
        public static int MaxOrZero(this IEnumerable<int> me)
        {
            // The source is enumerated twice, once by Any and once by Max, so it must be
            // repeatable. Negative maxima are returned as they are: -3, -1 gives -1, while an
            // empty sequence gives 0.
            return !me.Any() ? 0 : me.Max();
        }

        /// <summary>
        /// Splits the enumerable into chunks based on when a described item is encountered.
        /// </summary>
        /// <typeparam name="T">The type of the elements of <see cref="me" />.</typeparam>
        /// <param name="me">The collection to split into chunks.</param>
        /// <param name="splitOn">Criteria to identify when a chunk should be split into a separate chunk.</param>
        /// <returns>A new collection of lists with the original items split into chunks.</returns>
        /// 
        public static IEnumerable<IReadOnlyList<T>> Split<T>(this IEnumerable<T> me, Func<T, bool> splitOn)
        {
            // One buffer is reused for every chunk, which is why finished chunks are copied before
            // it is cleared.
            var currentItems = new List<T>();
            foreach (var item in me)
            {
                // Items matching splitOn are separators and are dropped. Runs of separators, and
                // separators at the start or end, never produce empty chunks: 1, 0, 2, 3, 0, 0, 4
                // split on 0 gives [1], [2, 3], [4].
                if (!splitOn(item))
                {
                    currentItems.Add(item);
                }
                else if (!currentItems.IsEmpty())
                {
                    // Copied before Clear, because the consumer keeps the returned chunk while the
                    // buffer is reused.
                    yield return currentItems.ToArray(currentItems.Count);
                    currentItems.Clear();
                }
            }

            if (!currentItems.IsEmpty())
            {
                // The last chunk is the buffer itself rather than a copy, since nothing clears or
                // refills it after this point.
                yield return currentItems;
            }
        }

        /// <summary>
        /// Produces pairs of elements from two enumerables.
        /// </summary>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        /// <typeparam name="TResult">The type of the elements of combines.</typeparam>
        /// <param name="source">An IEnumerable to produce element pairs from.</param>
        /// <param name="pairCreator">Function to combine each element pair into a result.</param>
        /// <returns>An IEnumerable with the combined result of every element pair.</returns>
        /// 
        public static IEnumerable<TResult> AsPairs<T, TResult>(this IEnumerable<T> source, Func<T, T, TResult> pairCreator)
        {
            // Pairs each item with its successor: 1, 2, 3 gives f(1, 2) and f(2, 3). Fewer than
            // two items give no pairs, and the source is enumerated once.
            using (var enumerator = source.GetEnumerator())
            {
                T previousItem = default(T);
                if (enumerator.MoveNext())
                {
                    previousItem = enumerator.Current;
                }

                while (enumerator.MoveNext())
                {
                    yield return pairCreator(previousItem, enumerator.Current);
                    previousItem = enumerator.Current;
                }
            }
        }

        /// <summary>
        /// Produces triplets of elements from an enumerable
        /// </summary>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        /// <typeparam name="TResult">The type of the elements of combines.</typeparam>
        /// <param name="source">An IEnumerable to produce element triplets from.</param>
        /// <param name="tripleCreator">Function to combine each element triplet into a result.</param>
        /// <returns>An IEnumerable with the combined result of every element triplet.</returns>
        /// 
        public static IEnumerable<TResult> AsTriplets<T, TResult>(this IEnumerable<T> source, Func<T, T, T, TResult> tripleCreator)
        {
            return source.AsTripletsWithNull(false, false, tripleCreator);
        }

        /// <summary>
        /// Produces triplets of elements from an enumerable with option for either the initial or last item to have null as any member.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="first">if set to <c>true</c> [first].</param>
        /// <param name="last">if set to <c>true</c> [last].</param>
        /// <param name="tripleCreator">The triple creator.</param>
        public static IEnumerable<TResult> AsTripletsWithNull<T, TResult>(this IEnumerable<T> source, bool first, bool last, Func<T, T, T, TResult> tripleCreator)
        {
            // Three rolling slots hold the last three items seen, and count decides when a full
            // window exists.
            T previousItem = default(T);
            T currentItem = default(T);
            int count = 0;
            foreach (var item in source)
            {
                var oldItem = previousItem;
                previousItem = currentItem;
                currentItem = item;
                // Without first, the first triplet comes once three items are seen: a, b, c, d
                // gives (a, b, c) and (b, c, d). With first, output starts one item earlier with a
                // default leading slot, adding (default, a, b).
                if (count >= (first ? 1 : 2))
                {
                    yield return tripleCreator(oldItem, previousItem, currentItem);
                }

                count++;
            }

            // With last, one extra triplet ends in default, (c, d, default) for the example above.
            // It needs at least two items and is skipped when the next-to-last item is null.
            if (count > 1 && previousItem != null && last)
            {
                yield return tripleCreator(previousItem, currentItem, default(T));
            }
        }

        /// <summary>
        /// Produces pairs of elements from two enumerables by combining together the corresponding elements in both enumerables.
        /// </summary>
        /// <typeparam name="TLeft">The type of the elements left-hand enumerable.</typeparam>
        /// <typeparam name="TRight">The type of the elements right-hand enumerable.</typeparam>
        /// <typeparam name="TResult">The type of the elements of the combined objects.</typeparam>
        /// <param name="left">The first enumerable.</param>
        /// <param name="right">The second enumerable.</param>
        /// <param name="pairer">Function to combine corresponding elements from the enumerables.</param>
        /// <returns>An IEnumerable with the combined result of the corresponding elements in both sources.</returns>
        ///
        public static IEnumerable<TResult> AsPairs<TLeft, TRight, TResult>(IEnumerable<TLeft> left, IEnumerable<TRight> right, Func<TLeft, TRight, TResult> pairer)
        {
            // Walks both sequences in step, and the using blocks dispose both enumerators even
            // when the consumer stops early.
            using (var leftIterator = left.GetEnumerator())
            {
                using (var rightIterator = right.GetEnumerator())
                {
                    var hasLeft = leftIterator.MoveNext();
                    var hasRight = rightIterator.MoveNext();
                    while (hasLeft && hasRight)
                    {
                        yield return pairer(leftIterator.Current, rightIterator.Current);
                        hasLeft = leftIterator.MoveNext();
                        hasRight = rightIterator.MoveNext();
                    }

                    // Unequal lengths are reported only after every matched pair has been yielded,
                    // and only if the caller enumerates to the end. (1, 2, 3) with (a, b) yields
                    // two results and then throws ArgumentException.
                    if (hasLeft != hasRight)
                    {
                        throw new ArgumentException("Left and right enumerables must have equal number of items.");
                    }
                }
            }
        }

        /// <summary>
        /// Performs the action specified by the function on each element in an IEnumerable.
        /// </summary>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        /// <param name="source">An IEnumerable to use for performing the action.</param>
        /// <param name="action">Function to apply to each element.</param>
        /// 
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Runs at once, unlike the lazy helpers in this class.
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Performs the action specified by the function on each element in an IEnumerable.
        /// </summary>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        /// <param name="source">An IEnumerable to use for performing the action.</param>
        /// <param name="action">Function to apply to each element.</param>
        /// 
        public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            var i = 0;
            foreach (var item in source)
            {
                // The index starts at 0 and follows enumeration order.
                action(item, i++);
            }
        }

        /// <summary>
        /// Performs the action specified by the function on pairs of elements in an IEnumerable.
        /// </summary>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        /// <param name="source">An IEnumerable to use for performing the action.</param>
        /// <param name="action">Function to apply to each pair of elements.</param>
        /// 
        public static void ForEachConsecutivePair<T>(this IEnumerable<T> source, Action<T, T> action)
        {
            // Each pair is packed into a two-item array only to carry it out of AsPairs. A source
            // with fewer than two items never calls action.
            foreach (var pair in source.AsPairs((a, b) => new[] { a, b }))
            {
                action(pair[0], pair[1]);
            }
        }

        /// <summary>
        /// Merges enumerable items if they follow each other and adhere to the given criteria.
        ///
        /// As an example
        /// var items = new[] { 1, 2, 2, 2, 3, 4, 5, 5 };
        /// items.MergeConsecutive((a, b) => a == b, merge => merge.First());
        /// Result: 1, 2, 3, 4, 5
        ///
        /// items.MergeConsecutive((a, b) => NumberIsAdjacent(a,b), merge => merge.Max());
        /// Result: 2, 5
        /// </summary>
        /// <typeparam name="T">Type of the source</typeparam>
        /// <param name="me">Source</param>
        /// <param name="predicate">Predicate</param>
        /// <param name="mergeStrategy">Merging strategy</param>
        /// <returns>Sequence of merged consecutive items</returns>
        /// 
        public static IEnumerable<T> MergeConsecutive<T>(this IEnumerable<T> me, Func<T, T, bool> predicate, Func<List<T>, T> mergeStrategy)
        {
            // Collects the current run. It is cleared after each merge, so mergeStrategy must not
            // keep a reference to the list it receives.
            var mergeItems = new List<T>();
            T previousItem = default(T);
            bool hadPrevious = false;
            foreach (var item in me)
            {
                // predicate compares each item with the one just before it, not with the first
                // item of the run. With an adjacency test, 1, 2, 3 forms one run although 1 and 3
                // are not adjacent. hadPrevious keeps the default previousItem away from predicate
                // on the first element.
                if (hadPrevious && !predicate(previousItem, item))
                {
                    yield return mergeStrategy(mergeItems);
                    mergeItems.Clear();
                }

                mergeItems.Add(item);
                previousItem = item;
                hadPrevious = true;
            }

            // Emits the final run; an empty source emits nothing and never calls mergeStrategy.
            if (!mergeItems.IsEmpty())
            {
                yield return mergeStrategy(mergeItems);
            }
        }

        /// <summary>
        /// Cast a nested IEnumerable
        /// Useful to cast a nested IEnumerable with nongeneric type i.e. IEnumerable, IList and ArrayList to a generic typed collection
        /// So that we can then use Enumerable.Cast to cast to the correct type. Just calling Cast the second time will not work.
        /// </summary>
        /// <typeparam name="T">The type to cast the enumerable to</typeparam>
        /// <param name="source">The nested IEnumerable to cast</param>
        /// <returns>A nested generic typed IEnumerable to use with the Cast method</returns>
        /// 
        public static IEnumerable<IEnumerable<T>> NestedCast<T>(this IEnumerable source)
        {
            // The outer Cast turns each element into a non-generic IEnumerable and the inner Cast
            // types its items, so a list of ArrayLists can be read as nested IEnumerable<T>. A
            // wrong item type throws InvalidCastException only when that item is enumerated.
            return source.Cast<IEnumerable>().Select(nested => nested.Cast<T>());
        }

        /// <summary>
        /// Determines whether 2 sequences are equal or both null
        /// </summary>
        /// <typeparam name="T">Type of element</typeparam>
        /// <param name="me">Sequence to compare</param>
        /// <param name="other">Sequence to compare</param>
        /// <returns>True if equal; otherwise false.</returns>
        /// 
        public static bool AreEqual<T>(IEnumerable<T> me, IEnumerable<T> other)
        {
            // Two nulls or the same instance are equal without any enumeration, and a single null
            // gives false. Otherwise elements are compared in order with default equality.
            return ReferenceEquals(me, other) || me != null && other != null && me.SequenceEqual(other);
        }

        public static int GetContentHash<T>(this IEnumerable<T> me)
        {
            // Depends on order: each step multiplies the running hash by 397 and XORs in the next
            // item's hash. For ints, 1, 2 gives (1 * 397) ^ 2 = 399, while 2, 1 gives 794 ^ 1 =
            // 795. An empty sequence gives 0, and a null item throws NullReferenceException.
            return me.Aggregate(0, (current, item) => (current * 397) ^ item.GetHashCode());
        }

        public static IOrderedEnumerable<T> DistinctAndOrdered<T>(this IEnumerable<T> list) where T : IComparable<T>
        {
            // Duplicates are removed with default equality, then the rest is sorted in ascending
            // order with the default comparer.
            return list.Distinct().OrderBy(o => o);
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();

            foreach (var element in source)
            {
                // HashSet.Add returns false for a key already seen, so only the first element for
                // each key is yielded. Keys are kept for the whole enumeration.
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }


        public static Dictionary<TKey, TElement> ToDictionaryWithDupeCheck<TSource, TKey, TElement>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector,
            Func<TSource, TElement> elementSelector,
            IEqualityComparer<TKey> comparer)
        {
            // These checks run as soon as the method is called, because it is not an iterator.
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }

            if (elementSelector == null)
            {
                throw new ArgumentNullException(nameof(elementSelector));
            }

            // A null comparer makes the Dictionary use TKey's default equality comparer.
            var d = new Dictionary<TKey, TElement>(comparer);
            foreach (var element in source)
            {
                var k = keySelector(element);
                // Checking first turns a duplicate into an InvalidOperationException that names
                // the key, instead of the ArgumentException Dictionary.Add would raise. The first
                // value stored for the key is kept.
                if (d.ContainsKey(k))
                {
                    throw new InvalidOperationException("Duplicate keys in dictionary: " + k);
                }

                d.Add(k, elementSelector(element));
            }

            return d;
        }

        /// <summary>
        /// Creates an array from an <see cref="IEnumerable{T}"/> with the given capacity.
        /// In particular, this method will avoid copying arrays and make an optimization if the source IEnumerable was already an array.
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An IEnumerable to create an array from.</param>
        /// <param name="capacity">The capacity of the array to create. If preallocated fills array with default values.</param>
        /// <returns>An array that contains elements from the input sequence or preallocated if larger then count of elements wit default values.</returns>
        public static TSource[] ToArray<TSource>(this IEnumerable<TSource> source, int capacity)
        {
            ArgumentChecker.VerifyNotNull(source, nameof(source));
            // capacity must be zero or more and, on every path below, at least the number of
            // elements; each condition is passed to ArgumentChecker.VerifyRangeCondition.
            ArgumentChecker.VerifyRangeCondition(capacity >= 0, nameof(capacity), "Capacity can not be less than zero.");
            if (source is TSource[] cast)
            {
                ArgumentChecker.VerifyRangeCondition(cast.Length <= capacity, nameof(capacity), "Capacity should be greater or equal than count of elements in enumerable.");
                // Always returns a new array sized to the source, never the source instance; the
                // elements themselves are shared. Length follows the source, not capacity: 3 items
                // with capacity 10 give a 3-item array.
                var shallowCopyArr = new TSource[cast.Length];
                cast.CopyTo(shallowCopyArr, 0);
                return shallowCopyArr;
            }

            if (source is ICollection<TSource> collection)
            {
                ArgumentChecker.VerifyRangeCondition(collection.Count <= capacity, nameof(capacity), "Capacity should be greater or equal than count of elements in enumerable.");
                // Same for collections: CopyTo fills an array sized to Count.
                var arr = new TSource[collection.Count];
                collection.CopyTo(arr, 0);
                return arr;
            }

            var count = 0;
            // Plain sequences are written into an array with capacity slots, and the condition is
            // checked before each write, so no item is stored past capacity.
            var buffer = new TSource[capacity];
            foreach (var item in source)
            {
                ArgumentChecker.VerifyRangeCondition(count < capacity, nameof(capacity), "Capacity should be greater or equal than count of elements in enumerable.");
                buffer[count++] = item;
            }

            // Unused trailing slots are trimmed: capacity 10 with 4 items is resized to 4. When
            // count equals capacity, the buffer is returned without a copy.
            if (count != capacity)
            {
                Array.Resize(ref buffer, count);
            }

            return buffer;
        }

        /// <summary>
        /// Casts the <see cref="IEnumerable{TSource}"/> to a read-only collection.
        /// In a best-effort manner this method will not copy the sequence if it is implementing <see cref="IReadOnlyCollection{TSource}"/>.
        /// If it is passed null as source — null will be returned.
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An IEnumerable to create an read-only <see cref="IReadOnlyCollection{TSource}"/> from. Can be null.</param>
        /// <returns>Read-only collection instance.</returns>
        public static IReadOnlyCollection<TSource> AsReadOnly<TSource>(this IEnumerable<TSource> source)
        {
            // Anything already implementing IReadOnlyCollection, such as a List or an array, comes
            // back as the same instance, so later changes to it show through. Other sequences are
            // copied into an array, and null stays null.
            return source is IReadOnlyCollection<TSource> readOnly ? readOnly : source?.ToArray();
        }

        /// <summary>
        /// Creates <see cref="IReadOnlyCollection{TSource}"/> from an <see cref="IEnumerable{T}"/> with the given capacity.
        /// In particular, this method will avoid copying arrays and make an optimization if the source IEnumerable was already an array.
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An IEnumerable to create a read only collection from.</param>
        /// <param name="capacity">The capacity of the read only collection to create. If preallocated fills collection with default values.</param>
        /// <returns>Gets a read-only collection object that acts as a wrapper for the specified array, that contains the elements from the input sequence or preallocated if larger then count of elements with default values.</returns>
        public static IReadOnlyCollection<TSource> ToReadOnlyCollection<TSource>(this IEnumerable<TSource> source, int capacity)
        {
            // The array from ToArray is wrapped by Array.AsReadOnly, so the result cannot be
            // changed through the returned interface, and no other reference to the array exists.
            return Array.AsReadOnly(source.ToArray(capacity));
        }

        /// <summary>
        /// Determines all items in the enumerable are equal
        /// </summary>
        /// <typeparam name="TSource">Type of element</typeparam>
        /// <param name="source">Sequence to compare</param>
        /// <returns>True if all elements are equal; otherwise false.</returns>
        /// 
        public static bool AreAllEqual<TSource>(this IEnumerable<TSource> source)
        {
            using (var iterator = source.GetEnumerator())
            {
                // An empty sequence gives false, while a single item gives true.
                if (!iterator.MoveNext())
                {
                    return false;
                }

                var first = iterator.Current;
                while (iterator.MoveNext())
                {
                    // Each item is compared with the first using the default equality comparer,
                    // and the loop stops at the first mismatch.
                    if (!EqualityComparer<TSource>.Default.Equals(iterator.Current, first))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Try get a unique item from sequence
        /// </summary>
        /// <typeparam name="T">Type of element</typeparam>
        /// <param name="source">Sequence to find unique item in</param>
        /// <returns>The unique item or default <see cref="T"/> when none is found or more than one.</returns>
        public static T UniqueOrDefault<T>(this IEnumerable<T> source)
        {
            // Each item is its own key, so 4, 4, 4 gives 4, while 4, 5 and an empty source both
            // give default.
            return source.UniqueOrDefault(x => x);
        }

        /// <summary>
        /// Try get a unique item from sequence
        /// </summary>
        /// <typeparam name="T">Type of element</typeparam>
        /// <typeparam name="TKey">Type key to select for unique selection</typeparam>
        /// <param name="source">Sequence to find unique item in</param>
        /// <param name="selector">Selector of key to distinct</param>
        /// <returns>The unique item or default <see cref="T"/> when none is found or more than one.</returns>
        public static T UniqueOrDefault<T, TKey>(this IEnumerable<T> source, Func<T, TKey> selector)
        {
            // Take(2) stops as soon as a second distinct key appears, so the scan rarely reaches
            // the end. For value types, a default such as 0 for int looks the same as a unique
            // item equal to it.
            var firstTwoDistinct = source.DistinctBy(selector).Take(2).ToArray();
            if (firstTwoDistinct.Length != 1)
            {
                return default(T);
            }

            return firstTwoDistinct[0];
        }
    }
}
