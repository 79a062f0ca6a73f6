/*
 * Strict ordering tests between two points in time, used by PointInTime.First and Last.
 */
namespace Tobii.Ivt.import
{
    /// <summary>
    /// Ordering tests on points in time.
    /// </summary>
    internal static class PointInTimeOperations
    {
        /// <summary>
        /// Whether the first point is strictly later than the second.
        /// </summary>
        /// <param name="point1">The point to test</param>
        /// <param name="point2">The point to compare with</param>
        /// <returns>True if point1 is after point2, otherwise false</returns>
        public static bool IsAfter(PointInTime point1, PointInTime point2)
        {
            return point1 > point2;
        }

        /// <summary>
        /// Whether the first point is strictly earlier than the second.
        /// </summary>
        /// <param name="point1">The point to test</param>
        /// <param name="point2">The point to compare with</param>
        /// <returns>True if point1 is before point2, otherwise false</returns>
        public static bool IsBefore(PointInTime point1, PointInTime point2)
        {
            return point1 < point2;
        }
    }
}
