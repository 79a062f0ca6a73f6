/*
 * Public and internal enumerations that describe eye validity, eye selection, noise-reduction type
 * and eye-movement classes, plus fixed string identifiers for each gaze transformation. The
 * Description attributes give each movement type a readable label.
 */
namespace Tobii.Ivt
{

    /// <summary>
    /// Whether one eye's value was measured, missing, or derived from other data.
    /// </summary>
    public enum OneEyeValidity
    {
        Certain,
        Invalid,
        Calculated
    }

    public enum EyeSelection { Left, Right, Average, StrictAverage }
    public enum FilterNoiseReductionType { MovingMedian, MovingAverage, None }

    /// <summary>
    /// Internal marker of which eyes a value came from.
    /// </summary>
    internal enum EyeSource { None, Right, Left, Both }

    /// <summary>
    /// Explicit numeric values keep each type's number fixed no matter how the members are ordered.
    /// </summary>
    public enum EyeMovementType
    {
        [System.ComponentModel.Description("No gaze data")]
        NotFound = 0,

        [System.ComponentModel.Description("Fixation")]
        Fixation = 1,

        [System.ComponentModel.Description("Saccade")]
        Saccade = 2,

        [System.ComponentModel.Description("Invalid")]
        Invalid = 3,

        [System.ComponentModel.Description("Unknown")]
        Unknown = 4,

        [System.ComponentModel.Description("Not Initialized")]
        NotInitialized = 5,
    }

    /// <summary>
    /// Constant string names, one for each transformation, in the form of a namespace-qualified
    /// identifier.
    /// </summary>
    public static class GazeDataTransformationIds
    {
        public const string BasicIvtClassifierId = "Tobii.GazeFilters.BasicIVTClassifier";
        public const string EachSampleAsFixationClassifierId = "Tobii.GazeFilters.EachSampleAsFixationClassifier";
        public const string FixationPositionCalculatorMeanId = "Tobii.GazeFilters.FixationPositionCalculatorMean";
        public const string GazeVelocityCalculatorId = "Tobii.GazeFilters.GazeVelocityCalculator";
        public const string I2MCClassifierId = "Tobii.GazeFilters.I2MCClassifier";
        public const string TwoClusterWeightingCalculatorId = "Tobii.GazeFilters.TwoClusterWeightingCalculator";
        public const string MergeFixationsFilterId = "Tobii.GazeFilters.MergeFixationsFilter";
        public const string ReclassifyTooShortFixationsId = "Tobii.GazeFilters.ReclassifyTooShortFixations";
        public const string ReclassifyAsSaccade = "Tobii.GazeFilters.ReclassifyAsSaccade";
        public const string TwoEyesGapFillInInterpolationFilterId = "Tobii.GazeFilters.TwoEyesGapFillInInterpolationFilter";
        public const string TwoEyesToOneConverterId = "Tobii.GazeFilters.TwoEyesToOneConverter";
        public const string SnapshotBasedGazeDirectionGeneratorId = "Tobii.GazeFilters.SnapshotBasedGazeDirectionGenerator";
        /// <summary>
        /// These two identifiers end in "TransformId", unlike the other entries.
        /// </summary>
        public const string LowPassMovingAverageTransformId = "Tobii.GazeFilters.LowPassMovingAverageTransformId";
        public const string LowPassMovingMedianTransformId = "Tobii.GazeFilters.LowPassMovingMedianTransformId";
    }
}
