/*
 * Attaches an angular velocity in degrees per second to gaze samples using a sliding window over
 * consecutive samples with a valid direction. Transform is a lazy iterator that carries one
 * lookahead sample in gazeData between passes of its outer loop. Samples without a valid direction
 * are emitted with unknown velocity, and each run of valid samples is buffered in a fixed-size
 * queue whose first and last entries give the velocity of the middle one. Output keeps input order
 * and each input sample is emitted once.
 */
using System;
using System.Collections.Generic;
using Duration = Tobii.Ivt.import.Duration;
using ISingleInputTransform = Tobii.Ivt.import.ISingleInputTransform<Tobii.Ivt.CombinedGazeData, Tobii.Ivt.Internal.GazeDataWithVelocity>;
using IBasicSingleInputTransform = Tobii.Ivt.import.IBasicSingleInputTransform<Tobii.Ivt.CombinedGazeData, Tobii.Ivt.Internal.GazeDataWithVelocity>;
using RandomAccessQueue = Tobii.Ivt.import.RandomAccessQueue<Tobii.Ivt.CombinedGazeData>;
using ArgumentChecker = Tobii.Ivt.import.ArgumentChecker;

namespace Tobii.Ivt.Internal
{
    internal sealed class GazeVelocityCalculator : ISingleInputTransform
    {
        private readonly Duration _windowLength;

        private readonly Duration _samplingInterval;

        public GazeVelocityCalculator(Duration windowLength, Duration samplingInterval)
        {
            _windowLength = windowLength;
            _samplingInterval = samplingInterval;
        }

        public IEnumerable<GazeDataWithVelocity> Transform(IEnumerable<CombinedGazeData> input)
        {
            // Note: We could probably avoid calculating windowSizeInSamples or do it lazily after
            // receiving at least 2 samples, if the first input sample does not have valid data.

            // However, in practice that would be a very rare case and so we should not
            // optimize for it.

            var windowSizeInSamples = 0;
            // Because this is an iterator, the window-size check below and any exception it raises
            // happen during enumeration, not when Transform is called.
            using (var inputEnumerator = input.GetEnumerator())
            {
                var windowQueue = default(RandomAccessQueue);

                // gazeData holds the next unconsumed sample; null means a new one must be read,
                // and a value left by an earlier pass is handled first.
                var gazeData = default(CombinedGazeData);
                while (true)
                {
                    if (gazeData == null)
                    {
                        if (!inputEnumerator.MoveNext())
                        {
                            break;
                        }

                        gazeData = inputEnumerator.Current;
                    }

                    if (!gazeData.HasValidDirection())
                    {
                        yield return gazeData.AsGazeDataWithUnknownVelocity();

                        gazeData = null;

                        continue;
                    }

                    // Computed once, at the first sample with a valid direction, and reused for
                    // every later run.
                    if (windowSizeInSamples == 0)
                    {
                        windowSizeInSamples = GazeVelocityCalculatorHelper.CalculateWindowSizeFromSamplingInterval(_windowLength, _samplingInterval);
                        ArgumentChecker.VerifyIsPositive(windowSizeInSamples, nameof(windowSizeInSamples));
                    }

                    // A fresh queue per run of valid samples keeps windows from spanning an
                    // invalid sample.
                    windowQueue = RandomAccessQueue.NewFixedSizeQueue(windowSizeInSamples);

                    // The loop always reads one sample ahead, so gazeData ends as the next valid
                    // sample, the invalid one that ended the run, or null at end of input.
                    while (windowQueue.Count < windowSizeInSamples)
                    {
                        windowQueue.Enqueue(gazeData);
                        if (!inputEnumerator.MoveNext())
                        {
                            gazeData = null;
                            break;
                        }

                        gazeData = inputEnumerator.Current;

                        if (!gazeData.HasValidDirection())
                        {
                            break;
                        }
                    }

                    if (windowQueue.Count < windowSizeInSamples)
                    {
                        // We didn't find enough gaze points to calculate velocity, so out the rest as-is
                        while (windowQueue.Count > 0)
                        {
                            yield return windowQueue.Dequeue().AsGazeDataWithUnknownVelocity();
                        }

                        continue;
                    }

                    // A one-sample window has no pair of endpoints to measure between.
                    if (windowSizeInSamples < 2)
                    {
                        // We can't calculate the gaze point velocity, so emit the existing items 

                        while (windowQueue.Count > 0)
                        {
                            yield return windowQueue.Dequeue().AsGazeDataWithUnknownVelocity();
                        }

                        continue;
                    }

                    // Example with a window of 5: midIndex 2 and lastIndex 4, so samples s0 to s2
                    // get the velocity of s0..s4, a later s5 slides the window to s1..s5 and gives
                    // s3 its velocity, and at the end s4 and s5 take that final window's velocity.
                    var midIndex = windowSizeInSamples / 2;
                    var lastIndex = windowSizeInSamples - 1;

                    var firstGazeData = windowQueue.ElementAt(0);
                    var lastGazeData = windowQueue.ElementAt(lastIndex);
                    var gazeVelocity = GazeVelocityCalculatorHelper.GetAngleVelocityInDegreesPerSecond(firstGazeData, lastGazeData);

                    for (var i = 0; i <= midIndex; ++i)
                    {
                        yield return windowQueue.ElementAt(i).AsGazeDataWithVelocity(gazeVelocity);
                    }

                    // Each new valid sample drops the oldest entry and the sample now in the
                    // middle is emitted; an invalid sample stops the loop and stays in gazeData
                    // for the next outer pass.
                    if (gazeData != null)
                    {
                        while (gazeData.HasValidDirection())
                        {
                            windowQueue.Dequeue();
                            windowQueue.Enqueue(gazeData);

                            var currentFirst = windowQueue.ElementAt(0);
                            var current = windowQueue.ElementAt(lastIndex);
                            var velocity = GazeVelocityCalculatorHelper.GetAngleVelocityInDegreesPerSecond(currentFirst, current);
                            yield return windowQueue.ElementAt(midIndex).AsGazeDataWithVelocity(velocity);

                            if (!inputEnumerator.MoveNext())
                            {
                                gazeData = null;
                                break;
                            }

                            gazeData = inputEnumerator.Current;
                        }
                    }

                    // Entries after the middle were never the middle of a full window, so they
                    // share the velocity of the last window.
                    firstGazeData = windowQueue.ElementAt(0);
                    lastGazeData = windowQueue.ElementAt(lastIndex);
                    gazeVelocity = GazeVelocityCalculatorHelper.GetAngleVelocityInDegreesPerSecond(firstGazeData, lastGazeData);

                    for (var i = midIndex + 1; i <= lastIndex; ++i)
                    {
                        yield return windowQueue.ElementAt(i).AsGazeDataWithVelocity(gazeVelocity);
                    }
                }
            }
        }
    }
}
