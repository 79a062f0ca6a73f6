/*
 * Interfaces for values spanning a start and stop point in time, with clone methods that take a
 * new TimeInterval.
 */
namespace Tobii.Ivt.import
{
    public interface ITimeInterval
    {
        PointInTime Start { get; }
        PointInTime Stop { get; }
        
    }

    public interface ICloneableTimeInterval : ITimeInterval
    {
        ITimeInterval Clone(TimeInterval newTime);
    }

    /// <summary>
    /// The generic form returns the implementing type itself, and the constraint ties T to that
    /// type.
    /// </summary>
    public interface ICloneableTimeInterval<out T> : ICloneableTimeInterval where T : ICloneableTimeInterval<T>
    {
        T Clone(TimeInterval newTime);
    }
}
