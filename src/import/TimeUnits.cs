/*
 * Unit factors and conversions between microseconds and larger time units. GazeTimestampUnitHelper
 * holds the factors; Microseconds, Seconds and Milliseconds convert counts with them, rounding
 * fractional input to the nearest microsecond. TimeSpanExtensions moves counts to and from
 * TimeSpan ticks, dropping any part finer than a microsecond.
 */
using System;

namespace Tobii.Ivt.import
{
    /// <summary>
    /// Factors between the time units used for gaze timestamps.
    /// </summary>
    internal static class GazeTimestampUnitHelper
    {
        /// <summary>
        /// Minutes in an hour.
        /// </summary>
        public const long HourToMinute = Minutes.PerHour;

        /// <summary>
        /// Seconds in a minute.
        /// </summary>
        public const long MinuteToSecond = 60;

        /// <summary>
        /// Milliseconds in a second.
        /// </summary>
        public const long SecondToMillisecond = 1000;

        /// <summary>
        /// Microseconds in a millisecond.
        /// </summary>
        public const long MillisecondToMicrosecond = 1000;

        /// <summary>
        /// Microseconds in a second.
        /// </summary>
        public const long SecondToMicrosecond = SecondToMillisecond * MillisecondToMicrosecond;

        /// <summary>
        /// Microseconds in a minute.
        /// </summary>
        public const long MinuteToMicrosecond = MinuteToSecond * SecondToMicrosecond;

        /// <summary>
        /// Microseconds in an hour.
        /// </summary>
        public const long HourToMicrosecond = HourToMinute * MinuteToMicrosecond;
    }

    /// <summary>
    /// Conversions into microseconds.
    /// </summary>
    internal static class Microseconds
    {
        /// <summary>
        /// Converts seconds to microseconds, rounded to the nearest microsecond.
        /// </summary>
        /// <param name="seconds">The number of seconds</param>
        /// <returns>The number of microseconds</returns>
        public static long FromSeconds(double seconds)
        {
            return Seconds.ToMicroseconds(seconds);
        }
    }

    /// <summary>
    /// Conversions between seconds and microseconds.
    /// </summary>
    internal static class Seconds
    {
        /// <summary>
        /// Converts seconds to microseconds, rounded to the nearest microsecond.
        /// </summary>
        /// <param name="seconds">The number of seconds</param>
        /// <returns>The number of microseconds</returns>
        public static long ToMicroseconds(double seconds)
        {
            // Convert.ToInt64 rounds to the nearest whole count, halves to the even neighbour.
            return Convert.ToInt64(seconds * GazeTimestampUnitHelper.SecondToMicrosecond);
        }

        /// <summary>
        /// Converts microseconds to seconds.
        /// </summary>
        /// <param name="microseconds">The number of microseconds</param>
        /// <returns>The number of seconds, fraction included</returns>
        public static double FromMicroseconds(long microseconds)
        {
            return (double)microseconds / GazeTimestampUnitHelper.SecondToMicrosecond;
        }
    }

    /// <summary>
    /// Conversions between milliseconds and microseconds.
    /// </summary>
    internal static class Milliseconds
    {
        /// <summary>
        /// Converts whole milliseconds to microseconds.
        /// </summary>
        /// <param name="milliseconds">The number of milliseconds</param>
        /// <returns>The number of microseconds</returns>
        public static long ToMicroseconds(long milliseconds)
        {
            return milliseconds * GazeTimestampUnitHelper.MillisecondToMicrosecond;
        }

        /// <summary>
        /// Converts milliseconds to microseconds, rounded to the nearest microsecond.
        /// </summary>
        /// <param name="milliseconds">The number of milliseconds</param>
        /// <returns>The number of microseconds</returns>
        public static long ToMicroseconds(double milliseconds)
        {
            return Convert.ToInt64(milliseconds * GazeTimestampUnitHelper.MillisecondToMicrosecond);
        }

        /// <summary>
        /// Converts microseconds to whole milliseconds, dropping the fraction.
        /// </summary>
        /// <param name="microseconds">The number of microseconds</param>
        /// <returns>The number of whole milliseconds</returns>
        public static int FromMicroseconds(long microseconds)
        {
            // Integer division truncates toward zero, so 1 999 microseconds give 1.
            return (int)(microseconds / GazeTimestampUnitHelper.MillisecondToMicrosecond);
        }

        /// <summary>
        /// Converts microseconds to milliseconds, keeping the fraction.
        /// </summary>
        /// <param name="microseconds">The number of microseconds</param>
        /// <returns>The number of milliseconds, fraction included</returns>
        public static double FromMicrosecondsNotRounded(long microseconds)
        {
            return (double)microseconds / GazeTimestampUnitHelper.MillisecondToMicrosecond;
        }
    }

    /// <summary>
    /// Conversions between TimeSpan and microseconds.
    /// </summary>
    internal static class TimeSpanExtensions
    {
        /// <summary>
        /// Creates a TimeSpan from a number of microseconds.
        /// </summary>
        /// <param name="microseconds">The number of microseconds</param>
        /// <returns>A TimeSpan of that length</returns>
        public static TimeSpan FromMicroseconds(long microseconds)
        {
            return TimeSpan.FromTicks(microseconds * Ticks.PerMicroSecond);
        }

        /// <summary>
        /// The whole number of microseconds in the TimeSpan; ticks finer than a microsecond are dropped.
        /// </summary>
        /// <param name="timeSpan">The TimeSpan to convert</param>
        /// <returns>The number of microseconds</returns>
        public static long TotalMicroseconds(this TimeSpan timeSpan)
        {
            return timeSpan.Ticks / Ticks.PerMicroSecond;
        }
    }
}
