/*
 * Turns a run of classified gaze samples into an eye movement object with a time interval and
 * averaged gaze values. CreateEyeMovement first sets the interval bounds from the neighbouring
 * samples. It then calls CalculateCreationData once and passes each movement type only the
 * averages its constructor takes. The averaged gaze and valid sample count are returned alongside
 * the movement for every type.
 */
using System;
using System.Collections.Generic;

using PointInTime = Tobii.Ivt.import.PointInTime;
using TimeInterval = Tobii.Ivt.import.TimeInterval;
using Vector3Df = Tobii.Ivt.import.Vector3Df;
using Point2Df = Tobii.Ivt.import.Point2Df;

namespace Tobii.Ivt.Internal
{
    internal static class EyeMovementCreationHelper
    {
        /// <summary>
        /// firstInSequence and lastInSequence are dereferenced without a check and must not be
        /// null, while the two neighbours may be null at the stream edges. Timestamps go to
        /// PointInTime.FromMicroseconds, so they and nominalSampleGap are in microseconds.
        /// </summary>
        public static EyeMovementWithAveragedGaze CreateEyeMovement(
            EyeMovementType eyeMovementType,
            GazeDataBase lastInPreviousSequence,
            GazeDataBase firstInSequence,
            GazeDataBase lastInSequence,
            GazeDataBase firstInNextSequence,
            IReadOnlyList<GazeDataBase> accumulatedGazeData,
            int nominalSampleGap)
        {
            // A previous sample counts as adjacent only if it lies within two nominal gaps; then
            // the start is the midpoint between the two samples, otherwise half a gap before the
            // first sample. Example with gap 8000 and first at 110000: previous at 100000 (10000
            // apart) gives 105000, previous at 80000 (30000 apart) gives 106000.
            var sequenceStartTime = lastInPreviousSequence == null
                || firstInSequence.Timestamp - lastInPreviousSequence.Timestamp > nominalSampleGap * 2
                ? PointInTime.FromMicroseconds(firstInSequence.Timestamp - nominalSampleGap / 2)
                : PointInTime.FromMicroseconds((lastInPreviousSequence.Timestamp + firstInSequence.Timestamp) / 2);

            // Mirror of the start rule: half a gap after the last sample, unless the next sequence
            // starts within two gaps, in which case the midpoint.
            var sequenceEndTime = firstInNextSequence == null
                || firstInNextSequence.Timestamp - lastInSequence.Timestamp > nominalSampleGap * 2
                ? PointInTime.FromMicroseconds(lastInSequence.Timestamp + nominalSampleGap / 2)
                : PointInTime.FromMicroseconds((lastInSequence.Timestamp + firstInNextSequence.Timestamp) / 2);

            var interval = TimeInterval.From(sequenceStartTime).To(sequenceEndTime);

            var creationData = CalculateCreationData(accumulatedGazeData);

            EyeMovement eyeMovement;
            // Invalid ignores the computed averages entirely, and any other enum value reaches the
            // default branch and throws ArgumentException.
            switch (eyeMovementType)
            {
                case EyeMovementType.Fixation:
                    eyeMovement = new Fixation(interval, creationData.AverageVelocity, creationData.AverageGazePosition, creationData.AverageGazeDirection);
                    break;
                case EyeMovementType.Saccade:
                    eyeMovement = new Saccade(interval, creationData.AverageVelocity, creationData.PeakVelocity);
                    break;

                case EyeMovementType.Invalid:
                    eyeMovement = new EyesNotFoundMovement(interval);
                    break;

                case EyeMovementType.Unknown:
                    eyeMovement = new UnknownEyeMovement(interval, creationData.AverageVelocity);
                    break;

                default:
                    throw new ArgumentException("Invalid eye movement type" + eyeMovementType.ToString());
            }

            return new EyeMovementWithAveragedGaze(eyeMovement, creationData.AverageGazePosition, creationData.AverageGazeDirection, creationData.ValidSamplesCount);
        }

        private struct EyeMovementCreationData
        {
            public EyeMovementCreationData(Point2Df averageGazePosition, Vector3Df averageGazeDirection, int validSamplesCount, double averageVelocity, double peakVelocity)
            {
                AverageGazePosition = averageGazePosition;
                AverageGazeDirection = averageGazeDirection;
                ValidSamplesCount = validSamplesCount;
                AverageVelocity = averageVelocity;
                PeakVelocity = peakVelocity;
            }

            public Point2Df AverageGazePosition { get; }

            public Vector3Df AverageGazeDirection { get; }

            public int ValidSamplesCount { get; }

            public double AverageVelocity { get; }

            public double PeakVelocity { get; }
        }

        /// <summary>
        /// Single pass that skips samples whose IsValid is false. Velocity is summed only for valid
        /// samples that are GazeDataWithVelocity with a known velocity, so the velocity count can
        /// be below ValidSamplesCount. Example: valid velocities 20 and 40 plus one valid sample of
        /// unknown velocity give count 3, average 30, peak 40.
        /// </summary>
        private static EyeMovementCreationData CalculateCreationData(IReadOnlyList<GazeDataBase> gazeData)
        {
            var totalAverageGazeX = 0.0;
            var totalAverageGazeY = 0.0;

            var totalAverageGazeDirection = new Vector3Df(0, 0, 0);

            var sampleCount = 0;

            var totalVelocity = 0.0;
            // Peak starts at zero, so it stays 0 when no velocity is known.
            var peakVelocity = 0.0;
            var velocitySampleCount = 0;

            for (var i = 0; i < gazeData.Count; ++i)
            {
                var currentGazeData = gazeData[i];

                if (currentGazeData.IsValid)
                {
                    totalAverageGazeX += currentGazeData.GazePosition.X;
                    totalAverageGazeY += currentGazeData.GazePosition.Y;

                    totalAverageGazeDirection += currentGazeData.GazeDirection;

                    var gazeDataWithVelocity = currentGazeData as GazeDataWithVelocity;
                    if (gazeDataWithVelocity != null && gazeDataWithVelocity.IsVelocityKnown)
                    {
                        totalVelocity += gazeDataWithVelocity.Velocity;
                        peakVelocity = Math.Max(peakVelocity, gazeDataWithVelocity.Velocity);
                        ++velocitySampleCount;
                    }

                    ++sampleCount;
                }
            }

            // Sums are kept in double and cast to float only after dividing; with no valid samples
            // the position stays at (0, 0).
            var averageGazeX = 0.0f;
            var averageGazeY = 0.0f;
            if (sampleCount > 0)
            {
                averageGazeX = (float)(totalAverageGazeX / sampleCount);
                averageGazeY = (float)(totalAverageGazeY / sampleCount);
            }

            var averageGazePosition = new Point2Df(averageGazeX, averageGazeY);

            // The summed direction vectors are normalized instead of divided by the count.
            var averageGazeDirection = totalAverageGazeDirection.Normalize();

            var averageVelocity = velocitySampleCount > 0 ? totalVelocity / velocitySampleCount : 0.0;


            return new EyeMovementCreationData(averageGazePosition, averageGazeDirection, sampleCount, averageVelocity, peakVelocity);
        }
    }
}
