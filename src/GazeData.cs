/*
 * The gaze samples that flow between the filter stages: the two-eyed sample recorded from the eye
 * tracker, which eyes it found, and the one-eyed sample that the later stages work on.
 */
using Tobii.Ivt.import;

namespace Tobii.Ivt
{
    /// <summary>
    /// A gaze sample of one combined eye.
    /// </summary>
    public abstract class GazeDataBase
    {
        protected GazeDataBase(long timestamp, Point2Df gazePosition, Vector3Df gazeDirection, bool isValid)
        {
            Timestamp = timestamp;
            GazePosition = gazePosition;
            GazeDirection = gazeDirection;
            IsValid = isValid;
        }

        /// <summary>
        /// Unit Microseconds
        /// </summary>
        public long Timestamp { get; }

        /// <summary>
        /// The gaze point on the display.
        /// </summary>
        public Point2Df GazePosition { get; }

        /// <summary>
        /// The unit vector of the gaze.
        /// </summary>
        public Vector3Df GazeDirection { get; }

        public bool IsValid { get; }
    }

    public class CombinedGazeData : GazeDataBase
    {
        public CombinedGazeData(long timestamp, Point2Df gazePosition, Vector3Df gazeDirection, bool isValid)
            : base(timestamp, gazePosition, gazeDirection, isValid)
        {
        }

        /// <summary>
        /// True when the sample is valid and its direction is not the zero vector.
        /// </summary>
        public bool HasValidDirection()
        {
            return IsValid && (GazeDirection.X != 0 || GazeDirection.Y != 0 || GazeDirection.Z != 0);
        }
    }

    /// <summary>
    /// Which eyes a sample found.
    /// </summary>
    internal struct Validity
    {
        public static readonly Validity NoEyesFound = new Validity(EyeSource.None);
        public static readonly Validity OnlyLeftEyeFound = new Validity(EyeSource.Left);
        public static readonly Validity OnlyRightEyeFound = new Validity(EyeSource.Right);
        public static readonly Validity BothEyesFound = new Validity(EyeSource.Both);

        private readonly EyeSource _eyeSource;

        private Validity(EyeSource eyeSource)
        {
            _eyeSource = eyeSource;
        }

        public bool IsLeftEyeFound => _eyeSource == EyeSource.Left || _eyeSource == EyeSource.Both;

        public bool IsRightEyeFound => _eyeSource == EyeSource.Right || _eyeSource == EyeSource.Both;

        public bool AreBothEyesFound => _eyeSource == EyeSource.Both;
    }

    /// <summary>
    /// A sample of both eyes as the eye tracker recorded it.
    /// </summary>
    internal class RecordedTwoEyedGazeData
    {
        public RecordedTwoEyedGazeData(
            Point2Df leftEyeGazePosition,
            Point2Df rightEyeGazePosition,
            Vector3Df leftEyeGazeDirection,
            Vector3Df rightEyeGazeDirection,
            Vector3Df combinedGazeDirection,
            Validity validity,
            float leftPupilDiameter,
            float rightPupilDiameter,
            Point3Df? leftEyeGazeOrigin,
            Point3Df? rightEyeGazeOrigin,
            Point3Df leftGazePoint3D,
            Point3Df rightGazePoint3D,
            Point3Df combinedGazePoint3D,
            long systemTimestamp)
        {
            LeftEyeGazePosition = leftEyeGazePosition;
            RightEyeGazePosition = rightEyeGazePosition;
            LeftEyeGazeDirection = leftEyeGazeDirection;
            RightEyeGazeDirection = rightEyeGazeDirection;
            CombinedGazeDirection = combinedGazeDirection;
            Validity = validity;
            LeftPupilDiameter = leftPupilDiameter;
            RightPupilDiameter = rightPupilDiameter;
            LeftEyeGazeOrigin = leftEyeGazeOrigin;
            RightEyeGazeOrigin = rightEyeGazeOrigin;
            LeftGazePoint3D = leftGazePoint3D;
            RightGazePoint3D = rightGazePoint3D;
            CombinedGazePoint3D = combinedGazePoint3D;
            SystemTimestamp = systemTimestamp;
        }

        public Point2Df LeftEyeGazePosition { get; }

        public Point2Df RightEyeGazePosition { get; }

        public Vector3Df LeftEyeGazeDirection { get; }

        public Vector3Df RightEyeGazeDirection { get; }

        /// <summary>
        /// The unit vector of both eyes' gaze.
        /// </summary>
        public Vector3Df CombinedGazeDirection { get; }

        public Validity Validity { get; }

        public float LeftPupilDiameter { get; }

        public float RightPupilDiameter { get; }

        /// <summary>
        /// Null for an eye whose data was interpolated.
        /// </summary>
        public Point3Df? LeftEyeGazeOrigin { get; }

        public Point3Df? RightEyeGazeOrigin { get; }

        public Point3Df LeftGazePoint3D { get; }

        public Point3Df RightGazePoint3D { get; }

        public Point3Df CombinedGazePoint3D { get; }

        /// <summary>
        /// Unit Microseconds
        /// </summary>
        public long SystemTimestamp { get; }
    }
}
