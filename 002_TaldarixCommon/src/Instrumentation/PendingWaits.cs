using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Taldarix.Common.Instrumentation
{
    /// <summary>
    /// Registry of the lock waits in progress: each ExecuteLocked call is registered while it waits and
    /// executes, and leaves the registry when its PendingWaitItem is disposed.
    /// </summary>
    public static class PendingWaits
    {
        private static readonly object _lockObject = new object();
        private static readonly List<PendingWaitItem> _items = new List<PendingWaitItem>();

        public static PendingWaitItem StartWait(string tag, int expectedMaxWait)
        {
            var item = new PendingWaitItem(tag, expectedMaxWait);
            lock (_lockObject)
            {
                _items.Add(item);
            }
            return item;
        }

        public static void StartExecute(PendingWaitItem item, int expectedMaxExecute)
        {
            item.StartExecute(expectedMaxExecute);
        }

        internal static List<PendingWaitItem> GetItems()
        {
            lock (_lockObject)
            {
                return new List<PendingWaitItem>(_items);
            }
        }

        internal static void Remove(PendingWaitItem item)
        {
            lock (_lockObject)
            {
                _items.Remove(item);
            }
        }
    }

    public sealed class PendingWaitItem : IDisposable
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        internal PendingWaitItem(string tag, int expectedMaxWait)
        {
            Tag = tag;
            ExpectedMaxDuration = expectedMaxWait;
            ThreadId = Thread.CurrentThread.ManagedThreadId;
            State = PendingWaitState.Waiting;
        }

        public string Tag { get; }
        public int ThreadId { get; }
        public PendingWaitState State { get; private set; }
        public int ExpectedMaxDuration { get; private set; }
        public TimeSpan Elapsed => _stopwatch.Elapsed;

        internal void StartExecute(int expectedMaxExecute)
        {
            State = PendingWaitState.Executing;
            ExpectedMaxDuration = expectedMaxExecute;
            _stopwatch.Restart();
        }

        public void Dispose()
        {
            State = PendingWaitState.Done;
            PendingWaits.Remove(this);
        }
    }
}
