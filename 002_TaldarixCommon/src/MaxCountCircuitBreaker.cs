using System;

namespace Taldarix.Common
{
    public class MaxCountCircuitBreaker
    {
        public int MaxCount { get; private set; }
        public int Count { get; private set; }

        public bool IsTripped
        {
            get
            {
                lock (_lockObject)
                {
                    return Count > MaxCount;
                }
            }
        }

        private object _lockObject = new object();

        public MaxCountCircuitBreaker(int maxCount)
        {
            if (maxCount <= 0) throw new Exception("MaxCountCircuitBreaker: maxCount must be greater than zero");
            MaxCount = maxCount;
        }

        /// <summary>
        /// Updates the failure count.
        /// </summary>
        /// <param name="eventOccurred">If true, a failure has occurred otherwise a success has occurred.</param>
        public bool UpdateFailure(bool eventOccurred)
        {
            if (eventOccurred)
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
        /// Updates the failure count.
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
                Count++;
            }
        }

        public void Reset()
        {
            lock (_lockObject)
            {
                Count = 0;
            }
        }
    }
}
