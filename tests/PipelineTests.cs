/*
 * Tests the gaze pipeline end to end and stage by stage: an observable fed with samples and joined
 * into eye movements, then eye selection, gap filling, median and average smoothing, velocity
 * calculation, the velocity-threshold classifier, fixation merging and the two reclassifying
 * filters. Samples come from the Samples helpers and are timed by T, and each test checks a
 * stage's output against values worked out from its input. The sample stages are checked to keep
 * one output per input, with unchanged timestamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Tobii.Ivt.import;
using Tobii.Ivt.Interface;
using Tobii.Ivt.Internal;
using static Tobii.Ivt.Tests.Samples;

namespace Tobii.Ivt.Tests
{
    public class PipelineTests
    {
        /// <summary>
        /// Timestamp of the sample with the given index. The asserts compare it with
        /// MicrosecondsSinceZero, so Gap60Hz is a gap in microseconds.
        /// </summary>
        private static long T(int sample) => sample * Gap60Hz;

        [Fact]
        public void TwoSteadyGazesJoinedByAFastTurnAreFixationSaccadeFixation()
        {
            var observable = new EyeTrackerGazeObservable();
            // The enumerator is taken before the first AppendData, so the samples appended below
            // are expected to reach it; Exit then lets the sequence end so ToList can return.
            using var subscribed = observable.ToEnumerable().GetEnumerator();
            for (var i = 0; i < 63; i++)
            {
                // Samples 0 to 29 hold at 0 degrees and x 0.2. Samples 30, 31 and 32 turn to 5, 10
                // and 15 degrees while x moves to 0.35, 0.5 and 0.65. Samples 33 to 62 hold at 20
                // degrees and x 0.8.
                var degrees = i < 30 ? 0 : i < 33 ? 5 * (i - 29) : 20;
                var x = i < 30 ? 0.2f : i < 33 ? 0.2f + 0.15f * (i - 29) : 0.8f;
                observable.AppendData(Both(T(i), x, degrees));
            }
            observable.Exit();

            var movements = Join(new IvtConfiguration(60), Rest(subscribed)).ToList();

            Assert.Collection(movements,
                m => Assert.IsType<Fixation>(m),
                m => Assert.IsType<Saccade>(m),
                m => Assert.IsType<Fixation>(m));
            // Each movement edge lies half a gap from its nearest samples: the first fixation
            // opens half a gap before sample 0, and neighbouring movements share the midpoint
            // between their outer samples.
            Assert.Equal(-Gap60Hz / 2, movements[0].Start.MicrosecondsSinceZero());
            Assert.Equal((T(29) + T(30)) / 2, movements[0].Stop.MicrosecondsSinceZero());
            Assert.Equal(movements[0].Stop, movements[1].Start);
            // The saccade closes between samples 33 and 34, so sample 33, the first at 20 degrees,
            // still belongs to it.
            Assert.Equal((T(33) + T(34)) / 2, movements[1].Stop.MicrosecondsSinceZero());
            Assert.Equal(movements[1].Stop, movements[2].Start);
            Assert.Equal(T(62) + Gap60Hz / 2, movements[2].Stop.MicrosecondsSinceZero());
            Assert.Equal(0.2f, ((Fixation)movements[0]).GazePosition.X, 4);
            Assert.Equal(0.8f, ((Fixation)movements[2]).GazePosition.X, 4);
            Assert.Equal(20, ((Fixation)movements[2]).GazeDirection.AngleInDegreesToNormalized(Direction(0)), 2);
        }

        [Fact]
        public void AnEnumerationThatStartsAfterExitEnds()
        {
            var observable = new EyeTrackerGazeObservable();
            observable.Exit();

            // The enumeration runs on another task and is waited on with a five-second limit, so a
            // sequence that never ends fails the test instead of blocking it.
            var ended = Task.Run(() => Join(new IvtConfiguration(60), observable.ToEnumerable()).ToList());

            Assert.True(ended.Wait(TimeSpan.FromSeconds(5)));
            Assert.Empty(ended.Result);
        }

        [Fact]
        public void EyeSelectionPicksTheEyesAndTheirValidity()
        {
            var left = new Point2Df(0.2f, 0.4f);
            var right = new Point2Df(0.6f, 0.8f);
            // The direction passed for the left-eye sample is (0, 0, 2), which is not of unit
            // length.
            var onlyLeft = TwoEyed(1000, Validity.OnlyLeftEyeFound, left, right, new Vector3Df(0, 0, 2));
            var both = TwoEyed(1000, Validity.BothEyesFound, left, right, Direction(10));

            CombinedGazeData Convert(EyeSelection selection, Timestamped<RecordedTwoEyedGazeData> sample) =>
                new TwoEyesToOneConverter(selection).Transform(new[] { sample }).Single();

            var leftEye = Convert(EyeSelection.Left, onlyLeft);
            Assert.True(leftEye.IsValid);
            Assert.Equal(left, leftEye.GazePosition);
            // The length-2 direction comes back as (0, 0, 1), so the selected direction is
            // expected to be normalized.
            Assert.Equal(new Vector3Df(0, 0, 1), leftEye.GazeDirection);
            Assert.Equal(1000, leftEye.Timestamp);

            // Selecting the eye that was not found gives an invalid sample that still carries that
            // eye's position.
            var rightEye = Convert(EyeSelection.Right, onlyLeft);
            Assert.False(rightEye.IsValid);
            Assert.Equal(right, rightEye.GazePosition);

            // Average falls back to the one eye found, while StrictAverage needs both eyes and
            // stays invalid.
            var average = Convert(EyeSelection.Average, onlyLeft);
            Assert.True(average.IsValid);
            Assert.Equal(left, average.GazePosition);

            Assert.False(Convert(EyeSelection.StrictAverage, onlyLeft).IsValid);

            var averageOfBoth = Convert(EyeSelection.Average, both);
            Assert.True(averageOfBoth.IsValid);
            // With both eyes found the positions are averaged: (0.2 + 0.6) / 2 = 0.4 and (0.4 +
            // 0.8) / 2 = 0.6. The one direction passed, Direction(10), comes back unchanged.
            Assert.Equal(0.4f, averageOfBoth.GazePosition.X, 5);
            Assert.Equal(0.6f, averageOfBoth.GazePosition.Y, 5);
            Assert.Equal(Direction(10), averageOfBoth.GazeDirection);
        }

        [Fact]
        public void AGapWithinTheMaximumIsFilledAndALongerOneStaysInvalid()
        {
            var config = new IvtConfiguration(60) { GapFillInInterpolationEnabled = true };
            // The maximum gap comes from the configuration defaults. The one-sample gap below is
            // expected to fit within it, and the six-sample gap is not.
            var filter = new TwoEyesGapFillInInterpolationFilter(Duration.FromMilliseconds(config.MaxGapDurationMilliseconds));
            var missing = new Point2Df(0, 0);
            var input = new List<Timestamped<RecordedTwoEyedGazeData>> { Both(T(0), 0.2f, 0) };
            input.Add(TwoEyed(T(1), Validity.NoEyesFound, missing, missing, new Vector3Df(0, 0, 1)));
            input.Add(Both(T(2), 0.4f, 10));
            for (var i = 3; i < 9; i++)
                input.Add(TwoEyed(T(i), Validity.NoEyesFound, missing, missing, new Vector3Df(0, 0, 1)));
            input.Add(Both(T(9), 0.4f, 10));

            var output = filter.Transform(input).ToList();

            // The filter neither drops nor adds samples.
            Assert.Equal(input.Select(s => s.Timestamp), output.Select(s => s.Timestamp));
            var filled = output[1].Payload;
            Assert.Equal(Validity.BothEyesFound, filled.Validity);
            // Sample 1 lies halfway between samples 0 and 2, so it is filled with their midpoint.
            // That gives x (0.2 + 0.4) / 2 = 0.3 and a direction 5 degrees from 0, half of the
            // 10-degree turn. No gaze origin is filled in.
            Assert.Equal(0.3f, filled.LeftEyeGazePosition.X, 4);
            Assert.Equal(5, filled.LeftEyeGazeDirection.AngleInDegreesToNormalized(Direction(0)), 1);
            Assert.Null(filled.LeftEyeGazeOrigin);
            // Samples 3 to 8, six in a row, span too long a gap and stay NoEyesFound.
            Assert.All(output.Skip(3).Take(6), s => Assert.Equal(Validity.NoEyesFound, s.Payload.Validity));
        }

        [Fact]
        public void TheMedianFilterRemovesASpikeAndTheAverageFilterSpreadsIt()
        {
            var input = new[] { 0.2f, 0.2f, 0.2f, 0.8f, 0.2f, 0.2f, 0.2f }
                .Select((x, i) => Combined(T(i), x, 0)).ToList();

            var median = new LowPassMovingMedianFilter(true, 3).Transform(input).ToList();
            var average = new LowPassMovingAverageFilter(true, 3).Transform(input).ToList();

            Assert.Equal(input.Select(s => s.Timestamp), median.Select(s => s.Timestamp));
            // Each 3-sample window holds at most one 0.8, so every median is 0.2 and the spike
            // vanishes.
            Assert.All(median, s => Assert.Equal(0.2f, s.GazePosition.X, 5));
            // Samples 2, 3 and 4 each have the spike in their window, so each gives (0.2 + 0.2 +
            // 0.8) / 3 = 0.4. The other samples see only 0.2. Values are rounded to 5 places
            // before comparing.
            Assert.Equal(new[] { 0.2f, 0.2f, 0.4f, 0.4f, 0.4f, 0.2f, 0.2f }, average.Select(s => (float)System.Math.Round(s.GazePosition.X, 5)));
            // An even window of 4 is refused, while 3 is accepted above.
            Assert.Throws<System.InvalidOperationException>(() => new LowPassMovingMedianFilter(true, 4));
        }

        [Fact]
        public void TheMedianFilterSmoothsDirectionsAndPassesInvalidSamples()
        {
            // Directions of 0, 0, 30, 0 and 0 degrees at x 0.5 are followed by an invalid sample
            // pointing at 90 degrees.
            var input = new[] { 0, 0, 30, 0, 0 }.Select((d, i) => Combined(T(i), 0.5f, d)).ToList();
            input.Add(Combined(T(5), 0.5f, 90, isValid: false));

            var output = new LowPassMovingMedianFilter(true, 3).Transform(input).ToList();

            Assert.Equal(input.Select(s => s.Timestamp), output.Select(s => s.Timestamp));
            // The invalid sample comes out still invalid and with its 90-degree direction
            // unchanged. The 30-degree spike among the valid samples is smoothed back to 0.
            Assert.False(output[5].IsValid);
            Assert.Equal(Direction(90), output[5].GazeDirection);
            Assert.All(output.Where(s => s.IsValid), s => Assert.Equal(0, s.GazeDirection.AngleInDegreesToNormalized(Direction(0)), 2));
        }

        [Fact]
        public void ASteadyTurnGivesItsSpeedAndATooShortWindowLeavesItUnknown()
        {
            // Six samples each turn by 1 degree, one gap apart at 60 Hz, which makes 60 degrees
            // per second.
            var turn = Enumerable.Range(0, 6).Select(i => Combined(T(i), 0.5f, i)).ToList();

            var withVelocity = Velocity(new IvtConfiguration(60)).Transform(turn).ToList();
            var tooShort = Velocity(new IvtConfiguration(60) { VelocityCalculatorWindowLengthMilliSeconds = 0 }).Transform(turn).ToList();

            Assert.Equal(turn.Select(s => s.Timestamp), withVelocity.Select(s => s.Timestamp));
            // Every sample, the first and last included, is expected to get that speed, to the
            // nearest whole degree per second.
            Assert.All(withVelocity, s => Assert.Equal(60, s.Velocity, 0));
            // A 0 ms window holds too few samples, so no sample gets a known velocity.
            Assert.All(tooShort, s => Assert.False(s.IsVelocityKnown));
            // 1 000 000 / 120 is 8 333 microseconds after integer division, and a 20 ms window at
            // that interval is expected to span 3 samples.
            Assert.Equal(3, GazeVelocityCalculatorHelper.CalculateWindowSizeFromSamplingInterval(Duration.FromMilliseconds(20), Duration.FromMicroseconds(1000000 / 120)));
        }

        [Fact]
        public void TheClassifierSplitsSamplesIntoMovementsByVelocityValidityAndPauses()
        {
            // With 30 as the first argument, a velocity of 29 is expected to give a fixation and
            // one of exactly 30 a saccade.
            var classifier = new BasicIvtClassifier(30, (int)Gap60Hz, 75000);
            // Sample 4 is invalid and sample 5 is valid but built without a velocity. Samples 6
            // and 12 are six gaps apart with nothing between them.
            var input = new List<GazeDataWithVelocity>
            {
                WithVelocity(T(0), 10), WithVelocity(T(1), 29),
                WithVelocity(T(2), 30), WithVelocity(T(3), 200),
                new GazeDataWithVelocity(T(4), new Point2Df(0, 0), new Vector3Df(0, 0, 1), false),
                new GazeDataWithVelocity(T(5), new Point2Df(0.5f, 0.5f), Direction(0), true),
                WithVelocity(T(6), 10), WithVelocity(T(12), 10),
            };

            var movements = classifier.Transform(input).Select(m => m.EyeMovement).ToList();

            // Each of those breaks starts a new movement: eyes not found for sample 4, unknown for
            // sample 5, and separate fixations for samples 6 and 12.
            Assert.Equal(new[] { typeof(Fixation), typeof(Saccade), typeof(EyesNotFoundMovement), typeof(UnknownEyeMovement), typeof(Fixation), typeof(Fixation) },
                movements.Select(m => m.GetType()));
            // The first fixation averages its two velocities, (10 + 29) / 2 = 19.5, and the
            // saccade keeps the higher of 30 and 200.
            Assert.Equal(19.5, movements[0].AverageVelocity, 5);
            Assert.Equal(200, ((Saccade)movements[1]).PeakVelocity);
            // Across the pause, each fixation ends or starts half a gap from its own sample
            // instead of meeting the other at the midpoint.
            Assert.Equal(T(6) + Gap60Hz / 2, movements[4].Stop.MicrosecondsSinceZero());
            Assert.Equal(T(12) - Gap60Hz / 2, movements[5].Start.MicrosecondsSinceZero());
        }

        [Fact]
        public void FixationsCloseInTimeAndAngleMergeOthersStayApart()
        {
            // FixationAt and Interval take times in milliseconds; a stop of 200 is read back as
            // 200 000 microseconds.
            var merge = Merge(new IvtConfiguration(60));
            var saccade = new Saccade(Interval(100, 120), 100, 150);
            // The first three entries, fixation, saccade and fixation, are expected to merge into
            // one fixation. The fourth differs from them in its third argument, and the fifth
            // starts 100 ms after the fourth ends.
            var input = new[]
            {
                FixationAt(0, 100, 0, 0.2f, samples: 1),
                new EyeMovementWithAveragedGaze(saccade, new Point2Df(0.5f, 0.5f), Direction(0), 1),
                FixationAt(120, 200, 0.4, 0.5f, samples: 3),
                FixationAt(200, 300, 1.5, 0.5f),
                FixationAt(400, 500, 1.5, 0.5f),
            };

            var output = merge.Transform(input).ToList();

            Assert.Equal(new[] { typeof(Fixation), typeof(Fixation), typeof(Fixation) }, output.Select(m => m.GetType()));
            // With sample counts 1, 1 and 3, the merged x is (1 × 0.2 + 1 × 0.5 + 3 × 0.5) / 5 =
            // 0.44.
            var merged = (Fixation)output[0];
            Assert.Equal(0, merged.Start.MicrosecondsSinceZero());
            Assert.Equal(200000, merged.Stop.MicrosecondsSinceZero());
            // Every movement merged over counts by its valid samples, the saccade's too.
            Assert.Equal(0.44f, merged.GazePosition.X, 4);
            // Movements left unmerged are passed on as the very same objects.
            Assert.Same(input[3].EyeMovement, output[1]);
            Assert.Same(input[4].EyeMovement, output[2]);
        }

        [Fact]
        public void TooShortFixationsBecomeUnknown()
        {
            var config = new IvtConfiguration(60);
            // A fixation of 59 ms falls below the configured minimum and one of 60 ms does not, so
            // the test relies on that default.
            var filter = new ReclassifyTooShortFixations(Duration.FromMilliseconds(config.DiscardTooShortFixationsMinimumFixationDurationMilliSeconds));
            var shortFixation = FixationAt(0, 59, 0).EyeMovement;
            var longFixation = FixationAt(100, 160, 0).EyeMovement;

            var output = filter.Transform(new[] { shortFixation, longFixation }).ToList();

            // The short fixation becomes an unknown movement over the same interval, while the
            // long one is passed on as the same object.
            var unknown = Assert.IsType<UnknownEyeMovement>(output[0]);
            Assert.Equal(shortFixation.Interval, unknown.Interval);
            Assert.Same(longFixation, output[1]);
        }

        [Fact]
        public void SaccadeUnknownSaccadeBecomeOneSaccade()
        {
            // A saccade, an unknown movement and a second saccade run back to back from 100 to 160
            // ms, between two fixations.
            var input = new EyeMovement[]
            {
                FixationAt(0, 100, 0).EyeMovement,
                new Saccade(Interval(100, 110), 100, 150),
                new UnknownEyeMovement(Interval(110, 140), 20),
                new Saccade(Interval(140, 160), 200, 300),
                FixationAt(160, 300, 0).EyeMovement,
            };

            var output = new ReclassifyAsSaccadeTransform().Transform(input).ToList();

            // The run of three collapses into one saccade, leaving three movements.
            Assert.Equal(3, output.Count);
            var saccade = Assert.IsType<Saccade>(output[1]);
            Assert.Equal(100000, saccade.Start.MicrosecondsSinceZero());
            Assert.Equal(160000, saccade.Stop.MicrosecondsSinceZero());
            // The average is weighted by duration, the unknown movement's 20 included: (100 × 10 +
            // 20 × 30 + 200 × 20) / 60 = 5 600 / 60 ≈ 93.33. The peak is the larger of the saccade
            // peaks, 150 and 300.
            Assert.Equal((100 * 10 + 20 * 30 + 200 * 20) / 60.0, saccade.AverageVelocity, 5);
            Assert.Equal(300, saccade.PeakVelocity);
        }
    }
}
