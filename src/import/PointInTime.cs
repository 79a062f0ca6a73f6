/*
 * Represents an instant as one signed count of microseconds, which is the only state the struct
 * holds, so every constructor, factory and operator either builds that long or reads it. The
 * clock-part properties get hours, minutes, seconds and sub-second parts from the count by integer
 * division and remainder. Comparison, equality and hashing all look at the count alone, so they
 * always agree with each other. Arithmetic pairs instants with MovementInTime spans and turns both
 * sides into microseconds before combining them.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Tobii.Ivt.import
{
    [DebuggerDisplay("{Timestamp}")]
    public struct PointInTime : ITimestamped,
        IComparable<PointInTime>,
        IEquatable<PointInTime>
    {
        /// <summary>
        /// Adds the clock parts into one microsecond total without checking their ranges, so minute
        /// 90 adds an hour and a half and negative parts subtract.
        /// </summary>
        public PointInTime( long hour, long minute, long second, long microsecond ) : this(
            hour * GazeTimestampUnitHelper.HourToMicrosecond +
            minute * GazeTimestampUnitHelper.MinuteToMicrosecond +
            second * GazeTimestampUnitHelper.SecondToMicrosecond +
            microsecond )
        {
        }

        public PointInTime( long microsecondsSinceZero )
        {
            Timestamp = microsecondsSinceZero;
        }

        public static PointInTime MaxValue
        {
            get { return FromMicroseconds( long.MaxValue ); }
        }

        public static PointInTime MinValue
        {
            get { return FromMicroseconds( long.MinValue ); }
        }

        public static PointInTime Zero
        {
            get { return FromMicroseconds( 0 ); }
        }

        /// <summary>
        /// Returns microseconds since zero.
        /// </summary>
        public long Timestamp { get; }

        /// <summary>
        /// The remainder by the microseconds in a second keeps the whole sub-second part, so it
        /// includes the digits Milliseconds reports. C# remainder takes the sign of the dividend,
        /// so a negative Timestamp gives negative parts here and in the other accessors.
        /// </summary>
        public int Microseconds
        {
            get
            {
                return (int) ( Timestamp % GazeTimestampUnitHelper.SecondToMicrosecond );
            }
        }

        public int Milliseconds
        {
            get
            {
                // Integer division drops the sub-millisecond digits first, then the remainder
                // keeps only the millisecond position within the current second.
                return (int) ( ( Timestamp / GazeTimestampUnitHelper.MillisecondToMicrosecond ) %
                               GazeTimestampUnitHelper.SecondToMillisecond );
            }
        }

        public int Seconds
        {
            get
            {
                return (int) ( ( Timestamp / GazeTimestampUnitHelper.SecondToMicrosecond ) %
                               GazeTimestampUnitHelper.MinuteToSecond );
            }
        }

        public int Minutes
        {
            get
            {
                return (int) ( ( Timestamp / GazeTimestampUnitHelper.MinuteToMicrosecond ) %
                               GazeTimestampUnitHelper.HourToMinute );
            }
        }

        /// <summary>
        /// No larger unit reduces this value, so hours keep counting past a day instead of
        /// wrapping.
        /// </summary>
        public int Hours
        {
            get
            {
                return (int) ( Timestamp / GazeTimestampUnitHelper.HourToMicrosecond );
            }
        }

        public static PointInTime FromMicroseconds( long microsecondsSinceZero )
        {
            return new PointInTime( microsecondsSinceZero );
        }

        public static PointInTime FromMilliseconds( long millisecondsSinceZero )
        {
            return FromMicroseconds( GazeTimestampUnitHelper.MillisecondToMicrosecond *
                                     millisecondsSinceZero );
        }

        public static PointInTime FromSeconds( double seconds )
        {
            // Any rounding of fractional seconds is done by Microseconds.FromSeconds, not here.
            return new PointInTime( Tobii.Ivt.import.Microseconds.FromSeconds( seconds ) );
        }

        public static PointInTime FromTicks( long ticks )
        {
            // Integer division truncates toward zero, so 15 ticks become 1 microsecond and -15
            // ticks become -1.
            return FromMicroseconds( ticks / Ticks.PerMicroSecond );
        }

        public static bool operator ==( PointInTime left, PointInTime right )
        {
            return left.Equals( right );
        }

        public static bool operator !=( PointInTime left, PointInTime right )
        {
            return !( left == right );
        }

        /// <summary>
        /// The relational operators compare the raw counts, the same value that CompareTo and
        /// Equals use.
        /// </summary>
        public static bool operator <( PointInTime left, PointInTime right )
        {
            return left.MicrosecondsSinceZero() < right.MicrosecondsSinceZero();
        }

        public static bool operator >( PointInTime left, PointInTime right )
        {
            return left.MicrosecondsSinceZero() > right.MicrosecondsSinceZero();
        }

        public static bool operator <=( PointInTime left, PointInTime right )
        {
            return left.MicrosecondsSinceZero() <= right.MicrosecondsSinceZero();
        }

        public static bool operator >=( PointInTime left, PointInTime right )
        {
            return left.MicrosecondsSinceZero() >= right.MicrosecondsSinceZero();
        }

        public static PointInTime Last( PointInTime point1, PointInTime point2 )
        {
            // Returns point1 only when IsAfter reports it later than point2; in every other case
            // point2 is returned.
            return PointInTimeOperations.IsAfter( point1, point2 ) ? point1 : point2;
        }

        public static PointInTime First( PointInTime point1, PointInTime point2 )
        {
            return PointInTimeOperations.IsBefore( point1, point2 ) ? point1 : point2;
        }

        /// <summary>
        /// Min and Max just forward to First and Last, so they follow the same choice rules.
        /// </summary>
        public static PointInTime Min( PointInTime point1, PointInTime point2 )
        {
            return First( point1, point2 );
        }

        public static PointInTime Max( PointInTime point1, PointInTime point2 )
        {
            return Last( point1, point2 );
        }

        public static PointInTime operator +( PointInTime point, MovementInTime movement )
        {
            return new PointInTime( point.MicrosecondsSinceZero() + movement.TotalMicroseconds() );
        }

        public static PointInTime Add( PointInTime point, MovementInTime movement )
        {
            return point + movement;
        }

        public static PointInTime operator -( PointInTime point, MovementInTime movement )
        {
            return new PointInTime( point.MicrosecondsSinceZero() - movement.TotalMicroseconds() );
        }

        public static PointInTime Subtract( PointInTime point, MovementInTime movement )
        {
            return point - movement;
        }

        /// <summary>
        /// Adding two instants gives a span whose length is the sum of both counts, for example 2
        /// µs and 5 µs give a 7 µs movement.
        /// </summary>
        public static MovementInTime operator +( PointInTime point1, PointInTime point2 )
        {
            return MovementInTime.FromMicroseconds(
                point1.MicrosecondsSinceZero() + point2.MicrosecondsSinceZero() );
        }

        public static MovementInTime Add( PointInTime point1, PointInTime point2 )
        {
            return point1 + point2;
        }

        /// <summary>
        /// The result is point1 minus point2, so an earlier point1 gives a negative movement: 3 µs
        /// minus 10 µs is -7 µs.
        /// </summary>
        public static MovementInTime operator -( PointInTime point1, PointInTime point2 )
        {
            return MovementInTime.FromMicroseconds(
                point1.MicrosecondsSinceZero() - point2.MicrosecondsSinceZero() );
        }

        public static MovementInTime Subtract( PointInTime point1, PointInTime point2 )
        {
            return point1 - point2;
        }


        public int CompareTo(PointInTime other)
        {
            return Timestamp.CompareTo(other.Timestamp);
        }

        public long MicrosecondsSinceZero()
        {
            return Timestamp;
        }

        public bool Equals( PointInTime other )
        {
            return other.Timestamp.Equals( Timestamp );
        }

        public override bool Equals( object obj )
        {
            return obj is PointInTime && Equals( (PointInTime) obj );
        }

        /// <summary>
        /// Hashes only the count, which matches Equals comparing only the count.
        /// </summary>
        public override int GetHashCode()
        {
            return Timestamp.GetHashCode() * 397;
        }

        public override string ToString()
        {
            // Prints the bare microsecond count with invariant digits, not a clock-style string.
            return Timestamp.ToString( CultureInfo.InvariantCulture );
        }
    }
}
