/*
 * Models a signed offset in time as a count of microseconds: a positive count moves forward and a
 * negative count moves backward. Unlike Duration it accepts any count, so subtraction, negation
 * and scaling can cross zero freely. A Duration converts into it implicitly, and the Duration
 * property gives back the length without the sign. Movements can be made from raw units, from a
 * start point through PointComparisonMovementBuilder, or through the Forward and Backward
 * builders, which differ only in the Direction they pass on. Equality and ordering use the signed
 * count.
 */
using System;

namespace Tobii.Ivt.import
{
    /// <summary>
    /// Represents a static movement in time, forwards or backwards
    /// </summary>
    public struct MovementInTime : IComparable<MovementInTime>, IEquatable<MovementInTime>, IComparable
    {
        /// <summary>
        /// The signed count carries both direction and length; default(MovementInTime) is a zero
        /// movement.
        /// </summary>
        private readonly long _microSeconds;

        /// <summary>
        /// No range check: any long is accepted, negative values included.
        /// </summary>
        private MovementInTime(long microSeconds) : this()
        {
            _microSeconds = microSeconds;
        }

        /// <summary>
        /// Create a movement from time zero, i.e. t minus 10 seconds.
        /// </summary>
        /// <returns>PointComparisonTimeMovement, i.e. the point in time to compare, which makes it possible to provide the direction and distance of the movement.</returns>
        /// 
        public static PointComparisonMovementBuilder FromZero => From(PointInTime.Zero);

        /// <summary>
        /// Create a static movement that starts forward from a point in time
        /// </summary>
        /// <returns>A new movement builder</returns>
        /// 
        public static MovementBuilder Forward => new MovementBuilder(Direction.Forward);

        /// <summary>
        /// Create a static movement that starts backwards from a point in time
        /// </summary>
        /// <returns>A new movement builder</returns>
        /// 
        public static MovementBuilder Backward => new MovementBuilder(Direction.Backward);

        /// <summary>
        /// Return the duration of this movement, regardless of its direction
        /// </summary>
        /// <returns>The duration of the movement</returns>
        /// 
        public Duration Duration => Duration.FromMicroseconds(Math.Abs(_microSeconds));

        /// <summary>
        /// Passed to the MovementBuilder constructor by the Forward and Backward properties, one
        /// value each.
        /// </summary>
        internal enum Direction
        {
            Forward,
            Backward
        }

        /// <summary>
        /// Verifies which of the two given movements is the farthest from the time zero
        /// </summary>
        /// <param name="left">The first movement to evaluate</param>
        /// <param name="right">The second movement to evaluate</param>
        /// <returns>Which of the two movements which is furthest away from the time zero point, if they are the same lenght, it returns the second movement</returns>
        /// 
        public static MovementInTime Max(MovementInTime left, MovementInTime right)
        {
            // Compares signed counts, not distances from zero, so Max(-10 s, 5 s) is 5 s and Min
            // of the same pair is -10 s. On a tie, the right argument is returned.
            return left > right ? left : right;
        }

        /// <summary>
        /// Verifies which of the two given movements is the shortest from the time zero
        /// </summary>
        /// <param name="left">The first movement to evaluate</param>
        /// <param name="right">The second movement to evaluate</param>
        /// <returns>Which of the two movements which is the shortest, if they are the same lenght, it returns the second movement</returns>
        /// 
        public static MovementInTime Min(MovementInTime left, MovementInTime right)
        {
            return left < right ? left : right;
        }

        /// <summary>
        /// Implicit cast from a duration to a movement.
        /// </summary>
        /// <param name="duration">The duration of the movement</param>
        /// <returns>a new movement</returns>
        /// 
        public static implicit operator MovementInTime(Duration duration)
        {
            // A Duration is never negative, so the result is always forward or zero and keeps the
            // same count: 2 s becomes +2 000 000 microseconds.
            return new MovementInTime(duration.TotalMicroseconds());
        }

        /// <summary>
        /// Create a movement builder, to find ou the direction of a movement. 
        /// First create the builder with From, and then point to the other point in time with the To method of the builder. 
        /// </summary>
        /// <param name="fromPointInTime">The point in time where the movement starts from [PointInTime]</param>
        /// <returns>PointComparisonTimeMovement, i.e. the point in time from which the movement starts, which makes it possible to provide the direction and distance/destination of the movement.</returns>
        /// 
        public static PointComparisonMovementBuilder From(PointInTime fromPointInTime)
        {
            // Only stores the start point; the target point and the direction come later from the
            // builder.
            return new PointComparisonMovementBuilder(fromPointInTime);
        }
        
        /// <summary>
        /// Create a movement from a given number the microseconds
        /// </summary>
        /// <param name="microseconds">The number of microseconds, if negative the movement is backwards</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime FromMicroseconds(long microseconds)
        {
            return new MovementInTime(microseconds);
        }

        /// <summary>
        /// Create a movement from a given number the seconds
        /// </summary>
        /// <param name="seconds">The number of seconds, if negative the movement is backwards</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime FromSeconds(double seconds)
        {
            // Microseconds.FromSeconds does the conversion of fractional seconds.
            return new MovementInTime(Microseconds.FromSeconds(seconds));
        }

        /// <summary>
        /// Create a movement from a given number the milliseconds
        /// </summary>
        /// <param name="milliseconds">The number of milliseconds, if negative the movement is backwards</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime FromMilliseconds(long milliseconds)
        {
            // Whole milliseconds are scaled by 1000 with the sign kept, so -3 ms gives -3 000
            // microseconds.
            return new MovementInTime(milliseconds * GazeTimestampUnitHelper.MillisecondToMicrosecond);
        }

        /// <summary>
        /// Subtraction of two movements
        /// </summary>
        /// <param name="left">A movement, left-hand side of the subtraction operator</param>
        /// <param name="right">A movement, right-hand side of the subtraction operator</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime operator -(MovementInTime left, MovementInTime right)
        {
            // The difference may be negative: 2 s - 5 s gives a backward movement of 3 s, where
            // Duration subtraction would throw.
            return new MovementInTime(left.TotalMicroseconds() - right.TotalMicroseconds());
        }

        /// <summary>
        /// Subtraction of two movements
        /// </summary>
        /// <param name="left">A movement, left-hand side of the subtraction operator</param>
        /// <param name="right">A movement, right-hand side of the subtraction operator</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime Subtract(MovementInTime left, MovementInTime right)
        {
            return left - right;
        }

        /// <summary>
        /// Addition of two movements
        /// </summary>
        /// <param name="left">A movement, left-hand side of the addtion operator</param>
        /// <param name="right">A movement, right-hand side of the addtion operator</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime operator +(MovementInTime left, MovementInTime right)
        {
            // Signs cancel as in plain integer addition: +5 s plus -2 s gives +3 s.
            return new MovementInTime(left.TotalMicroseconds() + right.TotalMicroseconds());
        }

        /// <summary>
        /// Addition of two movements
        /// </summary>
        /// <param name="left">A movement, left-hand side of the addtion operator</param>
        /// <param name="right">A movement, right-hand side of the addtion operator</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime Add(MovementInTime left, MovementInTime right)
        {
            return left + right;
        }

        /// <summary>
        /// Reverses the movement, i.e flips the direction
        /// </summary>
        /// <param name="me">The movement to reverse</param>
        /// <returns>A new movement, i.e. the reversed movement</returns>
        /// 
        public static MovementInTime operator -(MovementInTime me)
        {
            // Flips the sign, so +4 ms becomes -4 ms and zero stays zero.
            return new MovementInTime(-me.TotalMicroseconds());
        }

        /// <summary>
        /// Reverses the movement, i.e flips the direction
        /// </summary>
        /// <param name="me">The movement to reverse</param>
        /// <returns>A new movement, i.e. the reversed movement</returns>
        /// 
        public static MovementInTime Negate(MovementInTime me)
        {
            return -me;
        }

        /// <summary>
        /// Multiple a movement by a given multiplier
        /// </summary>
        /// <param name="multiplier">The multiplier to use on the movement</param>
        /// <param name="me">The movement to multiply</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime operator *(double multiplier, MovementInTime me)
        {
            return me * multiplier;
        }

        /// <summary>
        /// Multiple a movement by a given multiplier
        /// </summary>
        /// <param name="multiplier">The multiplier to use on the movement</param>
        /// <param name="me">The movement to multiply</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime Multiply(double multiplier, MovementInTime me)
        {
            return me * multiplier;
        }

        /// <summary>
        /// Multiple a movement by a given multiplier
        /// </summary>
        /// <param name="me">The movement to multiply</param>
        /// <param name="multiplier">The multiplier to use on the movement</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime operator *(MovementInTime me, double multiplier)
        {
            // Math.Round sends halves to the even neighbour, so 5 microseconds * 0.5 = 2.5 gives 2
            // and -7 * 0.5 = -3.5 gives -4. A negative multiplier reverses the direction.
            return new MovementInTime((long)Math.Round(me.TotalMicroseconds() * multiplier));
        }

        /// <summary>
        /// Multiple a movement by a given multiplier
        /// </summary>
        /// <param name="me">The movement to multiply</param>
        /// <param name="multiplier">The multiplier to use on the movement</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime Multiply(MovementInTime me, double multiplier)
        {
            return me * multiplier;
        }

        /// <summary>
        /// Divide a movement by a given divisor
        /// </summary>
        /// <param name="me">The movement to divide</param>
        /// <param name="divisor">The divisor to divide with</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime operator /(MovementInTime me, double divisor)
        {
            // Convert.ToInt64 applies the same half-to-even rounding. Dividing by zero gives
            // infinity or NaN, which it rejects with OverflowException.
            return new MovementInTime(Convert.ToInt64(
                me.TotalMicroseconds() / divisor));
        }

        /// <summary>
        /// Divide a movement by a given divisor
        /// </summary>
        /// <param name="me">The movement to divide</param>
        /// <param name="divisor">The divisor to divide with</param>
        /// <returns>A new movement</returns>
        /// 
        public static MovementInTime Divide(MovementInTime me, double divisor)
        {
            return me / divisor;
        }

        /// <summary>
        /// Calculate how many times one number fits in another
        /// </summary>
        /// <param name="numerator">The numerator (divident), the number to be divided, left-hand side of the division operator</param>
        /// <param name="denominator">The denominator (divisor), the number by which to divide with, hand hand side of the division operator</param>
        /// <returns>How many times the denominator fits in numerator</returns>
        /// 
        public static double operator /(MovementInTime numerator, MovementInTime denominator)
        {
            // The numerator is cast to double first so the fraction survives: 3 s / 2 s is 1.5,
            // not 1. Opposite directions give a negative ratio, and a zero denominator gives
            // infinity or NaN instead of throwing.
            return (double)numerator.TotalMicroseconds() / denominator.TotalMicroseconds();
        }

        /// <summary>
        /// Calculate how many times one number fits in another
        /// </summary>
        /// <param name="numerator">The numerator (divident), the number to be divided, left-hand side of the division operator</param>
        /// <param name="denominator">The denominator (divisor), the number by which to divide with, hand hand side of the division operator</param>
        /// <returns>How many times the denominator fits in numerator</returns>
        /// 
        public static double Divide(MovementInTime numerator, MovementInTime denominator)
        {
            return numerator / denominator;
        }

        /// <summary>
        /// Verifies if two movements are the same
        /// </summary>
        /// <param name="left">First movement to compare, left-hand side of the comparison operator</param>
        /// <param name="right">Second movement to compare, right-hand side of the comparison operator</param>
        /// <returns>True if the movements are the same, otherwise false</returns>
        /// 
        public static bool operator ==(MovementInTime left, MovementInTime right)
        {
            // Equality is on the signed count, so +1 s and -1 s are not equal even though their
            // Duration values are.
            return left.Equals(right);
        }

        /// <summary>
        /// Verifies if two movements are not the same
        /// </summary>
        /// <param name="left">First movement to compare, left-hand side of the comparison operator</param>
        /// <param name="right">Second movement to compare, right-hand side of the comparison operator</param>
        /// <returns>True if the movements are different, otherwise false</returns>
        /// 
        public static bool operator !=(MovementInTime left, MovementInTime right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Verifies if one movement is shorter, in the sense of it is closer to the time zero
        /// </summary>
        /// <param name="left">First movement to compare, left-hand side of the comparison operator</param>
        /// <param name="right">First movement to compare, right-hand side of the comparison operator</param>
        /// <returns>True if first item is shorter than the second item, otherwise false</returns>
        /// 
        public static bool operator <(MovementInTime left, MovementInTime right)
        {
            // Any backward movement is less than any forward one, whatever the lengths: -10 s < 1
            // s is true.
            return left.TotalMicroseconds() < right.TotalMicroseconds();
        }

        /// <summary>
        /// Verifies if one movement is longer, in the sense of it is further away from the time zero
        /// </summary>
        /// <param name="left">First movement to compare, left-hand side of the comparison operator</param>
        /// <param name="right">First movement to compare, right-hand side of the comparison operator</param>
        /// <returns>True if first item is longer than the second item, otherwise false</returns>
        /// 
        public static bool operator >(MovementInTime left, MovementInTime right)
        {
            return left.TotalMicroseconds() > right.TotalMicroseconds();
        }

        /// <summary>
        /// Verifies if one movement is shorter, in the sense of it is closer to the time zero or is the same length
        /// </summary>
        /// <param name="left">First movement to compare, left-hand side of the comparison operator</param>
        /// <param name="right">First movement to compare, right-hand side of the comparison operator</param>
        /// <returns>True if first item is shorter or the same length as the second item, otherwise false</returns>
        /// 
        public static bool operator <=(MovementInTime left, MovementInTime right)
        {
            // Built from the strict operators, so the four comparisons cannot disagree.
            return !(left > right);
        }

        /// <summary>
        /// Verifies if one movement is longer, in the sense of it is further away from the time zero  or is the same length
        /// </summary>
        /// <param name="left">First movement to compare, left-hand side of the comparison operator</param>
        /// <param name="right">First movement to compare, right-hand side of the comparison operator</param>
        /// <returns>True if first item is longer or the same length as the second item, otherwise false</returns>
        /// 
        public static bool operator >=(MovementInTime left, MovementInTime right)
        {
            return !(left < right);
        }

        /// <summary>
        /// The movement expressed in microseconds
        /// </summary>
        /// <returns>The movement expressed in microseconds</returns>
        /// 
        public long TotalMicroseconds()
        {
            return _microSeconds;
        }

        /// <summary>
        /// Compare this movement to another
        /// </summary>
        /// <param name="other">The other movement</param>
        /// <returns>Less than zero This instance is less than value.
        ///      <br />
        /// Zero This instance is equal to value.<br />
        /// Greater than zero This instance is greater than value.<br /></returns>
        /// 
        public int CompareTo(MovementInTime other)
        {
            // Gives the same ordering as the comparison operators.
            return TotalMicroseconds().CompareTo(other.TotalMicroseconds());
        }

        /// <summary>
        /// Compare this movement to another
        /// </summary>
        /// <param name="obj">The other movement</param>
        /// <returns>Less than zero This instance is less than value.
        ///      <br />
        /// Zero This instance is equal to value.<br />
        /// Greater than zero This instance is greater than value.<br /></returns>
        /// 
        public int CompareTo(object obj)
        {
            // Unboxes without a type test: a null argument throws NullReferenceException, and a
            // boxed value of another type, Duration included, throws InvalidCastException.
            return CompareTo((MovementInTime) obj);
        }

        /// <summary>
        /// Compare this movement to another to see if they are the same
        /// </summary>
        /// <param name="other">The other movement</param>
        /// <returns>True if the movements are the same, otherwise false</returns>
        /// 
        public bool Equals(MovementInTime other)
        {
            return TotalMicroseconds() == other.TotalMicroseconds();
        }

        /// <summary>
        /// Compare this movement to another to see if they are the same
        /// </summary>
        /// <param name="obj">The other movement</param>
        /// <returns>True if the movements are the same, otherwise false</returns>
        /// 
        public override bool Equals(object obj)
        {
            // Only a boxed MovementInTime matches; a boxed Duration with the same count does not.
            return obj is MovementInTime && Equals((MovementInTime)obj);
        }

        /// <summary>
        /// The has code value of the movement
        /// </summary>
        /// <returns>The hash code value of the movement</returns>
        /// 
        public override int GetHashCode()
        {
            // Hashes the same signed count that Equals compares.
            return TotalMicroseconds().GetHashCode();
        }

        /// <summary>
        /// Default string conversion
        /// </summary>
        /// <returns>The movement formatted as a time span</returns>
        /// 
        public override string ToString()
        {
            // TimeFormatter receives the movement itself, sign included.
            return TimeFormatter.FormatAsTimeSpan(this);
        }
    }
}
