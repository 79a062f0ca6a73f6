/*
 * Builds synthetic gaze records for tests: two-eyed recordings, combined samples, samples with a
 * velocity, averaged fixations and millisecond intervals. Gaze directions lie in the x-z plane and
 * are given in degrees, and every helper except TwoEyed fixes the y screen position at 0.5. Join
 * chains the pipeline stages chosen by config flags. Velocity, Merge and SampleLength are shared,
 * so a test that builds a single stage gets the same settings that Join uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.Ivt.import;
using Tobii.Ivt.Interface;
using Tobii.Ivt.Internal;

namespace Tobii.Ivt.Tests
{
    /// <summary>
    /// Synthetic samples, and the stages joined as TobiiIvtInterface's constructor joins them.
    /// </summary>
    internal static class Samples
    {
        /// <summary>
        /// Sample spacing at 60 Hz in microseconds; integer division gives 16666, not 16666.67.
        /// </summary>
        public const long Gap60Hz = 1000000 / 60;

        /// <summary>
        /// Unit vector turned from +z toward +x: 0 degrees gives (0,0,1) and 90 gives (1,0,0), so
        /// the angle between two results equals the difference of their arguments, up to 180.
        /// </summary>
        public static Vector3Df Direction(double degrees)
        {
            var radians = degrees * Math.PI / 180;
            return new Vector3Df((float)Math.Sin(radians), 0, (float)Math.Cos(radians));
        }

        /// <summary>
        /// The one direction fills all three direction arguments and both origins sit at z 600; the
        /// two 3D points built from left and right copy their screen coordinates with z 0.
        /// </summary>
        public static Timestamped<RecordedTwoEyedGazeData> TwoEyed(long timestamp, Validity validity, Point2Df left, Point2Df right, Vector3Df direction)
        {
            var origin = new Point3Df(0, 0, 600);
            var data = new RecordedTwoEyedGazeData(left, right, direction, direction, direction, validity, 3, 3,
                origin, origin, new Point3Df(left.X, left.Y, 0), new Point3Df(right.X, right.Y, 0), new Point3Df(0, 0, 0), timestamp);
            return new Timestamped<RecordedTwoEyedGazeData>(timestamp, data);
        }

        /// <summary>
        /// Both eyes share one position and are marked BothEyesFound, so only time, x and angle
        /// vary.
        /// </summary>
        public static Timestamped<RecordedTwoEyedGazeData> Both(long timestamp, float x, double degrees)
        {
            var position = new Point2Df(x, 0.5f);
            return TwoEyed(timestamp, Validity.BothEyesFound, position, position, Direction(degrees));
        }

        public static CombinedGazeData Combined(long timestamp, float x, double degrees, bool isValid = true)
        {
            return new CombinedGazeData(timestamp, new Point2Df(x, 0.5f), Direction(degrees), isValid);
        }

        /// <summary>
        /// Position and direction are fixed, so tests vary only time and velocity.
        /// </summary>
        public static GazeDataWithVelocity WithVelocity(long timestamp, double velocity)
        {
            return new GazeDataWithVelocity(timestamp, new Point2Df(0.5f, 0.5f), Direction(0), true, velocity);
        }

        /// <summary>
        /// Times are in milliseconds; the averaged gaze repeats the fixation's own position and
        /// direction, and samples is passed as the count.
        /// </summary>
        public static EyeMovementWithAveragedGaze FixationAt(long startMs, long stopMs, double degrees, float x = 0.5f, int samples = 3)
        {
            var fixation = new Fixation(Interval(startMs, stopMs), 1, new Point2Df(x, 0.5f), Direction(degrees));
            return new EyeMovementWithAveragedGaze(fixation, fixation.GazePosition, fixation.GazeDirection, samples);
        }

        public static ITimeInterval Interval(long startMs, long stopMs)
        {
            return TimeInterval.From(PointInTime.FromMilliseconds(startMs)).To(PointInTime.FromMilliseconds(stopMs));
        }

        /// <summary>
        /// The stages from two eyes to eye movements, joined as the constructor joins them.
        /// </summary>
        public static IEnumerable<EyeMovement> Join(IvtConfiguration config, IEnumerable<Timestamped<RecordedTwoEyedGazeData>> gazeData)
        {
            // Gap filling works on two-eyed data, so it runs before the eyes are combined; when it
            // is disabled the input passes on unchanged.
            var filled = config.GapFillInInterpolationEnabled
                ? new TwoEyesGapFillInInterpolationFilter(Duration.FromMilliseconds(config.MaxGapDurationMilliseconds)).Transform(gazeData)
                : gazeData;
            var oneEyed = new TwoEyesToOneConverter(config.TwoEyesToOneConverter).Transform(filled);
            // Any other NoiseReductionFilter value leaves the one-eyed data unfiltered.
            var filtered = config.NoiseReductionFilter == NoiseReduction.MovingAverage
                ? new LowPassMovingAverageFilter(true, config.NoiseReductionWindowSizeAsNumberOfSamples).Transform(oneEyed)
                : config.NoiseReductionFilter == NoiseReduction.MovingMedian
                    ? new LowPassMovingMedianFilter(true, config.NoiseReductionWindowSizeAsNumberOfSamples).Transform(oneEyed)
                    : oneEyed;
            var withVelocity = Velocity(config).Transform(filtered);
            // The cast binds before the multiplication, so a fractional millisecond setting is
            // truncated first and then scaled to microseconds, e.g. 75.9 becomes 75000.
            var classified = new BasicIvtClassifier(config.IvtClassifierFixationVelocityThresholdDegreesPerSecond, SampleLength(config), (int)config.MaxTimeBetweenFixationsMilliSeconds * 1000)
                .Transform(withVelocity);
            // Without merging, the classifier's results are unwrapped here; with merging they go
            // to the merge filter still wrapped. Discarding is reached only when merging is on,
            // and saccade reclassification only when discarding is on.
            if (!config.MergeAdjacentFixationsEnabled)
                return classified.Select(c => c.EyeMovement);
            var merged = Merge(config).Transform(classified);
            if (!config.DiscardTooShortFixationsEnabled)
                return merged;
            var reclassified = new ReclassifyTooShortFixations(Duration.FromMilliseconds(config.DiscardTooShortFixationsMinimumFixationDurationMilliSeconds)).Transform(merged);
            return config.ReclassifyAsSaccadeEnabled ? new ReclassifyAsSaccadeTransform().Transform(reclassified) : reclassified;
        }

        public static GazeVelocityCalculator Velocity(IvtConfiguration config)
        {
            return new GazeVelocityCalculator(
                Duration.FromMilliseconds(config.VelocityCalculatorWindowLengthMilliSeconds),
                Duration.FromMicroseconds(SampleLength(config)));
        }

        /// <summary>
        /// Integer division: 60 gives 16666 and 120 gives 8333 microseconds; a frequency that casts
        /// to 0 throws DivideByZeroException.
        /// </summary>
        private static int SampleLength(IvtConfiguration config) => 1000000 / (int)config.SamplingFrequency;

        public static MergeFixationsFilter Merge(IvtConfiguration config)
        {
            return new MergeFixationsFilter(Duration.FromMilliseconds(config.MaxTimeBetweenFixationsMilliSeconds), config.MaxAngleBetweenFixationsDegrees);
        }

        /// <summary>
        /// The rest of an enumerator that is already made, and so already subscribed.
        /// </summary>
        public static IEnumerable<T> Rest<T>(IEnumerator<T> enumerator)
        {
            // Continues from the enumerator's current position without resetting or disposing it,
            // so items it already passed are skipped, and enumerating the result again carries on
            // where the last pass stopped.
            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }
    }
}
