/*
 * Pairs any payload with a microsecond timestamp in a read-only struct. A value can be re-stamped
 * by cloning it at a new PointInTime, which keeps the same payload. Equality and hashing combine
 * the exact timestamp with the payload's default equality comparer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Tobii.Ivt.import
{
    [Serializable]
    [DebuggerDisplay( "{Timestamp}: [{Payload}]" )]
    public struct Timestamped<TPayload> : ITimestamped, ICloneableTimestamped<Timestamped<TPayload>>, ICloneableTimestamped
    {
        private readonly long _timestamp;
        private readonly TPayload _payload;

        /// <param name="timestamp">Unit Microseconds</param>
        public Timestamped( long timestamp, TPayload payload )
        {
            _timestamp = timestamp;
            _payload = payload;
        }


        public long Timestamp
        {
            get { return _timestamp; }
        }

        public TPayload Payload
        {
            get { return _payload; }
        }


        public static bool operator ==( Timestamped<TPayload> point1,
                                        Timestamped<TPayload> point2 )
        {
            return point1.Equals( point2 );
        }

        public static bool operator !=( Timestamped<TPayload> point1,
                                        Timestamped<TPayload> point2 )
        {
            return !( point1 == point2 );
        }


        public Timestamped<TPayload> Clone( PointInTime newTime )
        {
            // Only the timestamp changes. The payload field is copied as a value, so a
            // reference-type payload is shared between the original and the clone.
            return new Timestamped<TPayload>( newTime.Timestamp, _payload );
        }

        ITimestamped ICloneableTimestamped.Clone( PointInTime newTime )
        {
            // Gives callers that only hold ICloneableTimestamped the same clone, boxed as
            // ITimestamped.
            return Clone( newTime );
        }


        public override bool Equals( object obj )
        {
            if ( obj == null || !( obj is Timestamped<TPayload> ) )
            {
                return false;
            }
            var other = (Timestamped<TPayload>) obj;
            // Timestamps must match exactly, and payloads are compared with the default
            // EqualityComparer, which also handles null payloads.
            return Timestamp == other.Timestamp &&
                   EqualityComparer<TPayload>.Default.Equals( Payload, other.Payload );
        }

        public override int GetHashCode()
        {
            // Mixes the same two parts Equals compares, so equal values always hash alike.
            return Timestamp.GetHashCode() * 397 ^
                   EqualityComparer<TPayload>.Default.GetHashCode( Payload );
        }
    }
}
