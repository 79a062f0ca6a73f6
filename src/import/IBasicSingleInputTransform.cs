/*
 * Marker base interface of ISingleInputTransform, carrying only the input and output types.
 */
namespace Tobii.Ivt.import
{
    /// <summary>
    /// Base interface for transforms of one input type into one output type
    /// </summary>
    /// <typeparam name="TInput">The type of input data to process</typeparam>
    /// <typeparam name="TOutput">The type of output after value has been processed</typeparam>
    public interface IBasicSingleInputTransform<in TInput, out TOutput>
    {
    }
}
