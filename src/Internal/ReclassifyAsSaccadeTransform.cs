/*
 * Merges groups of saccades and unknown movements when the counts of the two kinds fit a fixed
 * rule. A group opens at the first saccade and collects every following saccade or unknown
 * movement. Any other movement, or the end of the input, closes the group: its Finalize result is
 * emitted first, then the movement that closed it. Unknown movements seen while no group is open
 * pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    internal sealed class ReclassifyAsSaccadeTransform : ISingleInputTransform<EyeMovement, EyeMovement>
    {
        public IEnumerable<EyeMovement> Transform(IEnumerable<EyeMovement> input)
        {
            MergeSaccadeHelper saccadeHelper = null;
            foreach (var eyeMovement in input)
            {
                if (eyeMovement is Saccade saccade)
                {
                    if (saccadeHelper == null)
                    {
                        saccadeHelper = new MergeSaccadeHelper();
                    }
                    saccadeHelper.Add(saccade);
                }
                else if (eyeMovement is UnknownEyeMovement unknownEyeMovement)
                {
                    // An unknown movement cannot open a group, so it is only absorbed after a
                    // saccade.
                    if (saccadeHelper == null)
                    {
                        yield return unknownEyeMovement;
                    }
                    else
                    {
                        saccadeHelper.Add(unknownEyeMovement);
                    }
                }
                else
                {
                    if (saccadeHelper != null)
                    {
                        foreach (var eyeMovementInBucket in saccadeHelper.Finalize())
                        {
                            yield return eyeMovementInBucket;
                        }

                        saccadeHelper = null;
                    }
                    yield return eyeMovement;
                }
            }

            if (saccadeHelper != null)
            {
                foreach (var eyeMovementInBucket in saccadeHelper.Finalize())
                {
                    yield return eyeMovementInBucket;
                }
            }
        }

        private class MergeSaccadeHelper
        {
            private List<EyeMovement> _eyeMovements;
            private double _peakVelocity;

            private int _countOfUnknowns;
            private int _countOfSaccades;

            public MergeSaccadeHelper()
            {
                _eyeMovements = new List<EyeMovement>();
            }

            public void Add(Saccade saccade)
            {
                _eyeMovements.Add(saccade);
                // The peak starts at 0, so the merged peak is the largest peak seen in the group.
                _peakVelocity = Math.Max(saccade.PeakVelocity, _peakVelocity);
                _countOfSaccades++;
            }

            public void Add(UnknownEyeMovement unknownEyeMovement)
            {
                _eyeMovements.Add(unknownEyeMovement);
                _countOfUnknowns++;
            }

            public IEnumerable<EyeMovement> Finalize()
            {
                // A single saccade alone is returned without being rebuilt.
                if (_countOfSaccades == 1 && _countOfUnknowns == 0)
                {
                    return _eyeMovements;
                }

                // Merges only when the saccades outnumber the unknowns by exactly one. The average
                // velocity is weighted by duration. For example, S(100, 200), U(50, 50) and S(150,
                // 300) give (20000+2500+45000)/300 = 225, spanning from the first start to the
                // last stop. Groups such as S U or S U U are returned unchanged.
                if (_countOfSaccades == _countOfUnknowns + 1)
                {
                    var averageVelocity = _eyeMovements.Sum(e => e.AverageVelocity * e.Interval.DurationInMicroseconds())
                        / _eyeMovements.Sum(e => e.Interval.DurationInMicroseconds());
                    var merged = new Saccade(TimeInterval.From(_eyeMovements.First().Start).To(_eyeMovements.Last().Stop), averageVelocity, _peakVelocity);
                    return new[] { merged };
                }
                else
                {
                    return _eyeMovements;
                }
            }
        }
    }
}
