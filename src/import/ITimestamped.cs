namespace Tobii.Ivt.import
{
    public interface ITimestamped
    {
        long Timestamp { get; }
        
    }

    public interface ICloneableTimestamped : ITimestamped
    {
        ITimestamped Clone(PointInTime newTime);
    }

    public interface ICloneableTimestamped<out T> : ICloneableTimestamped where T : ICloneableTimestamped<T>
    {
        /// <summary>
        /// Returns a clone of the current instance, with a new time.
        /// </summary>
        new T Clone( PointInTime newTime);
    }

 
}
