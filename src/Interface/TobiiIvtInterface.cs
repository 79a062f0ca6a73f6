/*
 * Turns raw per-eye tracker samples into classified eye movements delivered through the OnResult
 * event. AppendData builds a two-eyed record, estimating a missing eye from offsets saved at the
 * last both-eyes sample, and pushes it into an observable. The constructor turns that observable
 * into a blocking enumerable and chains lazy stages on it: optional gap fill-in, two-to-one eye
 * conversion, optional noise filtering, velocity, I-VT classification, then optional merging and
 * reclassification. A background thread enumerates the last stage built and raises OnResult. The
 * pipeline exists only after license activation succeeds, and ExitFilter must be called to end the
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Linq;
using Tobii.Ivt.Internal;
using Tobii.Ivt.import;
using System.Threading;

namespace Tobii.Ivt.Interface
{
    /// <summary>
    /// One eye's sample; each validity flag belongs to the fields that follow it. Positions are in
    /// millimetres from the tracker or normalized track-box and display coordinates.
    /// </summary>
    public struct TobiiGazeDataEye
    {
        public bool GazeOriginValidity;
        public Point3Df GazeOriginFromEyeTrackerMmXYZ;

        public bool EyePositionValidity;
        public Point3Df EyePositionInTrackBoxNormalizedXYZ;

        public bool GazePointValidity;
        public Point3Df GazePointFromEyeTrackerMmXYZ;
        public Point2Df GazePointOnDisplayNormalizedXY;

        public bool PupilValidity;
        public float PupilDiameterMilliMeter;
    }

    /// <summary>
    /// A two-eye sample carrying both a tracker and a system timestamp; only the system one is
    /// passed on.
    /// </summary>
    public struct TobiiGazeData
    {
        public long TimestampTrackerMicroSeconds;
        public long TimestampSystemMicroSeconds;

        public TobiiGazeDataEye Left;
        public TobiiGazeDataEye Right;
    }

    public class TobiiIvtInterface
    {
        private readonly EyeTrackerGazeObservable _obs;
        private readonly IvtConfiguration _ivtConfig;

        private TwoEyesGapFillInInterpolationFilter _gapFillIn;
        private IEnumerable<Timestamped<RecordedTwoEyedGazeData>> _gazeData;
        private IEnumerable<Timestamped<RecordedTwoEyedGazeData>> _filledGazeData;

        private TwoEyesToOneConverter _twoEyesToOne;
        private IEnumerable<CombinedGazeData> _oneEyedGazeData;
        private IEnumerable<CombinedGazeData> _filteredOneEyedGazeData;
        private LowPassMovingAverageFilter _lowPassMovingAverageFilter;
        private LowPassMovingMedianFilter _lowPassMovingMedianFilter;

        private GazeVelocityCalculator _velocityCalculator;
        private IEnumerable<GazeDataWithVelocity> _gazeDataWithVelocity;

        private BasicIvtClassifier _basicIvtClassifier;
        private IEnumerable<EyeMovementWithAveragedGaze> _classified;

        private MergeFixationsFilter _mergeFixationsFilter;
        private IEnumerable<EyeMovement> _dataWithMergedFixations;

        private ReclassifyTooShortFixations _reclassifyTooShortFixations;
        private IEnumerable<EyeMovement> _reclassifiedShortFixations;

        private ReclassifyAsSaccadeTransform _reclassifyAsSaccadeTransform;
        private IEnumerable<EyeMovement> _reclassifiedSaccades;

        public event Action<EyeMovement> OnResult;

        private readonly Thread _callbackThread;
        private QLM.LicenseValidator _licenseValidator;
        private bool _initialized;
        private bool _terminate;
        private long _lastTimestamp = 0L;
        /// <summary>
        /// Left-to-right offsets saved from the last sample in which both eyes were found. Before
        /// any such sample they hold their default value, so a missing eye is then estimated at the
        /// same place as the present one.
        /// </summary>
        private Vector3Df _lastLeftGazePointToRightGazePointOffset;
        private Vector3Df _lastLeftEyeToRightEyeOffset;

        /// <summary>
        /// licenseResult reports activation; when it fails nothing else is set, _initialized stays
        /// false and AppendData throws.
        /// </summary>
        public TobiiIvtInterface(IvtConfiguration ivtConfig, string licenseKey, out bool licenseResult)
        {

            _licenseValidator =new QLM.LicenseValidator();
            licenseResult = false;   
             licenseResult = _licenseValidator.ActivateLicense(licenseKey);     

            if (licenseResult) {
            
            
            _ivtConfig = ivtConfig;
            _obs = new EyeTrackerGazeObservable();

            // Rx ToEnumerable subscribes when the enumeration starts and blocks on each MoveNext
            // until a sample is pushed or the source completes.
            _gazeData = _obs.ToEnumerable();

            
            if (_ivtConfig.GapFillInInterpolationEnabled)
            {
                _gapFillIn = new TwoEyesGapFillInInterpolationFilter(Duration.FromMilliseconds(_ivtConfig.MaxGapDurationMilliseconds));
                _filledGazeData = _gapFillIn.Transform(_gazeData);
            }
            else
            {
                _filledGazeData = _gazeData;
            }

            _twoEyesToOne = new TwoEyesToOneConverter(_ivtConfig.TwoEyesToOneConverter);
            _oneEyedGazeData = _twoEyesToOne.Transform(_filledGazeData);

            
            if (_ivtConfig.NoiseReductionFilter == NoiseReduction.MovingAverage)
            {
                _lowPassMovingAverageFilter = new LowPassMovingAverageFilter(true,ivtConfig.NoiseReductionWindowSizeAsNumberOfSamples);
                _filteredOneEyedGazeData = _lowPassMovingAverageFilter.Transform(_oneEyedGazeData);
            }
            else if (_ivtConfig.NoiseReductionFilter == NoiseReduction.MovingMedian)
            {
                _lowPassMovingMedianFilter = new LowPassMovingMedianFilter(true,ivtConfig.NoiseReductionWindowSizeAsNumberOfSamples);
                _filteredOneEyedGazeData = _lowPassMovingMedianFilter.Transform(_oneEyedGazeData);
            }
            else // NoiseReductionFilter.None
            {
                _filteredOneEyedGazeData = _oneEyedGazeData;
            }
            

            // Sample period in microseconds with integer division: at 60 Hz this is 1000000 / 60 =
            // 16666; at 120 Hz it is 8333.
            var sampleLength = 1000000 / (int)_ivtConfig.SamplingFrequency;
            _velocityCalculator = new GazeVelocityCalculator(
                Duration.FromMilliseconds(_ivtConfig.VelocityCalculatorWindowLengthMilliSeconds),
                Duration.FromMicroseconds(sampleLength));

            _gazeDataWithVelocity = _velocityCalculator.Transform(_filteredOneEyedGazeData);


            // The classifier takes the sample period and the maximum gap in microseconds, hence
            // milliseconds times 1000: 75 ms becomes 75000.
            _basicIvtClassifier = new BasicIvtClassifier(_ivtConfig.IvtClassifierFixationVelocityThresholdDegreesPerSecond, sampleLength, (int)_ivtConfig.MaxTimeBetweenFixationsMilliSeconds * 1000);
            _classified = _basicIvtClassifier.Transform(_gazeDataWithVelocity);


            // The later stages nest: too-short fixations are reclassified only when merging is on,
            // and saccade reclassification only when both are on. CallbackThread picks the deepest
            // stage that was built.
            if (_ivtConfig.MergeAdjacentFixationsEnabled)
            {
                _mergeFixationsFilter = new MergeFixationsFilter(Duration.FromMilliseconds(_ivtConfig.MaxTimeBetweenFixationsMilliSeconds), _ivtConfig.MaxAngleBetweenFixationsDegrees);
                _dataWithMergedFixations = _mergeFixationsFilter.Transform(_classified);

                if (_ivtConfig.DiscardTooShortFixationsEnabled)
                {
                    _reclassifyTooShortFixations = new ReclassifyTooShortFixations(Duration.FromMilliseconds(_ivtConfig.DiscardTooShortFixationsMinimumFixationDurationMilliSeconds));
                    _reclassifiedShortFixations = _reclassifyTooShortFixations.Transform(_dataWithMergedFixations);

                    if (_ivtConfig.ReclassifyAsSaccadeEnabled)
                    {
                        _reclassifyAsSaccadeTransform = new ReclassifyAsSaccadeTransform();
                        _reclassifiedSaccades = _reclassifyAsSaccadeTransform.Transform(_reclassifiedShortFixations);
                    }
                }
            }

            _initialized = true;
            // Started only after every stage field is set, because the thread reads them as soon
            // as it runs.
            _callbackThread = new Thread(CallbackThread);
            _callbackThread.Start();
            _terminate = false;
            }
        }

        internal bool Initialized()
        {
            return _initialized;
        }

        /// <summary>
        /// Setting the flag alone cannot wake a thread blocked waiting for the next sample; Exit
        /// completes the source so the enumeration ends, and Join then waits for the thread to
        /// return.
        /// </summary>
        public void ExitFilter()
{
    _terminate = true;
    _obs.Exit();
    _callbackThread.Join();    
    
}
     
        /// <summary>
        /// Moves the right eye's origin and gaze point back by the last saved offsets to estimate
        /// the left eye, then builds origin minus gaze point, the same direction convention used
        /// for measured eyes in AppendData.
        /// </summary>
        private Vector3Df CalculateMissingLeftGazeDirection(Point3Df rightEyeGazeOrigin, Point3Df rightEyeGazePoint)
        {
            var gazePointEstimation = rightEyeGazePoint.Subtract(_lastLeftGazePointToRightGazePointOffset);
            var gazeOriginEstimation = rightEyeGazeOrigin.Subtract(_lastLeftEyeToRightEyeOffset);

            return MakeVector(gazePointEstimation, gazeOriginEstimation);
        }


        /// <summary>
        /// Mirror of the left estimate: the left eye's points are shifted forward by the saved
        /// offsets to stand in for the right eye.
        /// </summary>
        private Vector3Df CalculateMissingRightEyeGazeDirection(Point3Df leftEyeGazeOrigin, Point3Df leftEyeGazePoint)
        {

            var gazePointEstimation = leftEyeGazePoint.Add(_lastLeftGazePointToRightGazePointOffset);
            var gazeOriginEstimation = leftEyeGazeOrigin.Add(_lastLeftEyeToRightEyeOffset);


            return MakeVector(gazePointEstimation, gazeOriginEstimation);
        }


        private Vector3Df Average(Vector3Df p1, Vector3Df p2) { return new Vector3Df((p1.X + p2.X) / 2f, (p1.Y + p2.Y) / 2f, (p1.Z + p2.Z) / 2f); }
        private Point3Df Average(Point3Df p1, Point3Df p2) { return new Point3Df((p1.X + p2.X) / 2f, (p1.Y + p2.Y) / 2f, (p1.Z + p2.Z) / 2f); }
        private Vector3Df MakeVector(Point3Df p1, Point3Df p2) { return new Vector3Df(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z); }

        /// <summary>
        /// Maps the two per-eye flags to one of four cases, for example left false and right true
        /// gives OnlyRightEyeFound.
        /// </summary>
        private static Validity FromSDKValidity(bool leftValidity, bool rightValidity)
        {
            if (!leftValidity)
            {
                if (!rightValidity)
                {
                    return Validity.NoEyesFound;
                }
                else
                {
                    return Validity.OnlyRightEyeFound;
                }
            }
            else
            {
                if (!rightValidity)
                {
                    return Validity.OnlyLeftEyeFound;
                }
                else
                {
                    return Validity.BothEyesFound;
                }
            }
        }

        /// <summary>
        /// Call only after a successful license activation. The sample runs through the whole
        /// pipeline synchronously on this thread up to the point where the callback thread's
        /// enumeration picks it up.
        /// </summary>
        public void AppendData(TobiiGazeData gazeData)
        {
            if (!_initialized)
            {
                throw new Exception("License validation failed");
            }

            // Validity comes only from the gaze-point flags; origin, eye-position and pupil flags
            // are not consulted, and pupil sizes are passed on as they are.
            var validity = FromSDKValidity(gazeData.Left.GazePointValidity, gazeData.Right.GazePointValidity);
            // Origin minus gaze point, so each direction points from the gaze point back toward
            // the eye.
            var gazeDirLeft = MakeVector(gazeData.Left.GazePointFromEyeTrackerMmXYZ, gazeData.Left.GazeOriginFromEyeTrackerMmXYZ);
            var gazeDirRight = MakeVector(gazeData.Right.GazePointFromEyeTrackerMmXYZ, gazeData.Right.GazeOriginFromEyeTrackerMmXYZ);

           
            var leftOrigin = gazeData.Left.GazeOriginFromEyeTrackerMmXYZ;
            var rightOrigin = gazeData.Right.GazeOriginFromEyeTrackerMmXYZ;
            var leftGazePoint = gazeData.Left.GazePointFromEyeTrackerMmXYZ;
            var rightGazePoint = gazeData.Right.GazePointFromEyeTrackerMmXYZ;
        

            Vector3Df gazeDirAverage;
            Point3Df eyeGazePointAveraged;
            // Only here are the eye-to-eye offsets refreshed, so they always come from the latest
            // both-eyes sample. With one eye the averaged gaze point is simply that eye's point,
            // and the missing direction is estimated before averaging.
            if (validity.AreBothEyesFound)
            {
                gazeDirAverage = Average(gazeDirLeft, gazeDirRight).Normalize();
                eyeGazePointAveraged = Average(leftGazePoint, rightGazePoint);

                _lastLeftEyeToRightEyeOffset = rightOrigin.CalculateOffset(leftOrigin);
                _lastLeftGazePointToRightGazePointOffset = rightGazePoint.CalculateOffset(leftGazePoint);
            }
            else if (validity.IsLeftEyeFound)
            {
                eyeGazePointAveraged = leftGazePoint;
                gazeDirRight = CalculateMissingRightEyeGazeDirection(leftOrigin, leftGazePoint);
                gazeDirAverage = Average(gazeDirLeft, gazeDirRight).Normalize();
            }
            else if (validity.IsRightEyeFound)
            {
                eyeGazePointAveraged = rightGazePoint;
                gazeDirLeft = CalculateMissingLeftGazeDirection(rightOrigin, rightGazePoint);
                gazeDirAverage = Average(gazeDirLeft, gazeDirRight).Normalize();
            }
            else
            {
                // With no eye found, placeholder values along +Z are stored, and the validity
                // field marks the sample as having no eyes.
                gazeDirAverage = new Vector3Df(0f, 0f, 1f);
                eyeGazePointAveraged = new Point3Df(0f, 0f, 1f);
            }

            var recordedTwoEyedGazeData = new RecordedTwoEyedGazeData(
                new Point2Df(gazeData.Left.GazePointOnDisplayNormalizedXY),
                new Point2Df(gazeData.Right.GazePointOnDisplayNormalizedXY),                
                gazeDirLeft,
                gazeDirRight,
                gazeDirAverage,
                validity,
                gazeData.Left.PupilDiameterMilliMeter,
                gazeData.Right.PupilDiameterMilliMeter,
                leftOrigin,
                rightOrigin,
                leftGazePoint,
                rightGazePoint,
                eyeGazePointAveraged,
                gazeData.TimestampSystemMicroSeconds);

            // Keyed on the system timestamp; the tracker timestamp is not used downstream.
            var timestamped = new Timestamped<RecordedTwoEyedGazeData>(gazeData.TimestampSystemMicroSeconds, recordedTwoEyedGazeData);

            _lastTimestamp = gazeData.TimestampSystemMicroSeconds;
            _obs.AppendData(timestamped);
        }

        private void CallbackThread()
        {

            // Uses the last stage built: saccade reclassification, then short-fixation
            // reclassification, then merging, and otherwise the raw classifier output reduced to
            // its EyeMovement.
            foreach (var e in _reclassifiedSaccades ?? _reclassifiedShortFixations ?? _dataWithMergedFixations ?? _classified.Select(c => c.EyeMovement))
            {
                OnResult?.Invoke(e);
                // Checked only after a result has been delivered, so a thread waiting for data
                // ends when Exit completes the enumeration rather than through this flag.
                if (_terminate)
                    break;
            }
        }
    }
}
