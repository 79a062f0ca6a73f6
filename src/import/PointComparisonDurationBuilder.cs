/*
 * Keeps the start point captured by Duration.From and turns it into a Duration once To supplies
 * the end point. Nothing else is stored, so equality and hashing depend only on that start point.
 */
using System;

namespace Tobii.Ivt.import
{
    /// <summary>
    /// Builder which is used to compute the duration between a measurement point and another. 
    /// First create the builder with Duration.From(), and then anchor the duration to the other point in time with the To()-method.
    /// </summary>
    public struct PointComparisonDurationBuilder
    {
        /// <summary>
        /// Set once by the internal constructor; a default builder holds default(PointInTime)
        /// instead.
        /// </summary>
        private readonly PointInTime _from;
        /// <summary>
        /// Internal, so code outside the assembly gets a builder with a chosen start only through
        /// Duration.From.
        /// </summary>
        internal PointComparisonDurationBuilder(PointInTime from)
        {
            _from = from;
        }

        /// <summary>
        /// Checks equality of two PointComparisonDurationBuilders by comparing the anchoring points in time.
        /// </summary>
        /// <param name="left">first builder to compare</param>
        /// <param name="right">second builder to compare</param>
        /// <returns>
        /// True if the measurement points are equal, otherwise false
        /// </returns>
        /// 
        public static bool operator ==(PointComparisonDurationBuilder left, PointComparisonDurationBuilder right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Checks inequality of two PointComparisonDurationBuilders by comparing the anchoring points in time.
        /// </summary>
        /// <param name="left">first builder to compare</param>
        /// <param name="right">second builder to compare</param>
        /// <returns>
        /// True if the measurement points are not equal, otherwise false
        /// </returns>
        /// 
        public static bool operator !=(PointComparisonDurationBuilder left, PointComparisonDurationBuilder right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Method to specify the point in time to which the earlier specified point in time should be compared to, in order to calculate a duration.
        /// </summary>
        /// <param name="toPointInTime">The point in time to which the distance should be calculated to</param>
        /// <returns>
        /// A duration. The toPoint must not be before the fromPoint used initially to create the PointComparisonDurationBuilder, since a duration cannot be negative.
        /// </returns>
        /// 
        public Duration To(PointInTime toPointInTime)
        {
            // The span is the end point's count since zero minus the start point's count; a start
            // at 2 000 and an end at 5 000 microseconds give 3 000. An end before the start gives
            // a negative count, and Duration.FromMicroseconds throws ArgumentOutOfRangeException.
            return Duration.FromMicroseconds(toPointInTime.MicrosecondsSinceZero() - _from.MicrosecondsSinceZero());
        }

        /// <summary>
        /// Checks equality with another PointComparisonDurationBuilder.
        /// </summary>
        /// <param name="other">the builder to compare with</param>
        /// <returns>True if the builders are equal, otherwise false</returns>
        /// 
        public bool Equals(PointComparisonDurationBuilder other)
        {
            // Decided entirely by PointInTime's own Equals on the two start points.
            return other._from.Equals(_from);
        }

        /// <summary>
        /// Checks equality with another object.
        /// </summary>
        /// <param name="obj">the object to compare with</param>
        /// <returns>True if the given builder is not null and the sames as this builder, otherwise false</returns>
        /// 
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The exact type test rejects anything other than a boxed builder, including a
            // PointInTime holding the same point.
            if (obj.GetType() != typeof(PointComparisonDurationBuilder))
            {
                return false;
            }

            return Equals((PointComparisonDurationBuilder)obj);
        }

        /// <summary>
        /// Return a hashcode for this builder
        /// </summary>
        /// <returns>
        /// hashcode of the builder
        /// </returns>
        /// 
        public override int GetHashCode()
        {
            // Hashes only _from, matching what Equals compares.
            return _from.GetHashCode();
        }
    }
}
