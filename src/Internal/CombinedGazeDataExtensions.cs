/*
 * Reduces a recorded two-eyed sample to the one-eyed sample that the later stages use, as the eye
 * selection says. With Left or Right, it takes that eye's position and normalized direction, valid
 * only if that eye was found. Any other selection averages the positions of the found eyes and
 * keeps the recorded combined direction.
 */
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    internal static class CombinedGazeDataExtensions
    {
        /// <summary>
        /// Makes one eye's sample of a two-eyed one, from the eye or eyes that the selection names.
        /// </summary>
        internal static CombinedGazeData CreateCombinedGazeData(this Timestamped<RecordedTwoEyedGazeData> data, EyeSelection eyeSelection)
        {
            var gaze = data.Payload;
            var validity = gaze.Validity;

            switch (eyeSelection)
            {
                case EyeSelection.Left:
                    return new CombinedGazeData(data.Timestamp, gaze.LeftEyeGazePosition, gaze.LeftEyeGazeDirection.Normalize(), validity.IsLeftEyeFound);

                case EyeSelection.Right:
                    return new CombinedGazeData(data.Timestamp, gaze.RightEyeGazePosition, gaze.RightEyeGazeDirection.Normalize(), validity.IsRightEyeFound);

                default:
                    Point2Df position;
                    if (validity.AreBothEyesFound)
                    {
                        // This takes the midpoint of the two positions: (0.2, 0.4) and (0.4, 0.6)
                        // give (0.3, 0.5).
                        position = gaze.LeftEyeGazePosition.Add(gaze.RightEyeGazePosition).Multiply(0.5f);
                    }
                    else if (validity.IsRightEyeFound)
                    {
                        position = gaze.RightEyeGazePosition;
                    }
                    else
                    {
                        // This branch is also reached when neither eye was found, and then isValid
                        // below comes out false for every selection.
                        position = gaze.LeftEyeGazePosition;
                    }

                    // StrictAverage needs both eyes, while any other selection that reaches this
                    // point accepts either eye alone.
                    var isValid = eyeSelection == EyeSelection.StrictAverage
                        ? validity.AreBothEyesFound
                        : validity.IsLeftEyeFound || validity.IsRightEyeFound;
                    // Unlike the single-eye cases, the combined direction is passed on without
                    // Normalize.
                    return new CombinedGazeData(data.Timestamp, position, gaze.CombinedGazeDirection, isValid);
            }
        }
    }
}
