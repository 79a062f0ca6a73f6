/*
 * Formats a movement in time, and through the implicit conversion a Duration, as the text of the
 * TimeSpan of the same signed length.
 */
namespace Tobii.Ivt.import
{
    /// <summary>
    /// Text formatting of time values.
    /// </summary>
    internal static class TimeFormatter
    {
        /// <summary>
        /// Formats the movement as a TimeSpan, sign included: 90 s gives "00:01:30" and -1.5 ms
        /// gives "-00:00:00.0015000".
        /// </summary>
        /// <param name="movement">The movement to format</param>
        /// <returns>The movement as TimeSpan text</returns>
        public static string FormatAsTimeSpan(MovementInTime movement)
        {
            return TimeSpanExtensions.FromMicroseconds(movement.TotalMicroseconds()).ToString();
        }
    }
}
