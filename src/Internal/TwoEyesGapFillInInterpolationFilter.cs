/*
 * Fills short gaps in two-eyed gaze data by interpolating between the valid samples on either side
 * of each gap. Transform splits every sample into four parallel streams: left eye, right eye,
 * combined direction and combined 3D position. Each stream goes through a gap-fill filter built
 * with the same maximum gap duration, and the two eyes share one filter instance. The left stream
 * drives the loop, and the other three are advanced one step per left item. CreateTwoEyeData then
 * rebuilds a record from the four parts and takes its validity from the two eyes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    internal sealed class TwoEyesGapFillInInterpolationFilter : ISingleInputTransform<Timestamped<RecordedTwoEyedGazeData>, Timestamped<RecordedTwoEyedGazeData>>
    {
        private readonly Duration _maximumGapDuration;

        private readonly CommonGapFillInInterpolationFilter<OneEyeData> _oneEyeFilter;
        private readonly CommonGapFillInInterpolationFilter<CombinedDirection> _combinedDirectionFilter;
        private readonly CommonGapFillInInterpolationFilter<CombinedPosition3D> _combinedPosition3DFilter;

        public TwoEyesGapFillInInterpolationFilter(Duration maximumGapDuration)
        {
            _maximumGapDuration = maximumGapDuration;

            _oneEyeFilter = new CommonGapFillInInterpolationFilter<OneEyeData>(_maximumGapDuration, o => o.IsValid, OneEyeGetInterpolated);
            _combinedDirectionFilter = new CommonGapFillInInterpolationFilter<CombinedDirection>(_maximumGapDuration, o => o.IsValid, GetInterpolatedCombinedDirection);
            _combinedPosition3DFilter = new CommonGapFillInInterpolationFilter<CombinedPosition3D>(_maximumGapDuration, o => o.IsValid, GetInterpolatedCombinedPosition3D);
        }

        /// <summary>
        /// Computes before + (after - before) * factor, so a factor of 0 gives the value before the
        /// gap and a factor of 1 gives the value after it.
        /// </summary>
        private static Point2Df LinearInterpolation(Single factor, Point2Df validBeforeGap, Point2Df validAfterGap)
        {
            return validAfterGap.Subtract(validBeforeGap).Multiply(factor).Add(validBeforeGap);
        }

        private static Point3Df LinearInterpolation(Single factor, Point3Df validBeforeGap, Point3Df validAfterGap)
        {
            return validAfterGap.Subtract(validBeforeGap).Multiply(factor).Add(validBeforeGap);
        }

        private static Vector3Df LinearInterpolation(Single factor, Vector3Df validBeforeGap, Vector3Df validAfterGap)
        {
            return validAfterGap.Subtract(validBeforeGap).Multiply(factor).Add(validBeforeGap);
        }

        private static OneEyeData OneEyeGetInterpolated(OneEyeData gd, OneEyeData validBeforeGap, OneEyeData validAfterGap)
        {
            if (validAfterGap.Timestamp - validBeforeGap.Timestamp <= 0)
                throw new ArgumentException("Negative or zero time difference.");

            var factor = GetInterpolationFactor(gd, validBeforeGap, validAfterGap);

            var gazePositionInterpolated = LinearInterpolation(factor, validBeforeGap.GazePosition, validAfterGap.GazePosition);
            // A linear blend of two unit vectors is generally shorter than unit length, so the eye
            // direction is normalized again.
            var gazeDirectionInterpolated = LinearInterpolation(factor, validBeforeGap.GazeDirection, validAfterGap.GazeDirection).Normalize();
            var gaze3DPositionInterpolated = LinearInterpolation(factor, validBeforeGap.Gaze3DPosition, validAfterGap.Gaze3DPosition);

            // The pupil diameter becomes 0 and the pupil position null, and the validity is marked
            // Calculated rather than Certain.
            return new OneEyeData(gd.Timestamp, gazePositionInterpolated, gazeDirectionInterpolated, 0f, null, gaze3DPositionInterpolated, OneEyeValidity.Calculated);
        }

        private static CombinedDirection GetInterpolatedCombinedDirection(CombinedDirection gd, CombinedDirection validBeforeGap, CombinedDirection validAfterGap)
        {
            Vector3Df combinedGazeDirectionInterpolated;
            // The combined direction is interpolated only when the gap sample's X component is
            // exactly 0; otherwise the sample keeps its own direction. Unlike the eye direction,
            // the result is not normalized. Either way, the result is marked valid.
            if (gd.CombinedGazeDirection.X == 0)
            {
                var factor = GetInterpolationFactor(gd, validBeforeGap, validAfterGap);
                combinedGazeDirectionInterpolated = LinearInterpolation(factor, validBeforeGap.CombinedGazeDirection, validAfterGap.CombinedGazeDirection);
            }
            else
            {
                combinedGazeDirectionInterpolated = gd.CombinedGazeDirection;
            }

            return new CombinedDirection(gd.Timestamp, combinedGazeDirectionInterpolated, true);
        }

        private static CombinedPosition3D GetInterpolatedCombinedPosition3D(CombinedPosition3D gd, CombinedPosition3D validBeforeGap, CombinedPosition3D validAfterGap)
        {
            // The 3D position is always interpolated, and the result is marked valid.
            var factor = GetInterpolationFactor(gd, validBeforeGap, validAfterGap);
            var combinedGaze3DPositionInterpolated = LinearInterpolation(factor, validBeforeGap.CombinedGazePosition, validAfterGap.CombinedGazePosition);
            return new CombinedPosition3D(gd.Timestamp, combinedGaze3DPositionInterpolated, true);
        }

        private static Single GetInterpolationFactor(ITimestamped gd, ITimestamped validBeforeGap, ITimestamped validAfterGap)
        {
            if (validAfterGap.Timestamp - validBeforeGap.Timestamp <= 0)
                throw new ArgumentException("Negative or zero time difference.");

            // Gives the fraction of the gap elapsed at the sample. For example, 1000 before, 2000
            // after and 1250 at the sample give 250 / 1000 = 0.25. The cast makes the division
            // floating-point, and the check above rules out a zero divisor.
            return (gd.Timestamp - validBeforeGap.Timestamp) / (Single)(validAfterGap.Timestamp - validBeforeGap.Timestamp);
        }

        private static OneEyeData TwoEyedToRightEye(Timestamped<RecordedTwoEyedGazeData> x)
        {
            return new OneEyeData(
                x.Timestamp,
                x.Payload.RightEyeGazePosition,
                x.Payload.RightEyeGazeDirection,
                x.Payload.RightPupilDiameter,
                x.Payload.RightEyeGazeOrigin,
                x.Payload.RightGazePoint3D,
                ValidityToRightEyeValidity(x.Payload.Validity));
        }

        private static OneEyeData TwoEyedToLeftEye(Timestamped<RecordedTwoEyedGazeData> x)
        {
            return new OneEyeData(
                x.Timestamp,
                x.Payload.LeftEyeGazePosition,
                x.Payload.LeftEyeGazeDirection,
                x.Payload.LeftPupilDiameter,
                x.Payload.LeftEyeGazeOrigin,
                x.Payload.LeftGazePoint3D,
                ValidityToLeftEyeValidity(x.Payload.Validity));
        }

        private static CombinedDirection TwoEyedToCombinedDirection(Timestamped<RecordedTwoEyedGazeData> x)
        {
            return new CombinedDirection(x.Timestamp, x.Payload.CombinedGazeDirection, ValidityToCombinedValidity(x.Payload.Validity));
        }

        private static CombinedPosition3D TwoEyedToCombinedPosition3D(Timestamped<RecordedTwoEyedGazeData> x)
        {
            return new CombinedPosition3D(x.Timestamp, x.Payload.CombinedGazePoint3D, ValidityToCombinedValidity(x.Payload.Validity));
        }

        /// <summary>
        /// Combined data counts as valid for any validity except NoEyesFound.
        /// </summary>
        private static bool ValidityToCombinedValidity(Validity validity)
        {
            return !validity.Equals(Validity.NoEyesFound);
        }

        private static OneEyeValidity ValidityToLeftEyeValidity(Validity validity)
        {
            // Each eye is Certain when found and Invalid otherwise, so only the filter produces
            // Calculated data.
            return validity.IsLeftEyeFound ? OneEyeValidity.Certain : OneEyeValidity.Invalid;
        }

        private static OneEyeValidity ValidityToRightEyeValidity(Validity validity)
        {
            return validity.IsRightEyeFound ? OneEyeValidity.Certain : OneEyeValidity.Invalid;
        }

        private static Timestamped<RecordedTwoEyedGazeData> CreateTwoEyeData(
            PointInTime time,
            OneEyeData left,
            OneEyeData right,
            Vector3Df combinedGazeDirection,
            Point3Df combinedGazePosition3D)
        {
            // The rebuilt validity reflects filled-in eyes, so a gap filled on the left makes that
            // eye count again.
            var validity = GetValidity(left, right);

            var data = new RecordedTwoEyedGazeData(
                left.GazePosition,
                right.GazePosition,
                left.GazeDirection,
                right.GazeDirection,
                combinedGazeDirection,
                validity,
                left.PupilDiameter,
                right.PupilDiameter,
                left.PupilPosition,
                right.PupilPosition,
                left.Gaze3DPosition,
                right.Gaze3DPosition,
                combinedGazePosition3D,
                0L
                );

            return new Timestamped<RecordedTwoEyedGazeData>(time.MicrosecondsSinceZero(), data);
        }

        private static Validity GetValidity(OneEyeData left, OneEyeData right)
        {
            // Both eyes valid give BothEyesFound. A valid left eye gives OnlyLeftEyeFound only
            // when the right eye is exactly Invalid. If the left eye is valid and the right is
            // neither valid nor Invalid, both later checks fail and the result is NoEyesFound.
            if (left.IsValid)
            {
                if(right.IsValid)
                {
                    return Validity.BothEyesFound;
                }
                if(right.Validity == OneEyeValidity.Invalid)
                {
                    return Validity.OnlyLeftEyeFound;
                }
            }
            if(right.IsValid)
            {
                return Validity.OnlyRightEyeFound;
            }
            return Validity.NoEyesFound;
        }

        public IEnumerable<Timestamped<RecordedTwoEyedGazeData>> Transform(IEnumerable<Timestamped<RecordedTwoEyedGazeData>> input)
        {
            var multiInput = new MultiConsumerEnumerable<Timestamped<RecordedTwoEyedGazeData>>(input);

            var leftFiltered = _oneEyeFilter.Transform(multiInput.Select(TwoEyedToLeftEye));
            var rightFiltered = _oneEyeFilter.Transform(multiInput.Select(TwoEyedToRightEye));
            var combinedDirectionFiltered = _combinedDirectionFilter.Transform(multiInput.Select(TwoEyedToCombinedDirection));
            var combinedPosition3DFiltered = _combinedPosition3DFilter.Transform(multiInput.Select(TwoEyedToCombinedPosition3D));

            using (var rightEnumerator = rightFiltered.GetEnumerator())
            using (var combinedDirectionEnumerator = combinedDirectionFiltered.GetEnumerator())
            using (var combinedPosition3DEnumerator = combinedPosition3DFiltered.GetEnumerator())
            {
                // Pulling from the left stream drives all four filters, and the three other
                // streams are stepped in lockstep with it. Each output therefore combines the same
                // input sample's four parts, and its timestamp comes from the left eye.
                foreach (var left in leftFiltered)
                {
                    rightEnumerator.MoveNext();
                    combinedDirectionEnumerator.MoveNext();
                    combinedPosition3DEnumerator.MoveNext();
                    // This is reached only after all four enumerators have pulled their first
                    // item, so no consumer joins the shared input after reading starts.
                    multiInput.CompleteAddingConsumers();
                    yield return CreateTwoEyeData(
                        PointInTime.FromMicroseconds(left.Timestamp),
                        left,
                        rightEnumerator.Current,
                        combinedDirectionEnumerator.Current.CombinedGazeDirection,
                        combinedPosition3DEnumerator.Current.CombinedGazePosition);
                }
            }
        }
    }
}
