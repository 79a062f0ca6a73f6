using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    /// <summary>
    /// An eye movement with the mean gaze of its valid samples, so that movements can be merged
    /// weighted by their sample counts.
    /// </summary>
    internal sealed class EyeMovementWithAveragedGaze
    {
        public EyeMovementWithAveragedGaze(EyeMovement eyeMovement, Point2Df averagedPosition, Vector3Df averagedDirection, int validSamplesCount)
        {
            EyeMovement = eyeMovement;
            AveragedPosition = averagedPosition;
            AveragedDirection = averagedDirection;
            ValidSamplesCount = validSamplesCount;
        }

        public EyeMovement EyeMovement { get; }

        public Point2Df AveragedPosition { get; }

        public Vector3Df AveragedDirection { get; }

        public int ValidSamplesCount { get; }
    }
}
