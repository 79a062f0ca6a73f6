/*
 * An interval in time that is also timestamped and can be cloned with a new interval.
 */
namespace Tobii.Ivt.import
{
    /// <summary>
    /// A cloneable time interval which also carries a timestamp.
    /// </summary>
    public interface ITimestampedInterval : ITimestamped, ICloneableTimeInterval
    {
    }
}
