/*
 * Tests the time types and sequence helpers with small literal inputs and exact expected values.
 * They cover Duration parsing and its refusal to go below zero, signed PointInTime differences and
 * MovementInTime, and Size parsing. They also cover the Split, MergeConsecutive and
 * capacity-bounded ToArray extensions, ArgumentChecker's exception types, and value equality and
 * cloning for Timestamped and TimestampedInterval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Tests
{
    public class TimeAndUtilityTests
    {
        [Fact]
        public void DurationParsesAndPrintsTimeSpanText()
        {
            // One hour plus 0.123 s is 3,600,000,000 + 123,000 microseconds; printing uses
            // hours:minutes:seconds with seven fraction digits.
            var duration = Duration.Parse("1:00:00.123");

            Assert.Equal(3_600_123_000L, duration.TotalMicroseconds());
            Assert.Equal("01:00:00.1230000", duration.ToString());
        }

        [Fact]
        public void DurationThatWouldGoNegativeThrows()
        {
            // Each route to a negative length must fail: subtracting the smallest step from zero,
            // a negative microsecond count, scaling by a negative factor, and an interval whose
            // end comes before its start.
            Assert.Throws<ArgumentOutOfRangeException>(() => Duration.Zero - Duration.Resolution);
            Assert.Throws<ArgumentOutOfRangeException>(() => Duration.FromMicroseconds(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => Duration.FromSeconds(1) * -1.0);
            Assert.Throws<ArgumentOutOfRangeException>(
                () => Duration.From(PointInTime.FromMicroseconds(5)).To(PointInTime.FromMicroseconds(4)));
        }

        [Fact]
        public void PointInTimeDifferenceIsSignedAndAddingItBackReturnsThePoint()
        {
            var early = PointInTime.FromMicroseconds(3);
            var late = PointInTime.FromMicroseconds(10);

            // 3 - 10 gives -7 and 10 - 3 gives +7; adding -7 back to 10 lands on 3.
            Assert.Equal(MovementInTime.FromMicroseconds(-7), early - late);
            Assert.Equal(MovementInTime.FromMicroseconds(7), late - early);
            Assert.Equal(early, late + (early - late));
        }

        [Fact]
        public void MovementInTimeIsBuiltWithDirectionAndPrintedWithSign()
        {
            var length = Duration.FromMicroseconds(1500);

            Assert.Equal(1500, MovementInTime.Forward.By(length).TotalMicroseconds());
            Assert.Equal(-1500, MovementInTime.Backward.By(length).TotalMicroseconds());
            // The movement is end minus start, so going from 5000 to 2000 gives -3000.
            Assert.Equal(-3000, MovementInTime.From(PointInTime.FromMicroseconds(5000))
                .To(PointInTime.FromMicroseconds(2000)).TotalMicroseconds());
            Assert.Equal(3000, MovementInTime.From(PointInTime.FromMicroseconds(2000))
                .To(PointInTime.FromMicroseconds(5000)).TotalMicroseconds());
            // A backward movement prints with a leading minus before the same text a forward one
            // prints.
            Assert.Equal("-00:00:00.0015000", MovementInTime.Backward.By(length).ToString());
            Assert.Equal("00:00:00.0015000", MovementInTime.Forward.By(length).ToString());
        }

        [Fact]
        public void SizeParsesPrintsAndRefusesNegativeDimensions()
        {
            // A comma separates the width from the height, and the dot is the decimal point.
            var size = Size.Parse("3.5,2");

            Assert.Equal(new Size(3.5, 2), size);
            Assert.Equal("3.5,2", size.ToString());
            // A negative dimension is refused both by the constructor and by parsing.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Size(-1, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => Size.Parse("1,-2"));
        }

        [Fact]
        public void SplitDropsSeparatorsAndNeverYieldsEmptyChunks()
        {
            // The zeros are dropped as separators; the leading zero, the pair of zeros and the
            // trailing zero would each give an empty chunk, and none appear.
            var chunks = new[] { 0, 1, 0, 2, 3, 0, 0, 4, 0 }.Split(x => x == 0).ToList();

            Assert.Equal(new[] { new[] { 1 }, new[] { 2, 3 }, new[] { 4 } },
                chunks.Select(c => c.ToArray()).ToArray());
        }

        [Fact]
        public void MergeConsecutiveMergesRunsJudgedAgainstThePreviousItem()
        {
            var items = new[] { 1, 2, 2, 2, 3, 4, 5, 5 };

            // The runs are 1 | 2,2,2 | 3 | 4 | 5,5, and each is reduced to its first item.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, items.MergeConsecutive((a, b) => a == b, run => run.First()));
            // Each item is compared with the one before it: 1,2,3 form one run because 2-1 and 3-2
            // are 1, though 3-1 is 2; the step from 3 to 7 breaks the run, so the maxima are 3 and
            // 8.
            Assert.Equal(new[] { 3, 8 }, new[] { 1, 2, 3, 7, 8 }.MergeConsecutive((a, b) => b - a == 1, run => run.Max()));
            // An empty source gives an empty result; the reducer is never handed an empty run,
            // since First would throw on one.
            Assert.Empty(new int[0].MergeConsecutive((a, b) => true, run => run.First()));
        }

        [Fact]
        public void ToArrayWithCapacitySmallerThanTheItemsThrowsOnEverySourceKind()
        {
            // A local iterator is not a collection, so ToArray cannot learn its length in advance.
            IEnumerable<int> Lazy() { yield return 1; yield return 2; yield return 3; }

            // Array, list and iterator sources with three items all throw for capacity 2, while
            // capacity 10 returns exactly the three items and no padding.
            Assert.Throws<ArgumentOutOfRangeException>(() => new[] { 1, 2, 3 }.ToArray(2));
            Assert.Throws<ArgumentOutOfRangeException>(() => new List<int> { 1, 2, 3 }.ToArray(2));
            Assert.Throws<ArgumentOutOfRangeException>(() => Lazy().ToArray(2));
            Assert.Equal(new[] { 1, 2, 3 }, Lazy().ToArray(10));
        }

        [Fact]
        public void ArgumentCheckerThrowsTheDocumentedExceptionTypes()
        {
            // The name passed in becomes the exception's ParamName.
            var nullEx = Assert.Throws<ArgumentNullException>(() => ArgumentChecker.VerifyNotNull<string>(null, "a"));
            Assert.Equal("a", nullEx.ParamName);
            Assert.Throws<ArgumentException>(() => ArgumentChecker.VerifyNotNullOrEmpty("", "a"));
            // A string holding only a space and a tab counts as blank.
            Assert.Throws<ArgumentException>(() => ArgumentChecker.VerifyNotNullOrWhiteSpace(" \t", "a"));
            Assert.Throws<ArgumentNullException>(() => ArgumentChecker.VerifyAndCast<string>(null, "a"));
            // A value of the wrong type gives ArgumentException, while a matching value comes back
            // cast.
            Assert.Throws<ArgumentException>(() => ArgumentChecker.VerifyAndCast<string>(5, "a"));
            Assert.Equal("s", ArgumentChecker.VerifyAndCast<string>("s", "a"));
            Assert.Throws<ArgumentException>(() => ArgumentChecker.VerifyCondition(false, "a", "m"));
            // ConditionFailed throws without any condition to check.
            Assert.Throws<ArgumentException>(() => ArgumentChecker.ConditionFailed("a", "m"));
            Assert.Throws<ArgumentOutOfRangeException>(() => ArgumentChecker.VerifyRangeCondition(false, "a", "m"));
            // Zero fails VerifyIsPositive but passes VerifyIsPositiveOrZero; the last two calls
            // must not throw, or the test fails.
            Assert.Throws<ArgumentOutOfRangeException>(() => ArgumentChecker.VerifyIsPositive(0, "a"));
            Assert.Throws<ArgumentOutOfRangeException>(() => ArgumentChecker.VerifyIsPositiveOrZero(-1, "a"));
            ArgumentChecker.VerifyIsPositive(1, "a");
            ArgumentChecker.VerifyIsPositiveOrZero(0, "a");
        }

        [Fact]
        public void TimestampedClonesWithNewTimeAndComparesTimeAndPayload()
        {
            var original = new Timestamped<string>(10, "gaze");

            // Cloning with time 20 leaves the original at 10, and the clone made through the
            // ICloneableTimestamped interface must equal the typed clone.
            var clone = original.Clone(PointInTime.FromMicroseconds(20));
            var viaInterface = ((ICloneableTimestamped)original).Clone(PointInTime.FromMicroseconds(20));

            Assert.Equal(new Timestamped<string>(20, "gaze"), clone);
            Assert.Equal(clone, viaInterface);
            Assert.Equal(10, original.Timestamp);
            // Equality needs both the timestamp and the payload to match, so a change to either
            // one makes the values unequal.
            Assert.True(original == new Timestamped<string>(10, "gaze"));
            Assert.True(original != new Timestamped<string>(10, "other"));
            Assert.True(original != clone);
        }

        [Fact]
        public void TimestampedIntervalClonesFromTheNewIntervalAndComparesBothEnds()
        {
            var a = PointInTime.FromMicroseconds(1);
            var b = PointInTime.FromMicroseconds(2);
            var interval = new TimestampedInterval(a, b);

            // The clone takes both ends from the new interval, and its Timestamp is the start, 2.
            var clone = interval.Clone(TimeInterval.From(b).To(PointInTime.FromMicroseconds(9)));

            Assert.Equal(new TimestampedInterval(b, PointInTime.FromMicroseconds(9)), clone);
            Assert.Equal(2, clone.Timestamp);
            Assert.True(interval == new TimestampedInterval(a, b));
            // Swapping the ends gives an unequal value, so the order of the ends counts; Equals
            // with null returns false.
            Assert.True(interval != new TimestampedInterval(b, a));
            Assert.False(interval.Equals(null));
        }
    }
}
