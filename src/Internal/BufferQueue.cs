/*
 * The sliding window of the noise reduction filters. It holds the valid samples of the window in
 * order, and makes the sample in its middle with one part, the gaze position or the gaze
 * direction, filtered over the whole window by the mean or the median.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    internal abstract class BufferQueue
    {
        private readonly List<CombinedGazeData> _items = new List<CombinedGazeData>();

        /// <summary>
        /// Filters the values of one component over the window.
        /// </summary>
        protected BufferQueue(Func<IEnumerable<float>, float> filter)
        {
            Filter = filter;
        }

        protected Func<IEnumerable<float>, float> Filter { get; }

        protected IReadOnlyList<CombinedGazeData> Items => _items;

        public int Count => _items.Count;

        public void Enqueue(CombinedGazeData gazeData)
        {
            _items.Add(gazeData);
        }

        public CombinedGazeData Dequeue()
        {
            var oldest = _items[0];
            _items.RemoveAt(0);
            return oldest;
        }

        public void DequeueAndEnqueue(CombinedGazeData gazeData)
        {
            Dequeue();
            Enqueue(gazeData);
        }

        /// <summary>
        /// The sample in the middle of the queue, with one part filtered over the whole queue.
        /// </summary>
        public CombinedGazeData CreateGazeDataForMidBufferPoint()
        {
            return CreateFiltered(_items[Count / 2]);
        }

        protected abstract CombinedGazeData CreateFiltered(CombinedGazeData midBufferPoint);

        internal static float Mean(IEnumerable<float> values)
        {
            return values.Average();
        }

        internal static float Median(IEnumerable<float> values)
        {
            var sorted = values.OrderBy(v => v).ToList();
            return sorted[sorted.Count / 2];
        }
    }

    internal sealed class GazePositionBufferQueue : BufferQueue
    {
        public GazePositionBufferQueue(Func<IEnumerable<float>, float> filter) : base(filter)
        {
        }

        protected override CombinedGazeData CreateFiltered(CombinedGazeData midBufferPoint)
        {
            var position = new Point2Df(
                Filter(Items.Select(g => g.GazePosition.X)),
                Filter(Items.Select(g => g.GazePosition.Y)));
            return new CombinedGazeData(midBufferPoint.Timestamp, position, midBufferPoint.GazeDirection, midBufferPoint.IsValid);
        }
    }

    internal sealed class GazeDirectionBufferQueue : BufferQueue
    {
        public GazeDirectionBufferQueue(Func<IEnumerable<float>, float> filter) : base(filter)
        {
        }

        protected override CombinedGazeData CreateFiltered(CombinedGazeData midBufferPoint)
        {
            var direction = new Vector3Df(
                Filter(Items.Select(g => g.GazeDirection.X)),
                Filter(Items.Select(g => g.GazeDirection.Y)),
                Filter(Items.Select(g => g.GazeDirection.Z))).Normalize();
            return new CombinedGazeData(midBufferPoint.Timestamp, midBufferPoint.GazePosition, direction, midBufferPoint.IsValid);
        }
    }
}
