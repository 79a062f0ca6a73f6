using System.Collections.Generic;

namespace Tobii.Ivt.import
{
    /// <summary>
    /// Base interface for data transformation
    /// </summary>
    /// <typeparam name="TInput">The type of input data to process</typeparam>
    /// <typeparam name="TOutput">The type of output after value has been processed</typeparam>
    public interface ISingleInputTransform<in TInput, out TOutput> : IBasicSingleInputTransform<TInput, TOutput>
    {
        /// <summary>
        /// Called with each value passing through the filter.
        /// </summary>
        /// <param name="input">The data to process</param>
        IEnumerable<TOutput> Transform(IEnumerable<TInput> input);
    }
}
