/*
 * A plain interval between a Start and a Stop point in time, made in two steps as
 * TimeInterval.From(start).To(stop) through TimeIntervalBuilder. The extensions give the length
 * of any ITimeInterval as a Duration or as a count of microseconds.
 */
namespace Tobii.Ivt.import
{
    /// <summary>
    /// An interval in time from a start point to a stop point.
    /// </summary>
    public struct TimeInterval : ITimeInterval
    {
        /// <summary>
        /// Internal, so code outside the assembly makes an interval through From and To.
        /// </summary>
        internal TimeInterval(PointInTime start, PointInTime stop)
        {
            Start = start;
            Stop = stop;
        }

        /// <summary>
        /// The point in time where the interval starts.
        /// </summary>
        public PointInTime Start { get; }

        /// <summary>
        /// The point in time where the interval stops.
        /// </summary>
        public PointInTime Stop { get; }

        /// <summary>
        /// Create an interval builder from a start point. 
        /// First create the builder with From, and then give the stop point with the To method of the builder.
        /// </summary>
        /// <param name="start">The point in time where the interval starts</param>
        /// <returns>A new interval builder</returns>
        public static TimeIntervalBuilder From(PointInTime start)
        {
            return new TimeIntervalBuilder(start);
        }
    }

    /// <summary>
    /// Builder which keeps the start point given to TimeInterval.From until To supplies the stop point.
    /// </summary>
    public struct TimeIntervalBuilder
    {
        /// <summary>
        /// The start point of the interval to build.
        /// </summary>
        private readonly PointInTime _start;

        /// <summary>
        /// Internal, so code outside the assembly gets a builder only through TimeInterval.From.
        /// </summary>
        internal TimeIntervalBuilder(PointInTime start)
        {
            _start = start;
        }

        /// <summary>
        /// Ends the interval at the given point in time.
        /// </summary>
        /// <param name="stop">The point in time where the interval stops</param>
        /// <returns>The interval from the start point to the stop point</returns>
        public TimeInterval To(PointInTime stop)
        {
            return new TimeInterval(_start, stop);
        }
    }

    /// <summary>
    /// Length of time intervals.
    /// </summary>
    internal static class TimeIntervalExtensions
    {
        /// <summary>
        /// The duration from the start to the stop of the interval.
        /// </summary>
        /// <param name="interval">The interval to measure</param>
        /// <returns>The duration of the interval</returns>
        public static Duration Duration(this ITimeInterval interval)
        {
            // The type is named in full, since the simple name Duration means this method here. A
            // stop before the start throws, as Duration cannot be negative.
            return Tobii.Ivt.import.Duration.From(interval.Start).To(interval.Stop);
        }

        /// <summary>
        /// The duration from the start to the stop of the interval in microseconds.
        /// </summary>
        /// <param name="interval">The interval to measure</param>
        /// <returns>The duration of the interval in microseconds</returns>
        public static long DurationInMicroseconds(this ITimeInterval interval)
        {
            return interval.Duration().TotalMicroseconds();
        }
    }
}
