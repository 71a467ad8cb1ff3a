using System;

namespace Taldarix.Common.Instrumentation
{
    /// <summary>
    /// A plain monitor lock whose callers are registered with PendingWaits while they wait and execute.
    /// </summary>
    public sealed class MonitoredLock
    {
        private const int EXPECTED_MAX_WAIT = 10000;

        private readonly object _lockObject = new object();

        public void Execute(string tag, Action action)
        {
            Execute<object>(tag, () =>
            {
                action();
                return null;
            });
        }

        public T Execute<T>(string tag, Func<T> function)
        {
            using (PendingWaitItem waitItem = PendingWaits.StartWait(tag, EXPECTED_MAX_WAIT))
            {
                lock (_lockObject)
                {
                    PendingWaits.StartExecute(waitItem, EXPECTED_MAX_WAIT);
                    return function();
                }
            }
        }
    }
}
