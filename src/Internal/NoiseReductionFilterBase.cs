/*
 * Smooths gaze position and gaze direction separately with a sliding window whose buffers are
 * supplied by subclasses. Transform opens two consumers over the same input and sends one through
 * ProcessGazePosition and the other through ProcessGazeDirection. Each of those methods passes
 * samples without a valid value through unchanged and smooths each run of valid samples with a
 * fresh buffer. Both streams emit exactly one item per input item, which lets Transform pair them
 * in step: timestamp, position and validity come from the position stream, and direction comes
 * from the direction stream.
 */
using System;
using System.Collections.Generic;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    public abstract class NoiseReductionFilterBase : ISingleInputTransform<CombinedGazeData, CombinedGazeData>
    {
        bool _allowSmallerWindowNearEndpoints = true;
        int _numberOfPoints = 3;

        protected int NumberOfPoints
        {
            get { return _numberOfPoints; }
            set
            {
                // The window must have a middle point, so only odd positive sizes such as 1, 3 or
                // 5 are accepted. The default is 3, and the constructor assigns through this
                // setter.
                if (value <= 0 || value % 2 == 0)
                {
                    throw new InvalidOperationException("Value must be an odd positive number.");
                }
                _numberOfPoints = value;
            }
        }
        protected bool AllowSmallerWindowNearEndpoints
        {
            get { return _allowSmallerWindowNearEndpoints; }
            set
            {
                _allowSmallerWindowNearEndpoints = value;
            }
        }

        internal abstract BufferQueue CreateGazePositionBufferQueue();
        internal abstract BufferQueue CreateGazeDirectionBufferQueue();

        public NoiseReductionFilterBase(bool allowSmallerWindowNearEndpoints, int numberOfPoints)
        {
            AllowSmallerWindowNearEndpoints = allowSmallerWindowNearEndpoints;
            NumberOfPoints = numberOfPoints;
        }

        public IEnumerable<CombinedGazeData> Transform(IEnumerable<CombinedGazeData> input)
        {
            // NumberOfPoints is passed along with the input because each consumer may run up to a
            // window's worth of samples ahead of the other.
            var multiInput = new MultiConsumerEnumerable<CombinedGazeData>(ValidateInput(input), NumberOfPoints);
            using (var gazeDirEnumerator = multiInput.GetEnumerator())
            using (var gazePosEnumerator = multiInput.GetEnumerator())
            {
                var gazeDirectionProcessed = ProcessGazeDirection(gazeDirEnumerator);
                var gazePositionProcessed = ProcessGazePosition(gazePosEnumerator);

                using (var directionIterator = gazeDirectionProcessed.GetEnumerator())
                {
                    foreach (var gazePositionGazeData in gazePositionProcessed)
                    {
                        directionIterator.MoveNext();
                        var gazeDirectionGazeData = directionIterator.Current;
                        // This runs only after both enumerators have started pulling, so no
                        // consumer is added after reading has begun.
                        multiInput.CompleteAddingConsumers();
                        yield return new CombinedGazeData(
                            gazePositionGazeData.Timestamp,
                            gazePositionGazeData.GazePosition,
                            gazeDirectionGazeData.GazeDirection,
                            gazePositionGazeData.IsValid);
                    }
                }
            }
        }

        private static IEnumerable<CombinedGazeData> ValidateInput(IEnumerable<CombinedGazeData> input)
        {
            return input;
        }

        private IEnumerable<CombinedGazeData> ProcessGazeDirection(PeekableConsumerEnumerator<CombinedGazeData> iterator)
        {
            while (iterator.HasNext())
            {
                // The samples are always pushed into the smoother one at a time. A sample without
                // a valid direction is yielded untouched, and the following valid run goes to
                // ProcessValidSequence.
                while (iterator.HasNext() && !iterator.PeekNext().HasValidDirection())
                {
                    iterator.MoveNext();
                    yield return iterator.Current;
                }
                using (var validDirEnumerator = iterator.GetValidDirectionListIterator())
                {
                    foreach (var validDirGazeData in ProcessValidSequence(validDirEnumerator, CreateGazeDirectionBufferQueue()))
                    {
                        yield return validDirGazeData;
                    }
                }
            }
        }

        private IEnumerable<CombinedGazeData> ProcessGazePosition(PeekableConsumerEnumerator<CombinedGazeData> iterator)
        {
            while (iterator.HasNext())
            {
                while (iterator.HasNext() && !iterator.PeekNext().IsValid)
                {
                    iterator.MoveNext();
                    yield return iterator.Current;
                }

                using (var validEnumerator = iterator.GetValidListIterator())
                {
                    foreach (var validGazeData in ProcessValidSequence(validEnumerator, CreateGazePositionBufferQueue()))
                    {
                        yield return validGazeData;
                    }
                }
            }
        }

        /// <summary>
        /// Works in three phases. The window fills and emits at each odd count, then it slides with
        /// one output per input, and finally it drains and emits at each odd count. With
        /// NumberOfPoints 3 and a run a..e, the outputs come at a, abc, bcd, cde and e, which is
        /// five outputs for five inputs. Short runs also keep the count: a run of 2 emits at a and
        /// then once after draining to 1.
        /// </summary>
        private IEnumerable<CombinedGazeData> ProcessValidSequence(IEnumerator<CombinedGazeData> iterator, BufferQueue buffer)
        {
            while (buffer.Count < NumberOfPoints && iterator.MoveNext())
            {
                buffer.Enqueue(iterator.Current);

                if (buffer.Count % 2 != 0)
                {
                    yield return buffer.CreateGazeDataForMidBufferPoint();
                }
            }

            while (iterator.MoveNext())
            {
                buffer.DequeueAndEnqueue(iterator.Current);
                yield return buffer.CreateGazeDataForMidBufferPoint();
            }

            while (buffer.Count > 0)
            {
                buffer.Dequeue();

                if (buffer.Count % 2 != 0)
                {
                    yield return buffer.CreateGazeDataForMidBufferPoint();
                }
            }
        }
    }
}
