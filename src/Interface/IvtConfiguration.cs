/*
 * Mutable settings for the fixation classifier, with defaults set by the property initializers.
 * Only the sampling frequency must be supplied, and it is checked once in the constructor.
 */
using System;

namespace Tobii.Ivt.Interface
{
	public class IvtConfiguration
	{
		public bool GapFillInInterpolationEnabled { get; set; } = false;

		public long MaxGapDurationMilliseconds { get; set; } = 75;

		/// <summary>
		/// Has no initializer, so it starts at the enum's default value.
		/// </summary>
		public NoiseReduction NoiseReductionFilter { get; set; }

		public EyeSelection TwoEyesToOneConverter { get; set; } = EyeSelection.Average;

		public int NoiseReductionWindowSizeAsNumberOfSamples { get; set; } = 3;

		public float SamplingFrequency { get; set; }

		public int VelocityCalculatorWindowLengthMilliSeconds { get; set; } = 20;

		public int IvtClassifierFixationVelocityThresholdDegreesPerSecond { get; set; } = 30;

		public bool MergeAdjacentFixationsEnabled { get; set; } = true;

		public long MaxTimeBetweenFixationsMilliSeconds { get; set; } = 75;

		public double MaxAngleBetweenFixationsDegrees { get; set; } = 0.5;

		public bool DiscardTooShortFixationsEnabled { get; set; } = true;

		public long DiscardTooShortFixationsMinimumFixationDurationMilliSeconds { get; set; } = 60;

		public bool ReclassifyAsSaccadeEnabled { get; set; } = false;

		public IvtConfiguration(float samplingFrequency)
		{
			// Zero and negative rates throw ArgumentException, so a newly constructed
			// configuration always has a positive frequency.
			if (samplingFrequency <= 0)
			{
				throw new ArgumentException("Valid sampling frequency is required", nameof(samplingFrequency));
			}

			this.SamplingFrequency = samplingFrequency;
		}
	}
}
