/*
 * Runs queued actions one at a time on a single background worker, which is started on first use
 * and torn down by StopTestThreadWhenEmpty. Invoke blocks the caller until its action finishes and
 * rethrows that action's exception, while InvokeAsync only queues the action. Actions run in the
 * order they were added, because one consumer drains a ConcurrentQueue. The shared lock guards
 * creating and disposing the queue, and _testThreadId lets Invoke recognise calls made from the
 * worker itself.
 */
using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{

    /// <summary>
    /// Encapsulates a background task for automated testing that can be run synchronously or asynchronously.
    /// </summary>
    /// <remarks>
    /// This exists to enable synchronous automated tests that may interact with the UI thread, as the ideal architecture
    /// is to NOT call things directly on the UI thread.
    /// </remarks>
    class UITestThread
    {
        private object _lockObj = new object();

        /// <summary>
        /// Sentinel compared against ManagedThreadId; managed thread ids are positive, so no caller
        /// matches it while the worker is stopped.
        /// </summary>
        private const int TEST_THREAD_ID_WHEN_NOT_RUNNING = -9999;
        private int _testThreadId = TEST_THREAD_ID_WHEN_NOT_RUNNING;
        private BlockingCollection<Action> _actions;
        private AutoResetEvent _event = new AutoResetEvent(false);

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public void Invoke(Action action)
        {
            AutoResetEvent actionDoneEvent;  // Emit event when enqueued action completes
            lock (_lockObj)
            {
                EnsureTestThreadIsRunning();
            }
            // An action invoked from the worker itself runs inline, because queuing it and then
            // waiting would block the only thread that can run it.
            if (Thread.CurrentThread.ManagedThreadId == _testThreadId)
            {
                action();
            }
            else
            {
                actionDoneEvent = new AutoResetEvent(false);
                Exception actionException = null;
                // Wraps the action so its exception never reaches the worker loop and is handed
                // back to the waiting caller instead.
                Action actionDecorator = () =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        actionException = ex;
                    }
                    finally
                    {
                        actionDoneEvent?.Set();
                    }
                };
                lock (_lockObj)
                {
                    _actions.Add(actionDecorator);
                }
                actionDoneEvent.WaitOne();
                if (actionException != null)
                {
                    // Rethrows on the caller's thread and keeps the original stack trace.
                    ExceptionDispatchInfo.Capture(actionException).Throw();
                }
            }
        }

        public void InvokeAsync(Action action)
        {
            lock (_lockObj)
            {
                EnsureTestThreadIsRunning();
                // Exceptions from actions that are only queued are caught and logged by the worker
                // loop and are not reported to the caller.
                _actions.Add(action);
            }
        }

        public void StopTestThreadWhenEmpty()
        {
            Trace.WriteLine("StopTestThreadWhenEmpty: begin");
            lock (_lockObj)
            {
                if (_actions == null)
                {
                    Trace.WriteLine("StopTestThreadWhenEmpty: _actions is null");
                    return;
                }
            }
            // The queue is FIFO, so this action runs after everything queued before it, and by the
            // time Invoke returns those actions have finished.
            Invoke(() =>
            {
                Trace.WriteLine("StopTestThreadWhenEmpty action: before setting event");
                _event.Set();
                Trace.WriteLine("StopTestThreadWhenEmpty action: after setting event");
            });
            Trace.WriteLine("StopTestThreadWhenEmpty: before WaitOne");
            // Invoke has already set the event, so this wait returns at once and consumes the
            // signal.
            _event.WaitOne();
            Trace.WriteLine("StopTestThreadWhenEmpty: after WaitOne");
            // Disposing and nulling the queue lets the next Invoke or InvokeAsync start a fresh
            // worker.
            CleanupThread();
        }

        public UITestThread()
        {
            Trace.WriteLine("UITestThread constructor");
        }

        private void EnsureTestThreadIsRunning()
        {
            // The lock is re-entrant, so Invoke and InvokeAsync can call this while already
            // holding it without deadlocking.
            lock (_lockObj)
            {
                // A non-null queue means a worker already exists, so repeated calls start only one
                // thread.
                if (_actions != null) return;
                var threadStartedEvent = new AutoResetEvent(false);
                Trace.WriteLine("Creating test thread action queue");
                _actions = new BlockingCollection<Action>(new ConcurrentQueue<Action>());
                Task.Run(() =>
                {
                    Trace.WriteLine($"Starting test thread");
                    try
                    {
                        _testThreadId = Thread.CurrentThread.ManagedThreadId;
                        Thread.CurrentThread.Name = $"TestThread ({_testThreadId})";
                        threadStartedEvent.Set();
                        foreach (var action in _actions.GetConsumingEnumerable())
                        {
                            try
                            {
                                action();
                            }
                            catch (Exception ex) when (!(ex is ThreadAbortException))
                            {
                                // ThreadAbortException is left to the outer handler; any other
                                // failure is logged and the loop moves on to the next action.
                                Trace.WriteLine($"Exception in test thread action: {ex.Message}");
                                _logger.Error("Exception in test thread action", ex);
                            }
                        }
                        CleanupThread();
                        Trace.WriteLine($"Exiting test thread");
                    }
                    catch (ObjectDisposedException)
                    {
                        // Reached when the queue is disposed, as CleanupThread does, while this
                        // loop is still reading from it.
                        Trace.WriteLine($"Test thread object disposed");
                    }
                    catch (ThreadAbortException)
                    {
                        // Intentionally empty.
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"Exception in test thread: {ex.Message}");
                        _logger.Error("Exception in test thread", ex);
                        CleanupThread();
                    }
                });
                // Waiting here ensures that _testThreadId holds the worker's id, not the sentinel,
                // before Invoke compares against it.
                threadStartedEvent.WaitOne();
                Trace.WriteLine("Test thread has started running");
            }
        }

        private void CleanupThread()
        {
            lock (_lockObj)
            {
                Trace.WriteLine("Entered CleanupThread");
                _testThreadId = TEST_THREAD_ID_WHEN_NOT_RUNNING;
                _actions?.Dispose();
                _actions = null;
            }
        }
    }
}
