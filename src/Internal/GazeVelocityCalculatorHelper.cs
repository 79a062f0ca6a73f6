using System;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    internal static class GazeVelocityCalculatorHelper
    {
        /// <summary>
        /// The number of samples that span the window from the first to the last.
        /// </summary>
        public static int CalculateWindowSizeFromSamplingInterval(Duration windowLength, Duration samplingInterval)
        {
            return (int)Math.Round(windowLength / samplingInterval) + 1;
        }

        /// <summary>
        /// The angle between the two samples' gaze directions over the time between them.
        /// </summary>
        public static double GetAngleVelocityInDegreesPerSecond(CombinedGazeData first, CombinedGazeData last)
        {
            var angle = first.GazeDirection.AngleInDegreesToNormalized(last.GazeDirection);
            return angle / Seconds.FromMicroseconds(last.Timestamp - first.Timestamp);
        }
    }
}
