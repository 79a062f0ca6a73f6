namespace Tobii.Ivt.Internal
{
    /// <summary>
    /// Replaces each sample's gaze position and direction by their median over a window of
    /// samples, component by component.
    /// </summary>
    internal sealed class LowPassMovingMedianFilter : NoiseReductionFilterBase
    {
        public LowPassMovingMedianFilter(bool allowSmallerWindowNearEndpoints, int numberOfPoints)
            : base(allowSmallerWindowNearEndpoints, numberOfPoints)
        {
        }

        internal override BufferQueue CreateGazePositionBufferQueue()
        {
            return new GazePositionBufferQueue(BufferQueue.Median);
        }

        internal override BufferQueue CreateGazeDirectionBufferQueue()
        {
            return new GazeDirectionBufferQueue(BufferQueue.Median);
        }
    }
}
