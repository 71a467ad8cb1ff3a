using System.Collections.Generic;
using System.Threading;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Instrumentation
{
    /// <summary>
    /// Watches the pending lock waits (PendingWaits) and logs each one, once, that waits or executes longer than
    /// it was expected to.
    /// </summary>
    public static class WaitMonitor
    {
        private const int CHECK_PERIOD_MILLISECONDS = 5000;

        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private static readonly HashSet<PendingWaitItem> _reported = new HashSet<PendingWaitItem>();
        private static Timer _timer;

        public static void StartMonitoring()
        {
            if (_timer == null)
            {
                _timer = new Timer(_ => Check(), null, CHECK_PERIOD_MILLISECONDS, CHECK_PERIOD_MILLISECONDS);
            }
        }

        private static void Check()
        {
            var items = PendingWaits.GetItems();
            lock (_reported)
            {
                _reported.IntersectWith(items);
                foreach (var item in items)
                {
                    if (item.State != PendingWaitState.Done && item.Elapsed.TotalMilliseconds > item.ExpectedMaxDuration && _reported.Add(item))
                    {
                        _logger.Warn($"Wait '{item.Tag}' on thread {item.ThreadId} is {item.State} for {item.Elapsed.TotalMilliseconds:F0} ms, expected at most {item.ExpectedMaxDuration} ms");
                    }
                }
            }
        }
    }
}
