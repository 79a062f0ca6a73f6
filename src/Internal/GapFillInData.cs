/*
 * The parts of a two-eyed sample that the gap fill-in filter interpolates one by one: each eye,
 * the combined gaze direction and the combined 3D gaze point.
 */
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    /// <summary>
    /// Implements ITimestamped, the constraint that CommonGapFillInInterpolationFilter&lt;T&gt; and
    /// its maximum-gap check rely on, so each eye can be buffered and interpolated by its own
    /// timestamp.
    /// </summary>
    internal sealed class OneEyeData : ITimestamped
    {
        /// <summary>
        /// Stores every argument as given, with nothing checked or normalized here.
        /// </summary>
        public OneEyeData(long timestamp, Point2Df gazePosition, Vector3Df gazeDirection, float pupilDiameter, Point3Df? pupilPosition, Point3Df gaze3DPosition, OneEyeValidity validity)
        {
            Timestamp = timestamp;
            GazePosition = gazePosition;
            GazeDirection = gazeDirection;
            PupilDiameter = pupilDiameter;
            PupilPosition = pupilPosition;
            Gaze3DPosition = gaze3DPosition;
            Validity = validity;
        }

        public long Timestamp { get; }

        public Point2Df GazePosition { get; }

        public Vector3Df GazeDirection { get; }

        public float PupilDiameter { get; }

        /// <summary>
        /// This is nullable, unlike the gaze points, so an item may carry no pupil position.
        /// </summary>
        public Point3Df? PupilPosition { get; }

        public Point3Df Gaze3DPosition { get; }

        public OneEyeValidity Validity { get; }

        /// <summary>
        /// True for data that was found or calculated.
        /// </summary>
        public bool IsValid => Validity != OneEyeValidity.Invalid;
    }

    /// <summary>
    /// Keeps the combined direction apart from the eyes, with a validity flag of its own.
    /// </summary>
    internal sealed class CombinedDirection : ITimestamped
    {
        public CombinedDirection(long timestamp, Vector3Df combinedGazeDirection, bool isValid)
        {
            Timestamp = timestamp;
            CombinedGazeDirection = combinedGazeDirection;
            IsValid = isValid;
        }

        public long Timestamp { get; }

        public Vector3Df CombinedGazeDirection { get; }

        public bool IsValid { get; }
    }

    /// <summary>
    /// Same shape as CombinedDirection, holding the combined 3D gaze point instead.
    /// </summary>
    internal sealed class CombinedPosition3D : ITimestamped
    {
        public CombinedPosition3D(long timestamp, Point3Df combinedGazePosition, bool isValid)
        {
            Timestamp = timestamp;
            CombinedGazePosition = combinedGazePosition;
            IsValid = isValid;
        }

        public long Timestamp { get; }

        public Point3Df CombinedGazePosition { get; }

        /// <summary>
        /// Taken from the constructor as given; nothing here derives it from the point.
        /// </summary>
        public bool IsValid { get; }
    }
}
