/*
 * Holds back each run of invalid items until the next valid item arrives. The run is then released
 * interpolated if a valid item came before it and the span between the two valid items is within
 * the maximum gap; otherwise it is released unchanged. Items keep their input order, and a run
 * before the first valid item is never interpolated.
 */
using System;
using System.Collections.Generic;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    /// <summary>
    /// Replaces the invalid items of a gap that is no longer than the maximum gap by items
    /// interpolated between the valid items around it.
    /// </summary>
    internal sealed class CommonGapFillInInterpolationFilter<T> : ISingleInputTransform<T, T> where T : ITimestamped
    {
        private readonly Duration _maximumGap;
        private readonly Func<T, bool> _isValid;
        private readonly Func<T, T, T, T> _getInterpolated;

        /// <param name="getInterpolated">Called as (item, validBeforeGap, validAfterGap)</param>
        public CommonGapFillInInterpolationFilter(Duration maximumGap, Func<T, bool> isValid, Func<T, T, T, T> getInterpolated)
        {
            _maximumGap = maximumGap;
            _isValid = isValid;
            _getInterpolated = getInterpolated;
        }

        public IEnumerable<T> Transform(IEnumerable<T> input)
        {
            var gap = new List<T>();
            var validBeforeGap = default(T);
            var hasValidBeforeGap = false;

            foreach (var item in input)
            {
                if (!_isValid(item))
                {
                    gap.Add(item);
                    continue;
                }

                // The span is measured between the valid items around the gap. With a maximum of
                // 100000 µs, valid items at 0 and 100000 fill the gap, but items at 0 and 100001
                // do not.
                var fillGap = hasValidBeforeGap
                    && item.Timestamp - validBeforeGap.Timestamp <= _maximumGap.TotalMicroseconds();
                foreach (var invalidItem in gap)
                {
                    yield return fillGap ? _getInterpolated(invalidItem, validBeforeGap, item) : invalidItem;
                }
                gap.Clear();

                yield return item;
                validBeforeGap = item;
                hasValidBeforeGap = true;
            }

            // Invalid items after the last valid one have no valid item behind them, so they come
            // out unchanged.
            foreach (var invalidItem in gap)
            {
                yield return invalidItem;
            }
        }
    }
}
