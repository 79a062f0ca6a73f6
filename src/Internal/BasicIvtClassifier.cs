/*
 * Splits a stream of samples tagged with velocity into runs and turns each run into one eye
 * movement. Transform is a lazy iterator. It classifies each sample and appends it to the current
 * run. A run goes to EyeMovementCreationHelper when the next sample differs in kind or comes too
 * late, together with its neighbours on both sides.
 */
using System.Collections.Generic;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    /// <summary>
    /// The velocity-threshold (I-VT) classifier: a sample slower than the threshold belongs to a
    /// fixation, a faster one to a saccade. Consecutive samples of one kind make one eye movement.
    /// </summary>
    internal sealed class BasicIvtClassifier : ISingleInputTransform<GazeDataWithVelocity, EyeMovementWithAveragedGaze>
    {
        private readonly int _velocityThreshold;
        private readonly int _nominalSampleGap;
        private readonly int _maxTimeBetweenSamples;

        /// <param name="velocityThreshold">Degrees per second</param>
        /// <param name="nominalSampleGap">Unit Microseconds</param>
        /// <param name="maxTimeBetweenSamples">Unit Microseconds</param>
        public BasicIvtClassifier(int velocityThreshold, int nominalSampleGap, int maxTimeBetweenSamples)
        {
            _velocityThreshold = velocityThreshold;
            _nominalSampleGap = nominalSampleGap;
            _maxTimeBetweenSamples = maxTimeBetweenSamples;
        }

        public IEnumerable<EyeMovementWithAveragedGaze> Transform(IEnumerable<GazeDataWithVelocity> input)
        {
            var sequence = new List<GazeDataBase>();
            var sequenceType = EyeMovementType.NotInitialized;
            // This is the last sample of the run handed out before; it is null for the first run.
            GazeDataBase lastInPreviousSequence = null;

            foreach (var gazeData in input)
            {
                var type = Classify(gazeData);
                if (sequence.Count > 0)
                {
                    var lastInSequence = sequence[sequence.Count - 1];
                    // A run ends on a change of kind or on a gap strictly longer than the maximum.
                    // With a maximum of 75000 µs, samples 75000 µs apart stay in one run. A longer
                    // gap splits even two fixations apart.
                    if (type != sequenceType || gazeData.Timestamp - lastInSequence.Timestamp > _maxTimeBetweenSamples)
                    {
                        yield return EyeMovementCreationHelper.CreateEyeMovement(
                            sequenceType, lastInPreviousSequence, sequence[0], lastInSequence, gazeData, sequence, _nominalSampleGap);
                        // A new list is made instead of clearing the old one, so the list already
                        // handed to the helper is not changed afterwards.
                        lastInPreviousSequence = lastInSequence;
                        sequence = new List<GazeDataBase>();
                    }
                }

                sequenceType = type;
                sequence.Add(gazeData);
            }

            if (sequence.Count > 0)
            {
                // The last run has no sample after it, so null is passed as its following
                // neighbour.
                yield return EyeMovementCreationHelper.CreateEyeMovement(
                    sequenceType, lastInPreviousSequence, sequence[0], sequence[sequence.Count - 1], null, sequence, _nominalSampleGap);
            }
        }

        private EyeMovementType Classify(GazeDataWithVelocity gazeData)
        {
            // Validity is tested first, so an invalid sample counts as Invalid even when its
            // velocity is known.
            if (!gazeData.IsValid)
            {
                return EyeMovementType.Invalid;
            }
            if (!gazeData.IsVelocityKnown)
            {
                return EyeMovementType.Unknown;
            }
            // Only a velocity strictly below the threshold is a fixation: with a threshold of 30,
            // a velocity of exactly 30 is a saccade.
            return gazeData.Velocity < _velocityThreshold ? EyeMovementType.Fixation : EyeMovementType.Saccade;
        }
    }
}
