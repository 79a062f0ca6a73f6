/*
 * Extensions that copy a combined gaze sample's timestamp, position, direction and validity into a
 * GazeDataWithVelocity, either with a given velocity or through the constructor that takes none.
 */
namespace Tobii.Ivt.Internal
{
    internal static class GazeVelocityExtensions
    {
        internal static GazeDataWithVelocity AsGazeDataWithUnknownVelocity(this CombinedGazeData gazeData)
        {
            return new GazeDataWithVelocity(gazeData.Timestamp, gazeData.GazePosition, gazeData.GazeDirection, gazeData.IsValid);
        }

        internal static GazeDataWithVelocity AsGazeDataWithVelocity(this CombinedGazeData gazeData, double velocity)
        {
            return new GazeDataWithVelocity(gazeData.Timestamp, gazeData.GazePosition, gazeData.GazeDirection, gazeData.IsValid, velocity);
        }
    }
}
