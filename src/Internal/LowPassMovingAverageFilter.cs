namespace Tobii.Ivt.Internal
{
    /// <summary>
    /// Replaces each sample's gaze position and direction by their mean over a window of samples.
    /// </summary>
    internal sealed class LowPassMovingAverageFilter : NoiseReductionFilterBase
    {
        public LowPassMovingAverageFilter(bool allowSmallerWindowNearEndpoints, int numberOfPoints)
            : base(allowSmallerWindowNearEndpoints, numberOfPoints)
        {
        }

        internal override BufferQueue CreateGazePositionBufferQueue()
        {
            return new GazePositionBufferQueue(BufferQueue.Mean);
        }

        internal override BufferQueue CreateGazeDirectionBufferQueue()
        {
            return new GazeDirectionBufferQueue(BufferQueue.Mean);
        }
    }
}
