/*
 * Immutable value type pairing a Start and Stop PointInTime, exposed through the interval
 * interfaces, with Start doubling as the ITimestamped timestamp. Equality, hashing and the
 * operators all compare both endpoints by value.
 */
using System;
using System.Globalization;

namespace Tobii.Ivt.import
{
	public struct TimestampedInterval : IEquatable<TimestampedInterval>, ITimestampedInterval
	{
		public TimestampedInterval(ITimestampedInterval interval) : this(interval.Start, interval.Stop)
		{
		}

		public TimestampedInterval(ITimeInterval interval) : this(interval.Start, interval.Stop)
		{
		}

		public TimestampedInterval(PointInTime start, PointInTime stop)
		{
			this.Start = start;
			this.Stop = stop;
		}

		public PointInTime Start { get; }

		public PointInTime Stop { get; }

		long ITimestamped.Timestamp
		{
			get { return this.Start.Timestamp; }
		}

		/// <summary>
		/// Ignores this instance's endpoints and builds a fresh interval from newTime; the explicit
		/// ICloneableTimeInterval version below delegates here and returns the struct boxed.
		/// </summary>
		public ITimestampedInterval Clone(TimeInterval newTime)
		{
			return new TimestampedInterval(newTime);
		}

		ITimeInterval ICloneableTimeInterval.Clone(TimeInterval newTime)
		{
			return this.Clone(newTime);
		}

		public bool Equals(TimestampedInterval other)
		{
			return this.Start.Equals(other.Start) && this.Stop.Equals(other.Stop);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			return obj is TimestampedInterval && this.Equals((TimestampedInterval)obj);
		}

		public override int GetHashCode()
		{
			// unchecked lets the multiply by 397 wrap on overflow instead of throwing; scaling
			// Start before the XOR makes swapped endpoints usually hash differently.
			unchecked
			{
				int result = this.Start.GetHashCode();
				result = result * 397 ^ this.Stop.GetHashCode();
				return result;
			}
		}

		public static bool operator ==(TimestampedInterval left, TimestampedInterval right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(TimestampedInterval left, TimestampedInterval right)
		{
			return !Equals(left, right);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "TimestampedInterval [{0}-{1}]", this.Start, this.Stop);
		}
	}
}
