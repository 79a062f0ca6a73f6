/*
 * Models a span of time that is never negative, held as one count of whole microseconds, with
 * arithmetic, comparison, parsing and formatting built on that count. Every way of making a value
 * ends in the private constructor, which rejects a negative count: the factory methods, the static
 * fields and each arithmetic operator all go through it. So a subtraction or scaling that would
 * drop below zero throws instead of returning a value. Signed results leave the type: unary minus
 * yields a MovementInTime, and From hands a start point to PointComparisonDurationBuilder, whose
 * To call produces the span. Text output goes through TimeFormatter or through TimeSpan
 * formatting.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Tobii.Ivt.import
{
    /// <summary>
    /// Represents a period of time, a duration.
    /// </summary>
    [Serializable]
    [DataContract]
    public struct Duration : IComparable, IComparable<Duration>, IEquatable<Duration>, IFormattable
    {
        /// <summary>
        /// The whole state of the struct; every conversion, comparison and hash is derived from
        /// this one count. The explicit DataMember name fixes the serialized element name, so
        /// renaming the field does not change the serialized form.
        /// </summary>
        [DataMember(Name = "Microseconds")]
        private readonly long _microseconds;

        /// <summary>
        /// Represents a time duration of zero.
        /// </summary>
        public static readonly Duration Zero = FromMicroseconds(0);

        /// <summary>
        /// The largest possible duration.
        /// </summary>
        public static readonly Duration MaxValue = new Duration(922337203685477580);

        /// <summary>
        /// The smallest possible increment used during a measurement.
        /// </summary>
        public static readonly Duration Resolution = FromMicroseconds(1);

        /// <summary>
        /// Create a new time Duration. <remarks>Only available to inner framework.</remarks>
        /// </summary>
        /// <param name="microseconds">The microseconds part of the duration</param>
        private Duration(long microseconds) : this()
        {
            // The only place the non-negative rule is enforced. FromMicroseconds(-1) and Zero -
            // Resolution both end here and throw ArgumentOutOfRangeException carrying the rejected
            // value.
            if (microseconds < 0)
            {
                throw new ArgumentOutOfRangeException("microseconds", microseconds, "You cannot have a negative duration!");
            }

            // Only counts of 0 or more reach this line. The this() chain has already zero-filled
            // the struct, so this assignment is the only field write.
            _microseconds = microseconds;
        }
        
        /// <summary>
        /// Add two durations
        /// </summary>
        /// <param name="left">the first part of the addition, left-hand side of the addition operator</param>
        /// <param name="right">the second part of the addition, right-hand side of the addition operator</param>
        /// <returns>A new duration, i.e. the sum of the durations</returns>
        /// 
        public static Duration operator +(Duration left, Duration right)
        {
            // Adds the raw counts and sends the sum back through the constructor check; 1.5 s +
            // 250 ms gives 1 750 000 microseconds.
            return new Duration(
                left.TotalMicroseconds() + right.TotalMicroseconds());
        }

        /// <summary>
        /// Add two durations
        /// </summary>
        /// <param name="left">the first part of the addition, left-hand side of the addition operator</param>
        /// <param name="right">the second part of the addition, right-hand side of the addition operator</param>
        /// <returns>A new duration, i.e. the sum of the durations</returns>
        /// 
        public static Duration Add(Duration left, Duration right)
        {
            return left + right;
        }

        /// <summary>
        /// Subtract one duration from another
        /// </summary>
        /// <param name="left">the first part of the subtraction, left-hand side of the subtraction operator</param>
        /// <param name="right">the second part of the subtraction, right-hand side of the subtraction operator</param>
        /// <returns>A new duration, i.e. the difference of the durations</returns>
        /// 
        public static Duration operator -(Duration left, Duration right)
        {
            // A right side longer than the left gives a negative count, which the constructor
            // rejects, so 2 s - 3 s throws rather than returning a backward step. For a signed
            // difference, subtract MovementInTime values instead, since Duration converts to
            // MovementInTime implicitly.
            return new Duration(
                left.TotalMicroseconds() - right.TotalMicroseconds());
        }

        /// <summary>
        /// Subtract one duration from another
        /// </summary>
        /// <param name="left">the first part of the subtraction, left-hand side of the subtraction operator</param>
        /// <param name="right">the second part of the subtraction, right-hand side of the subtraction operator</param>
        /// <returns>A new duration, i.e. the difference of the durations</returns>
        /// 
        public static Duration Subtract(Duration left, Duration right)
        {
            return left - right;
        }

        /// <summary>
        /// Divide a duration with a value
        /// </summary>
        /// <param name="left">The duration being divided. The new calculated duration will be around this duration, shrink towards smaller durations for divisors larger than 1</param>
        /// <param name="divisor">The value on which the duration is divided with</param>
        /// <returns>A new duration, i.e. the result of the operation</returns>
        /// 
        public static Duration operator /(Duration left, double divisor)
        {
            // The quotient is computed as a double, and Convert.ToInt64 rounds it to the nearest
            // microsecond with halves going to the even neighbour: 5 / 2 = 2.5 gives 2, and 7 / 2
            // = 3.5 gives 4. A negative divisor gives a negative count, which throws. A zero
            // divisor gives infinity or NaN, which Convert.ToInt64 rejects with OverflowException.
            return new Duration(Convert.ToInt64(
                left.TotalMicroseconds() / divisor));
        }

        /// <summary>
        /// Divide a duration with a value
        /// </summary>
        /// <param name="left">The duration being divided. The new calculated duration will be around this duration, shrink towards smaller durations for divisors larger than 1</param>
        /// <param name="divisor">The value on which the duration is divided with</param>
        /// <returns>A new duration, i.e. the result of the operation</returns>
        /// 
        public static Duration Divide(Duration left, double divisor)
        {
            return left / divisor;
        }

        /// <summary>
        /// Multiply a duration with a value
        /// </summary>
        /// <param name="left">The duration being multiplied. The new calculated duration will be around this duration, growing towards larger durations for multipliers larger than 1</param>
        /// <param name="multiplier">The value with which to multiply this duration</param>
        /// <returns>A new duration, i.e. the result of the operation</returns>
        /// 
        public static Duration operator *(Duration left, double multiplier)
        {
            // Uses the same rounding as division: 3 microseconds * 0.5 = 1.5 gives 2, and 5 * 0.5
            // = 2.5 gives 2. A negative multiplier ends in the constructor's exception. A product
            // beyond the long range throws OverflowException from Convert.ToInt64.
            return new Duration(Convert.ToInt64(
                left.TotalMicroseconds() * multiplier));
        }

        /// <summary>
        /// Multiply a duration with a value
        /// </summary>
        /// <param name="multiplier">The value with which to multiply this duration</param>
        /// <param name="left">The duration being multiplied. The new calculated duration will be around this duration, growing towards larger durations for multipliers larger than 1</param>
        /// <returns>A new duration, i.e. the result of the operation</returns>
        /// 
        public static Duration operator *(double multiplier, Duration left)
        {
            // Lets the scalar stand on either side, so 2.0 * d and d * 2.0 give the same value.
            return left * multiplier;
        }

        /// <summary>
        /// Multiply a duration with a value
        /// </summary>
        /// <param name="left">The duration being multiplied. The new calculated duration will be around this duration, growing towards larger durations for multipliers larger than 1</param>
        /// <param name="multiplier">The value with which to multiply this duration</param>
        /// <returns>A new duration, i.e. the result of the operation</returns>
        /// 
        public static Duration Multiply(Duration left, double multiplier)
        {
            return left * multiplier;
        }

        /// <summary>
        /// Take two durations and divide them, i.e. how many times does the denominator duration fit in the numerator duration. The numerator is being divided with the denominator.
        /// </summary>
        /// <param name="numerator">The number in the division being divided. This is the first part of the mathematical division</param>
        /// <param name="denominator">The number in the division being the divider. This is the second part of the mathematical division</param>
        /// <returns>The result, the division of the durations</returns>
        /// 
        public static double operator /(Duration numerator, Duration denominator)
        {
            // Returns a ratio with no unit, worked out from both lengths in seconds as doubles;
            // 1.5 s / 0.5 s gives 3.0. A zero denominator is not guarded, so it follows double
            // division rules and does not throw.
            return numerator.TotalSeconds() / denominator.TotalSeconds();
        }

        /// <summary>
        /// Take two durations and divide them, i.e. how many times does the denominator duration fit in the numerator duration. The numerator is being divided with the denominator.
        /// </summary>
        /// <param name="numerator">The number in the division being divided. This is the first part of the mathematical division</param>
        /// <param name="denominator">The number in the division being the divider. This is the second part of the mathematical division</param>
        /// <returns>The result, the division of the durations</returns>
        /// 
        public static double Divide(Duration numerator, Duration denominator)
        {
            return numerator / denominator;
        }

        /// <summary>
        /// Negates the duration, i.e. converting a positive duration to a negative duration and vice versa.
        /// </summary>
        /// <param name="duration">The duration to negate</param>
        /// <returns>The negated duration</returns>
        /// 
        public static MovementInTime operator -(Duration duration)
        {
            // The only way to get below zero from a Duration: the result is a MovementInTime, so 3
            // s becomes a backward movement of 3 s, and Zero stays a zero movement.
            return MovementInTime.FromMicroseconds(-duration.TotalMicroseconds());
        }

        /// <summary>
        /// Negates the duration, i.e. converting a positive duration to a negative duration and vice versa.
        /// </summary>
        /// <param name="duration">The duration to negate</param>
        /// <returns>The negated duration</returns>
        /// 
        public static MovementInTime Negate(Duration duration)
        {
            return -duration;
        }

        /// <summary>
        /// Verify whether two durations are equivalent
        /// </summary>
        /// <param name="left">The durations to compare, left-hand side of the comparison operator</param>
        /// <param name="right">The durations to compare, right-hand side of the comparison operator</param>
        /// <returns>True if the durations are equal, otherwise false</returns>
        /// 
        public static bool operator ==(Duration left, Duration right)
        {
            // Equality is on the raw count, so two durations parsed from different text are equal
            // when they reach the same number of microseconds.
            return left.Equals(right);
        }

        /// <summary>
        /// Verify whether two durations are not equivalent
        /// </summary>
        /// <param name="left">The durations to compare, left-hand side of the comparison operator</param>
        /// <param name="right">The durations to compare, right-hand side of the comparison operator</param>
        /// <returns>True if the durations are not equal, otherwise false</returns>
        /// 
        public static bool operator !=(Duration left, Duration right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Verify whether one duration is shorter than another.
        /// </summary>
        /// <param name="left">The first duration, left-hand side of the comparison operator</param>
        /// <param name="right">The second duration, right-hand side of the comparison operator</param>
        /// <returns>True if first duration is shorter than the second duration, otherwise false</returns>
        /// 
        public static bool operator <(Duration left, Duration right)
        {
            // Ordering uses the raw count too; since counts are never negative, Zero is the
            // smallest value any Duration can hold.
            return left.TotalMicroseconds() < right.TotalMicroseconds();
        }

        /// <summary>
        /// Verify whether one duration is longer than another.
        /// </summary>
        /// <param name="left">The first duration, left-hand side of the comparison operator</param>
        /// <param name="right">The second duration, right-hand side of the comparison operator</param>
        /// <returns>True if first duration is longer than the second duration, otherwise false</returns>
        /// 
        public static bool operator >(Duration left, Duration right)
        {
            return left.TotalMicroseconds() > right.TotalMicroseconds();
        }

        /// <summary>
        /// Verify whether one duration is shorter than, or equal to another.
        /// </summary>
        /// <param name="left">The first duration, left-hand side of the comparison operator</param>
        /// <param name="right">The second duration, right-hand side of the comparison operator</param>
        /// <returns>True if first duration is shorter than, or equal to the second duration, otherwise false</returns>
        /// 
        public static bool operator <=(Duration left, Duration right)
        {
            // Defined as the negation of the opposite strict operator, so <= and >= can never
            // disagree with < and >.
            return !(left > right);
        }

        /// <summary>
        /// Verify whether one duration is longer than, or equal to another.
        /// </summary>
        /// <param name="left">The first duration, left-hand side of the comparison operator</param>
        /// <param name="right">The second duration, right-hand side of the comparison operator</param>
        /// <returns>True if first duration is longer than, or equal to the second duration, otherwise false</returns>
        /// 
        public static bool operator >=(Duration left, Duration right)
        {
            return !(left < right);
        }

        /// <summary>
        /// Create a duration from microseconds
        /// </summary>
        /// <param name="microseconds">How many microseconds this duration is measured in</param>
        /// <returns>A new duration</returns>
        /// 
        public static Duration FromMicroseconds(long microseconds)
        {
            // Entry point for raw counts; the constructor's check still applies, so negative input
            // throws.
            return new Duration(microseconds);
        }

        /// <summary>
        /// Create a duration from milliseconds
        /// </summary>
        /// <param name="milliseconds">How many milliseconds this duration is measured in</param>
        /// <returns>A new duration</returns>
        /// 
        public static Duration FromMilliseconds(long milliseconds)
        {
            // Milliseconds.ToMicroseconds does the unit conversion, and the converted count still
            // goes through the negative check.
            return new Duration(Milliseconds.ToMicroseconds(milliseconds));
        }

        /// <summary>
        /// Create a duration from milliseconds
        /// </summary>
        /// <param name="milliseconds">How many milliseconds this duration is measured in</param>
        /// <returns>A new duration</returns>
        /// 
        public static Duration FromMilliseconds(double milliseconds)
        {
            // The double overload lets fractional milliseconds such as 0.5 be passed in; the same
            // constructor check follows.
            return new Duration(Milliseconds.ToMicroseconds(milliseconds));
        }

        /// <summary>
        /// Create a duration from seconds
        /// </summary>
        /// <param name="seconds">How many seconds this duration is measured in</param>
        /// <returns>A new duration</returns>
        /// 
        public static Duration FromSeconds(double seconds)
        {
            // The seconds factory goes through FromMicroseconds, unlike the millisecond ones, but
            // both reach the same constructor check.
            return FromMicroseconds(Seconds.ToMicroseconds(seconds));
        }

        /// <summary>
        /// Create a duration from a .NET TimeSpan
        /// </summary>
        /// <param name="timeSpan">The TimeSpan to take the duration from</param>
        /// <returns>A new duration</returns>
        /// 
        public static Duration FromTimeSpan(TimeSpan timeSpan)
        {
            // TimeSpan counts in 100-nanosecond ticks, which are finer than microseconds. The
            // TotalMicroseconds extension on TimeSpan settles how the extra precision is handled
            // before the count reaches the check.
            return FromMicroseconds(timeSpan.TotalMicroseconds());
        }

        /// <summary>
        /// Create a movement builder, to find out how far away one point in time is from another. 
        /// First create the builder with From, and then point to the other point in time with the To method of the builder.
        /// </summary>
        /// <param name="fromPointInTime">The point in time where the distance should be measured from</param>
        /// <returns>A new length comparison builder</returns>
        /// 
        public static PointComparisonDurationBuilder From(PointInTime fromPointInTime)
        {
            // Starts a two-step measurement: Duration.From(a).To(b) gives the span from a to b,
            // and it works only when b is not before a.
            return new PointComparisonDurationBuilder(fromPointInTime);
        }

        /// <summary>
        /// Create a Duration from a string. Example "1:00:00.123" equals 1 hour, 0 minutes and 0 seconds and 123 milliseconds.
        /// </summary>
        /// <param name="value">The representative value of the duration</param>
        /// <returns>A new duration</returns>
        /// 
        public static Duration Parse(string value)
        {
            // TimeSpan.Parse reads the text using the current culture. "1:00:00.123" is 1 hour and
            // 123 milliseconds, which is 3 600 123 000 microseconds. Unreadable text throws
            // FormatException, and whatever span results still passes the non-negative check.
            return FromTimeSpan(TimeSpan.Parse(value));
        }

        /// <summary>
        /// Create a Duration from a string. Example "1:00:00.123" equals 1 hour, 0 minutes and 0 seconds and 123 milliseconds.
        /// </summary>
        /// <param name="value">The representative value of the duration</param>
        /// <param name="formatProvider">The format of the input value</param>
        /// <returns>A new duration</returns>
        /// 
        public static Duration Parse(string value, IFormatProvider formatProvider)
        {
            // Same path as the single-argument Parse, except that culture-specific separators come
            // from formatProvider.
            return FromTimeSpan(TimeSpan.Parse(value, formatProvider));
        }

        /// <summary>
        /// Return the duration as number of seconds.
        /// </summary>
        /// <returns>The total length of this duration in seconds</returns>
        /// 
        public double TotalSeconds()
        {
            // Computed from the count on every call; nothing is cached.
            return Seconds.FromMicroseconds(TotalMicroseconds());
        }

        /// <summary>
        /// Verify whether two durations are equivalent
        /// </summary>
        /// <param name="other">The duration to compare this one with</param>
        /// <returns>True if the durations are equal, otherwise false</returns>
        /// 
        public bool IsSameDurationAs(Duration other)
        {
            return TotalMicroseconds() == other.TotalMicroseconds();
        }

        /// <summary>
        /// Verify wheter this duration is shorter than another.
        /// </summary>
        /// <param name="other">The duration to compare this one with</param>
        /// <returns>True if this duration is shorter than the other one, otherwise false</returns>
        /// 
        public bool IsShorterThan(Duration other)
        {
            // Strict comparison, so two equal lengths give false.
            return TotalMicroseconds() < other.TotalMicroseconds();
        }

        /// <summary>
        /// Verify whether this duration is equal to Duration.Zero.
        /// </summary>
        /// <returns>True if this duration is Zero, otherwise false</returns>
        /// 
        public bool IsZero()
        {
            // default(Duration) also counts as zero, because it holds the same count of 0.
            return IsSameDurationAs(Zero);
        }

        /// <summary>
        /// The corresponding total number of microseconds of this duration.
        /// </summary>
        /// <returns>The total length of this duration</returns>
        /// 
        public long TotalMicroseconds()
        {
            return _microseconds;
        }

        /// <summary>
        /// The corresponding total number of milliseconds of this duration.
        /// </summary>
        /// 
        public int TotalMilliseconds()
        {
            // The result is an int, narrower than the long count, and
            // Milliseconds.FromMicroseconds decides how the fraction is dropped;
            // TotalMillisecondsNotRounded returns a double that keeps it.
            return Milliseconds.FromMicroseconds(TotalMicroseconds());
        }

        /// <summary>
        /// The corresponding total number of milliseconds of this duration.
        /// </summary>
        /// 
        public double TotalMillisecondsNotRounded()
        {
            return Milliseconds.FromMicrosecondsNotRounded(TotalMicroseconds());
        }

        /// <summary>
        /// Compares this duration instance to a specified object and returns an indication of their relative values.
        /// </summary>
        /// <param name="obj">An object to compare, or null.</param>
        /// <returns>
        /// Return Value Description Less than zero This duration object is less than the value parameter.<br/>
        /// Zero This duration object is equal to value.<br/>
        /// Greater than zero This duration object is greater than value.<br/>
        /// </returns>
        /// <exception cref="ArgumentException">Referenced object is not a Duration type.</exception>
        /// 
        public int CompareTo(object obj)
        {
            // A null object sorts before every Duration, following the usual IComparable rule.
            if (obj == null)
            {
                return 1;
            }

            // A boxed value of any other type, including a MovementInTime, is rejected rather than
            // converted.
            if (!(obj is Duration))
            {
                throw new ArgumentException("Argument must be of type Duration");
            }

            return CompareTo((Duration)obj);
        }


        /// <summary>
        /// Compares this instance to a specified Duration instance and returns an indication of their relative values.
        /// </summary>
        /// <param name="other">The Duration instance to compare to this one.</param>
        /// <returns>
        /// Return Value Description Less than zero This duration object is less than the value parameter.<br/>
        /// Zero This duration object is equal to value.<br/>
        /// Greater than zero This duration object is greater than value.<br/>
        /// </returns>
        /// 
        public int CompareTo(Duration other)
        {
            // Ordering by the raw count keeps CompareTo in step with the comparison operators and
            // with Equals.
            return TotalMicroseconds().CompareTo(other.TotalMicroseconds());
        }

        /// <summary>
        /// Returns a value indicating whether the value of this duration instance is equal to the value of the specified duration object.
        /// </summary>
        /// <param name="other">A duration instance to compare to this instance</param>
        /// <returns>True if the current duration object and the value parameter represent the same value, otherwise false</returns>
        /// 
        public bool Equals(Duration other)
        {
            // Reads the field directly instead of calling TotalMicroseconds; both give the same
            // count.
            return other._microseconds == _microseconds;
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">An object to compare to this instance</param>
        /// <returns>True if obj is a Duration and its value is equal to this duration, otherwise false</returns>
        /// 
        public override bool Equals(object obj)
        {
            // Only a boxed Duration can match, so a boxed MovementInTime with the same count is
            // not equal here.
            return obj is Duration && Equals((Duration)obj);
        }

        /// <summary>
        /// Returns the hash code of this duration instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code</returns>
        /// 
        public override int GetHashCode()
        {
            // Hashing the same long that Equals compares gives equal durations equal hash codes.
            return _microseconds.GetHashCode();
        }

        /// <summary>
        /// Returns a string representation of the duration using the format "HH:mm:ss.fffffff"
        /// </summary>
        /// <returns>A string representation of the value of this duration</returns>
        /// 
        public override string ToString()
        {
            // Formatting is handed to TimeFormatter, whereas the IFormattable overload below
            // formats through TimeSpan instead.
            return TimeFormatter.FormatAsTimeSpan(this);
        }

        /// <summary>
        /// Returns a string representation of the duration using the format defined by format with
        /// culture specific formatting information supplied by formatProvider.
        /// </summary>
        /// <param name="format">The format string</param>
        /// <param name="formatProvider">The format provider to use for formatting the string</param>
        /// <returns>A string representation of the value of this duration</returns>
        /// 
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The count is turned back into a TimeSpan so that standard and custom TimeSpan format
            // strings, such as "c" or @"hh\:mm\:ss", apply.
            var timeSpan = TimeSpanExtensions.FromMicroseconds(TotalMicroseconds());
            // A null provider falls back to the current culture, so culture-sensitive formats such
            // as "g" can print different separators on different machines.
            return timeSpan.ToString(format, formatProvider ?? CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Takes two durations and returns the shortest one.
        /// </summary>
        /// <param name="first">Duration to compare.</param>
        /// <param name="second">Duration to compare.</param>
        /// <returns>The shortest one of the two Durations</returns>
        /// 
        public static Duration Min(Duration first, Duration second)
        {
            // On a tie, second is returned; equal durations hold the same count, so which one
            // comes back makes no difference.
            return first < second ? first : second;
        }

        /// <summary>
        /// Takes two durations and returns the longest one.
        /// </summary>
        /// <param name="first">Duration to compare.</param>
        /// <param name="second">Duration to compare.</param>
        /// <returns>The longest one of the two Durations</returns>
        /// 
        public static Duration Max(Duration first, Duration second)
        {
            // Same tie rule as Min: equal inputs return second.
            return first > second ? first : second;
        }
    }
}
