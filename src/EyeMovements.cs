/*
 * The eye movements that the filter hands out: fixations, saccades, movements of unknown kind and
 * spans where no eyes were found, each over an interval of time.
 */
using Tobii.Ivt.import;

namespace Tobii.Ivt
{
    public abstract class EyeMovement : ITimeInterval
    {
        protected EyeMovement(ITimeInterval interval, double averageVelocity)
        {
            Interval = interval;
            AverageVelocity = averageVelocity;
        }

        public ITimeInterval Interval { get; }

        public PointInTime Start => Interval.Start;

        public PointInTime Stop => Interval.Stop;

        /// <summary>
        /// Degrees per second.
        /// </summary>
        public double AverageVelocity { get; }
    }

    public class Fixation : EyeMovement
    {
        public Fixation(ITimeInterval interval, double averageVelocity, Point2Df gazePosition, Vector3Df gazeDirection)
            : base(interval, averageVelocity)
        {
            GazePosition = gazePosition;
            GazeDirection = gazeDirection;
        }

        /// <summary>
        /// A fixation merged from others, whose velocity is not averaged.
        /// </summary>
        public Fixation(ITimeInterval interval, Point2Df gazePosition, Vector3Df gazeDirection)
            : this(interval, 0, gazePosition, gazeDirection)
        {
        }

        public Point2Df GazePosition { get; }

        public Vector3Df GazeDirection { get; }
    }

    public class Saccade : EyeMovement
    {
        public Saccade(ITimeInterval interval, double averageVelocity, double peakVelocity)
            : base(interval, averageVelocity)
        {
            PeakVelocity = peakVelocity;
        }

        /// <summary>
        /// Degrees per second.
        /// </summary>
        public double PeakVelocity { get; }
    }

    public class UnknownEyeMovement : EyeMovement
    {
        public UnknownEyeMovement(ITimeInterval interval, double averageVelocity)
            : base(interval, averageVelocity)
        {
        }
    }

    public class EyesNotFoundMovement : EyeMovement
    {
        public EyesNotFoundMovement(ITimeInterval interval)
            : base(interval, 0)
        {
        }
    }
}
