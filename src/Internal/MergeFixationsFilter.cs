/*
 * Merges runs of nearby fixations in a lazily streamed movement sequence into single fixations,
 * and passes every other movement through unchanged. Transform reads the input through one
 * peekable consumer. For each fixation, FindLastMergeableFixation looks ahead without consuming to
 * find the furthest fixation reachable through short time gaps and small direction changes.
 * MergeFixations then advances that same enumerator up to the fixation found, so every item it
 * steps over, fixations and other movements alike, is folded into the merged fixation and is not
 * emitted on its own.
 */
using System;
using System.Collections.Generic;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    internal sealed class MergeFixationsFilter : ISingleInputTransform<EyeMovementWithAveragedGaze, EyeMovement>
    {
        private readonly Double _maxAngleBetweenFixations;
        private readonly Duration _maxGapSize;

        public MergeFixationsFilter(Duration maxGapSize, Double maxAngleBetweenFixations)
        {
            _maxAngleBetweenFixations = maxAngleBetweenFixations;
            _maxGapSize = maxGapSize;
        }

        public IEnumerable<EyeMovement> Transform(IEnumerable<EyeMovementWithAveragedGaze> input)
        {
            var multiConsumer = new MultiConsumerEnumerable<EyeMovementWithAveragedGaze>(input);

            using (var peekable = multiConsumer.GetEnumerator())
            {
                multiConsumer.CompleteAddingConsumers();

                while (peekable.MoveNext())
                {
                    if (!(peekable.Current.EyeMovement is Fixation currentFixation))
                    {
                        yield return peekable.Current.EyeMovement;
                    }
                    else
                    {
                        var lastMergeableFixation = FindLastMergeableFixation(peekable, currentFixation);
                        // The lookahead returns the same fixation object when no later fixation
                        // qualified, and that fixation is then emitted as is.
                        if (lastMergeableFixation != currentFixation)
                        {
                            currentFixation = MergeFixations(lastMergeableFixation, peekable);
                        }
                        yield return currentFixation;
                    }
                }
            }
        }

        private Fixation FindLastMergeableFixation(PeekableConsumerEnumerator<EyeMovementWithAveragedGaze> peekable, Fixation fixation)
        {
            var lastMergeableFixation = fixation;

            foreach (var current in peekable.LookAhead())
            {
                // The gap is always measured from the last accepted fixation, so non-fixation
                // items in between are skipped as long as each starts within the gap. For example,
                // with a gap of 75 and the accepted fixation stopping at 1000, an item starting at
                // 1080 ends the search.
                if (current.EyeMovement.Interval.Start > lastMergeableFixation.Interval.Stop + _maxGapSize)
                {
                    break;
                }
                if (current.EyeMovement is Fixation currentFixation)
                {
                    // The angle is compared with the last accepted fixation, not the first one, so
                    // a run can drift step by step as long as each step stays within the limit.
                    if (currentFixation.GazeDirection.AngleInDegreesToNormalized(lastMergeableFixation.GazeDirection) > _maxAngleBetweenFixations)
                    {
                        break;
                    }
                    lastMergeableFixation = currentFixation;
                }
            }
            return lastMergeableFixation;
        }

        private static Fixation MergeFixations(Fixation last, PeekableConsumerEnumerator<EyeMovementWithAveragedGaze> peekable)
        {
            var first = (Fixation)peekable.Current.EyeMovement;
            var timeInterval = TimeInterval.From(first.Interval.Start).To(last.Interval.Stop);

            var pointSum = first.GazePosition.ToVector() * peekable.Current.ValidSamplesCount;
            var vectorSum = first.GazeDirection * peekable.Current.ValidSamplesCount;
            var validGazeDataCounter = peekable.Current.ValidSamplesCount;

            // Moves the shared enumerator forward until the last mergeable fixation is current, so
            // Transform's next MoveNext continues after it. Items with zero valid samples add
            // nothing to the sums.
            while (peekable.Current.EyeMovement != last)
            {
                peekable.MoveNext();
                if (peekable.Current.ValidSamplesCount != 0)
                {
                    pointSum += peekable.Current.AveragedPosition.ToVector() * peekable.Current.ValidSamplesCount;
                    vectorSum += peekable.Current.AveragedDirection * peekable.Current.ValidSamplesCount;
                    validGazeDataCounter += peekable.Current.ValidSamplesCount;
                }
            }

            // This is a mean weighted by sample count, and the first fixation contributes its own
            // position rather than an averaged one. For example, 10 samples at (0.2, 0.3) and 30
            // samples at (0.4, 0.5) give (2+12)/40 = 0.35 and (3+15)/40 = 0.45. The direction sum
            // is only normalized.
            var averagedPosition = pointSum / validGazeDataCounter;
            return new Fixation(
                timeInterval,
                new Point2Df(averagedPosition.X, averagedPosition.Y),
                vectorSum.Normalize());
        }
    }
}
