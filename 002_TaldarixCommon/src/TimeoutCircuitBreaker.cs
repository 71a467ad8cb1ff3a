using System;
using System.Diagnostics;

namespace Taldarix.Common
{
    public class TimeoutCircuitBreaker
    {
        public int Timeout { get; private set; }

        private Stopwatch _stopwatch = new Stopwatch();

        public bool IsTripped
        {
            get
            {
                lock(_lockObject)
                {
                    return _stopwatch.IsRunning && _stopwatch.ElapsedMilliseconds > Timeout;
                }
            }
        }

        private object _lockObject = new object();
        
        public TimeoutCircuitBreaker(int timeout)
        {
            if(timeout <= 0) throw new Exception("TimeoutCircuitBreaker: timeout must be greater than zero");
            Timeout = timeout;
        }

        /// <summary>
        /// Updates the failure start time.
        /// </summary>
        /// <param name="failure">If true, a failure occurred and we start timer if not already started otherwise a success occurred and we reset timer.</param>
        public bool UpdateFailure(bool failure)
        {
            if (failure)
            {
                FailureOccurred();
            }
            else
            {
                Reset();
            }

            return IsTripped;
        }

        /// <summary>
        /// Updates the failure start time.
        /// </summary>
        /// <param name="success">If true, all is ok otherwise a failure has occurred.</param>
        public bool UpdateSuccess(bool success)
        {
            if (success)
            {
                Reset();
            }
            else
            {
                FailureOccurred();
            }

            return !IsTripped;
        }

        public void FailureOccurred()
        {
            lock (_lockObject)
            {
                if (!_stopwatch.IsRunning)
                {
                    _stopwatch.Restart();
                }
            }
        }

        public void Reset()
        {
            lock(_lockObject)
            {
                _stopwatch.Reset();
            }
        }
    }
}
