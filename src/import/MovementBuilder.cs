/*
 * Turns a Duration into a MovementInTime of the same length, forward or backward as the
 * Direction given by MovementInTime.Forward or MovementInTime.Backward says.
 */
namespace Tobii.Ivt.import
{
    /// <summary>
    /// Builder which makes a movement in time in a given direction.
    /// First create the builder with MovementInTime.Forward or MovementInTime.Backward, and then give the length with the By()-method.
    /// </summary>
    public struct MovementBuilder
    {
        /// <summary>
        /// The direction of the movements made by this builder.
        /// </summary>
        private readonly MovementInTime.Direction _direction;

        /// <summary>
        /// Internal, so code outside the assembly gets a builder only through
        /// MovementInTime.Forward and MovementInTime.Backward.
        /// </summary>
        internal MovementBuilder(MovementInTime.Direction direction)
        {
            _direction = direction;
        }

        /// <summary>
        /// Create a movement of the given length in the direction of this builder.
        /// </summary>
        /// <param name="duration">The length of the movement</param>
        /// <returns>A new movement</returns>
        public MovementInTime By(Duration duration)
        {
            // Negating a Duration gives a MovementInTime; the forward case uses the implicit
            // conversion.
            return _direction == MovementInTime.Direction.Backward ? -duration : duration;
        }
    }
}
