using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    /// <summary>
    /// A combined gaze sample with the angular velocity of the gaze, where it could be calculated.
    /// </summary>
    internal sealed class GazeDataWithVelocity : GazeDataBase
    {
        public GazeDataWithVelocity(long timestamp, Point2Df gazePosition, Vector3Df gazeDirection, bool isValid)
            : base(timestamp, gazePosition, gazeDirection, isValid)
        {
        }

        public GazeDataWithVelocity(long timestamp, Point2Df gazePosition, Vector3Df gazeDirection, bool isValid, double velocity)
            : base(timestamp, gazePosition, gazeDirection, isValid)
        {
            Velocity = velocity;
            IsVelocityKnown = true;
        }

        public bool IsVelocityKnown { get; }

        /// <summary>
        /// Degrees per second.
        /// </summary>
        public double Velocity { get; }
    }
}
