/*
 * Replaces each fixation shorter than the minimum duration with an unknown movement and leaves
 * everything else as it is.
 */
using System.Collections.Generic;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    internal sealed class ReclassifyTooShortFixations : ISingleInputTransform<EyeMovement, EyeMovement>
    {
        private readonly Duration _minimumFixationDuration;

        public ReclassifyTooShortFixations(Duration minimumFixationDuration)
        {
            _minimumFixationDuration = minimumFixationDuration;
        }

        public IEnumerable<EyeMovement> Transform(IEnumerable<EyeMovement> input)
        {
            foreach (var eyeMovement in input)
            {

                // The comparison is strict, so a fixation lasting exactly the minimum is kept. The
                // replacement keeps only the interval and the average velocity.
                if (eyeMovement is Fixation && eyeMovement.Interval.Duration() < _minimumFixationDuration)
                {
                    yield return new UnknownEyeMovement(
                        eyeMovement.Interval,
                        eyeMovement.AverageVelocity);
                }
                else
                {
                    yield return eyeMovement;
                }
            }
        }
    }
}
