/*
 * Converts each two-eyed sample into a single combined sample, lazily and one for one, using the
 * configured eye selection.
 */
using System.Collections.Generic;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Internal
{
    internal sealed class TwoEyesToOneConverter : ISingleInputTransform<Timestamped<RecordedTwoEyedGazeData>, CombinedGazeData>
    {
        private readonly EyeSelection _eyeSelection;

        public TwoEyesToOneConverter(EyeSelection eyeSelection)
        {
            _eyeSelection = eyeSelection;
        }

        public IEnumerable<CombinedGazeData> Transform(IEnumerable<Timestamped<RecordedTwoEyedGazeData>> input)
        {
            foreach (var data in input)
            {
                // How the eyes are combined depends entirely on CreateCombinedGazeData and the
                // selection given to the constructor.
                yield return data.CreateCombinedGazeData(_eyeSelection);
            }
        }
    }
}
