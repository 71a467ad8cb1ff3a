/*
 * A base class whose ExecuteLocked methods run an action or function under one QueuedLock per
 * instance, admitting callers in queue order. The owning thread may call ExecuteLocked again from
 * inside its own action without queuing: _thread records the owner and _depth counts the nested
 * calls. Each call is also registered with PendingWaits and logs a warning when acquiring the lock
 * took longer than expectedMaxWait, which only sets that warning's threshold.
 */
using Taldarix.Common.Instrumentation;
using Taldarix.Common.Interfaces;
using System;
using System.Threading;

namespace Taldarix.Common
{
    public abstract class ThreadsafeBase
    {
        private QueuedLock _queuedLock = new QueuedLock(20);
        private Thread _thread;
        /// <summary>
        /// Zero means one active call by the owner; each nested call on the owning thread adds one.
        /// </summary>
        protected int _depth = 0;
        const int DEFAULT_EXPECTED_MAX_WAIT = 10000;
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Executes the designated action after waiting for a lock and then releases the lock.
        /// </summary>
        public void ExecuteLocked(string tag, Action action, bool isPriority = false, int expectedMaxWait=DEFAULT_EXPECTED_MAX_WAIT)
        {
            using (PendingWaitItem waitItem = PendingWaits.StartWait(tag, DEFAULT_EXPECTED_MAX_WAIT))
            {
                // Created before Lock, so the elapsed time it reports is the time spent waiting
                // for the lock.
                var durationHelper = new ExcessiveDurationHelper(expectedMaxWait);
                try
                {
                    Lock(isPriority);
                    PendingWaits.StartExecute(waitItem, DEFAULT_EXPECTED_MAX_WAIT);
                    // Checked before the action runs, so the warning covers only the wait, not the
                    // action's own duration.
                    if (durationHelper.IsExcessive)
                    {
                        _logger.Warn($"Excessive wait for {tag} waited={durationHelper.ElapsedDuration}, expected={durationHelper.ExpectedMaxDuration}");
                    }
                    action();
                }
                finally
                {
                    Release(isPriority);
                }
            }
        }

        /// <summary>
        /// Executes the designated function after waiting for a lock and then releases the lock.
        /// </summary>
        public T ExecuteLocked<T>(string tag, Func<T> function, bool isPriority = false, int expectedMaxWait = DEFAULT_EXPECTED_MAX_WAIT )
        {
            if ( tag == null ) throw new ArgumentNullException("tag", "ExecuteLocked invoked with null tag" );
            using (PendingWaitItem waitItem = PendingWaits.StartWait(tag, DEFAULT_EXPECTED_MAX_WAIT))
            {
                if (waitItem == null) throw new NullReferenceException("ThreadsafeBase: waitItem is null");
                try
                {
                    var durationHelper = new ExcessiveDurationHelper(expectedMaxWait);
                    Lock(isPriority);
                    PendingWaits.StartExecute(waitItem, DEFAULT_EXPECTED_MAX_WAIT);
                    if (durationHelper.IsExcessive)
                    {
                        _logger.Warn($"Excessive wait for {tag} waited={durationHelper.ElapsedDuration}, expected={durationHelper.ExpectedMaxDuration}");
                    }
                    return function();
                }
                finally
                {
                    Release(isPriority);
                }
            }
        }

        /// <summary>
        /// Obtains a lock on this instance (QueuedLock _queuedLock). The caller is suspended
        /// until they have reached the head of the queue "guarding" the _queueLock.
        /// </summary>
        private void Lock(bool isPriority)
        {
            // A nested call from the owning thread only raises _depth; its isPriority is ignored,
            // and the outermost call's Release later exits the queue with the outer call's flag.
            // Example: outer Lock sets _depth to 0, an inner Lock raises it to 1, the inner
            // Release lowers it to 0, and the outer Release calls Exit.
            if (ReferenceEquals(Thread.CurrentThread, _thread))
            {
                _depth++;
            }
            else
            {
                if (_queuedLock == null) throw new NullReferenceException("ThreadsafeBase: _queuedLock is null");
                _queuedLock.Enter(isPriority);
                _thread = Thread.CurrentThread;
                _depth = 0;
            }
        }

        /// <summary>
        /// Release the lock and allow the next in queue to proceed.
        /// </summary>
        private void Release(bool isPriority)
        {
            // Release must run on the thread that owns the lock, because QueuedLock.Exit releases
            // a monitor held by that thread; any other thread gets an exception here.
            if (!ReferenceEquals(Thread.CurrentThread, _thread)) throw new Exception("WTF");
            if (_depth > 0)
            {
                _depth--;
            }
            else
            {
                _thread = null;
                _queuedLock.Exit(isPriority);
            }
        }

    }
}
