/*
 * Gives each sample a gaze direction built from its own 2D position, and copies the timestamp,
 * position and validity unchanged.
 */
using System.Collections.Generic;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    internal sealed class SnapshotBasedGazeDirectionGenerator : ISingleInputTransform<CombinedGazeData, CombinedGazeData>
    {
        public IEnumerable<CombinedGazeData> Transform(IEnumerable<CombinedGazeData> input)
        {
            foreach (var gazeData in input)
            {
                // The depth is fixed at 0.5 before normalizing. For example, position (0, 0) gives
                // (0, 0, 1).
                var vector = new Vector3Df(gazeData.GazePosition.X, gazeData.GazePosition.Y, 0.5f).Normalize();
                yield return new CombinedGazeData(gazeData.Timestamp, gazeData.GazePosition, vector, gazeData.IsValid);
            }
        }
    }
}
