/*
 * A push-style observable that passes each timestamped two-eyed gaze sample to every registered
 * observer. Subscribe stores the observer under a fresh Token and returns it, and disposing that
 * token removes the same entry. Exit marks the source as finished and calls OnCompleted on the
 * current observers. Every method works on the dictionary under one lock, so appends,
 * subscriptions, removals and Exit never interleave.
 */
using System;
using System.Collections.Generic;
using Tobii.Ivt.import;

namespace Tobii.Ivt.Interface
{
    internal class EyeTrackerGazeObservable : IObservable<Timestamped<RecordedTwoEyedGazeData>>
    {
        /// <summary>
        /// Keyed by a per-subscription token rather than by the observer, so one observer
        /// subscribed twice gets two entries and each dispose removes only its own.
        /// </summary>
        private readonly Dictionary<Token, IObserver<Timestamped<RecordedTwoEyedGazeData>>> _observers
            = new Dictionary<Token, IObserver<Timestamped<RecordedTwoEyedGazeData>>>();

        private readonly Dictionary<string, List<string>> _offlineDataDictionary
             = new Dictionary<string, List<string>>();

        private bool _exited;

      
        public EyeTrackerGazeObservable()
        {
           
        }

        /// <summary>
        /// Completing the observers ends any consumer waiting for the next sample; the flag makes
        /// later subscribers complete at once too.
        /// </summary>
        internal void Exit()
        {
            lock (_observers)
            {
                _exited = true;
                foreach (var subscriber in _observers.Values)
                {
                    subscriber.OnCompleted();
                }
            }
        }

        /// <summary>
        /// Only observers present at the moment of the call get the sample; nothing is buffered.
        /// OnNext runs on the caller's thread while the lock is held, so a slow observer delays the
        /// caller and every other lock user.
        /// </summary>
        public void AppendData(Timestamped<RecordedTwoEyedGazeData> timestampedData)
        {
            lock (_observers)
            {
                foreach (var subscriber in _observers.Values)
                {
                    subscriber.OnNext(timestampedData);
                }
            }
        }

        public IDisposable Subscribe(IObserver<Timestamped<RecordedTwoEyedGazeData>> observer)
        {
            var token = new Token(this);
            lock (_observers)
            {
                _observers.Add(token, observer);
                // A subscriber that comes after Exit is completed at once, so it does not wait forever.
                if (_exited)
                    observer.OnCompleted();
            }
            return token;
        }

        private void RemoveSubscriber(Token token)
        {
            lock (_observers)
            {
                _observers.Remove(token);
            }
        }

        /// <summary>
        /// The disposable handed back by Subscribe; its own identity is the dictionary key, so
        /// Dispose removes exactly the entry added for it.
        /// </summary>
        private class Token : IDisposable
        {
            private readonly EyeTrackerGazeObservable _parent;

            public Token(EyeTrackerGazeObservable parent)
            {
                _parent = parent;
            }

            public void Dispose()
            {
                _parent.RemoveSubscriber(this);
            }
        }
    


        private Vector3Df Average(Vector3Df p1, Vector3Df p2) { return new Vector3Df((p1.X + p2.X) / 2f, (p1.Y + p2.Y) / 2f, (p1.Z + p2.Z) / 2f); }
        /// <summary>
        /// Returns p2 minus p1, the vector pointing from p1 to p2.
        /// </summary>
        private Vector3Df MakeVector(Point3Df p1, Point3Df p2) { return new Vector3Df(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z); }

    }
}
