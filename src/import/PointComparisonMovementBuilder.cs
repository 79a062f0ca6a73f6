/*
 * Keeps the start point captured by MovementInTime.From or FromZero and turns it into a signed
 * MovementInTime once To supplies the end point: forward when the end is later, backward when it
 * is earlier.
 */
namespace Tobii.Ivt.import
{
    /// <summary>
    /// Builder which is used to compute the movement from a point in time to another.
    /// First create the builder with MovementInTime.From(), and then give the other point in time with the To()-method.
    /// </summary>
    public struct PointComparisonMovementBuilder
    {
        /// <summary>
        /// The point in time the movement starts from.
        /// </summary>
        private readonly PointInTime _from;

        /// <summary>
        /// Internal, so code outside the assembly gets a builder only through MovementInTime.From
        /// and FromZero.
        /// </summary>
        internal PointComparisonMovementBuilder(PointInTime from)
        {
            _from = from;
        }

        /// <summary>
        /// Method to specify the point in time the movement goes to.
        /// </summary>
        /// <param name="toPointInTime">The point in time where the movement ends</param>
        /// <returns>
        /// The movement from the start point to toPointInTime; backward if toPointInTime is before the start point.
        /// </returns>
        public MovementInTime To(PointInTime toPointInTime)
        {
            // PointInTime subtraction keeps the sign: a start at 5 000 and an end at 2 000
            // microseconds give -3 000.
            return toPointInTime - _from;
        }
    }
}
