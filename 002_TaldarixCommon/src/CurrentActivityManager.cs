/*
 * Tracks the one activity that may run at a time and the threads working on it. Callers Initialize
 * it once with an event aggregator, then start work through BeginActivity or its async forms.
 * These replace CurrentActivity with a Running activity, register an ActivityThread and run the
 * delegate inside a wrapper that records the thread id and unregisters it on exit.
 * ContinueActivity adds more threads to the activity already running, and when the last registered
 * thread ends the activity becomes Completed or, after an abort, Aborted. AbortActivity only
 * changes the state, so delegates stop only where they call ThrowIfActivityIsAborting or
 * SleepButThrowIfActivityAborted.
 */
using System;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Events;
using System.Threading;
using System.Diagnostics;

namespace Taldarix.Common
{
    public static class CurrentActivityManager
    {
        /// <summary>
        /// Null until Initialize runs, so every query method below throws NullReferenceException
        /// before then.
        /// </summary>
        public static Activity CurrentActivity { get; private set; }

        private const int WAIT_UNTIL_ACTIVITY_ENDS_SLEEP_MILLISECONDS = 100;

        private static IEventAggregator _eventAggregator;

        private static readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Every replacement of CurrentActivity and every change to its thread list happens under
        /// this lock, while the query methods read State without it.
        /// </summary>
        private static Object _lock = new Object();

        /// <summary>
        /// Seeds a placeholder activity of type None that is already Completed, so the first
        /// BeginActivity passes the HasEnded check.
        /// </summary>
        public static void Initialize(IEventAggregator eventAggregator)
        {
            lock (_lock)
            {
                _eventAggregator = eventAggregator;
                CurrentActivity  = new Activity(ActivityType.None, ActivityOrigin.None, _eventAggregator);
                CurrentActivity.State = ActivityState.Completed;

            }
        }

        public static Boolean IsActivityRunning()
        {
            return CurrentActivity.State.IsRunning();
        }

        public static Boolean CanBeginActivity()
        {
            return CurrentActivity.State.HasEnded();
        }

        public static Boolean IsNonAutomaticActivityRunning()
        {
            return IsActivityRunning() && CurrentActivity.Origin != ActivityOrigin.Automatic;
        }

        public static Boolean IsAutomaticActivityRunning()
        {
            return IsActivityRunning() && CurrentActivity.Origin == ActivityOrigin.Automatic;
        }

        /// <summary>
        /// Also true while an automatic activity runs, but CreateActivity still throws until the
        /// current activity has ended. The automatic activity must be aborted and waited out first,
        /// as AbortAutomaticActivityIfRunning does.
        /// </summary>
        public static Boolean CanBeginNonAutomaticActivity()
        {
            return CanBeginActivity() || IsAutomaticActivityRunning();
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. The activity and its thread are registered
        /// before the wrapper runs, so the thread count cannot reach zero before the action starts.
        /// </summary>
        public static void BeginActivity(ActivityType type, ActivityOrigin origin, Action action)
        {
            CreateActivity(type, origin, action);
            ActivityThread activityThread = CreateActivityThread(String.Format("ActivityType={0}", type));
            WrapWithBeginEndActivityThread(action, activityThread).Invoke();
        }

        /// <summary>
        /// Returns the func's result, or default(T) if the func ended with
        /// SonoLabActivityAbortException.
        /// </summary>
        public static T BeginActivity<T>(ActivityType type, ActivityOrigin origin, Func<T> func)
        {
            CreateActivity(type, origin, func);
            ActivityThread activityThread = CreateActivityThread(String.Format("ActivityType={0}", type));
            return WrapWithBeginEndActivityThread(func, activityThread).Invoke();
        }

        /// <summary>
        /// Creation and thread registration finish before Task.Run, so a second begin right after
        /// this call is rejected even if the task has not started yet.
        /// </summary>
        public static Task BeginActivityAsync(ActivityType type, ActivityOrigin origin, Action action)
        {
            CreateActivity(type, origin, action);
            ActivityThread activityThread = CreateActivityThread(String.Format("ActivityType={0}", type));
            return Task.Run(WrapWithBeginEndActivityThread(action, activityThread));
        }

        public static Task<T> BeginActivityAsync<T>(ActivityType type, ActivityOrigin origin, Func<T> func)
        {
            CreateActivity(type, origin, func);
            ActivityThread activityThread = CreateActivityThread(String.Format("ActivityType={0}", type));
            return Task.Run(WrapWithBeginEndActivityThread(func, activityThread));
        }

        /// <summary>
        /// The activity stays running until this thread and every other registered thread have
        /// ended.
        /// </summary>
        public static void ContinueActivity(Action action, String threadTask)
        {
            ActivityThread activityThread = CreateContinuedActivityThread(action, threadTask);
            WrapWithBeginEndActivityThread(action, activityThread).Invoke();
        }

        public static Task ContinueActivityAsync(Action action, String threadTask)
        {
            ActivityThread activityThread = CreateContinuedActivityThread(action, threadTask);
            return Task.Run(WrapWithBeginEndActivityThread(action, activityThread));
        }

        public static Task<T> ContinueActivityAsync<T>(Func<T> func, String threadTask)
        {
            ActivityThread activityThread = CreateContinuedActivityThread(func, threadTask);
            return Task.Run(WrapWithBeginEndActivityThread(func, activityThread));
        }

        /// <summary>
        /// Sets AbortRequested and then Aborting in one locked step, and does nothing when CanAbort
        /// is false. Running delegates notice only when they check IsAborting.
        /// </summary>
        public static void AbortActivity()
        {
            lock (_lock)
            {
                if(!CurrentActivity.State.CanAbort()) return;

                CurrentActivity.State = ActivityState.AbortRequested;
                CurrentActivity.State = ActivityState.Aborting;
            }
        }

        /// <summary>
        /// Polls State every 100 ms instead of waiting on a signal, and the default timeout makes
        /// it wait in practice without limit. The timeout is checked only between sleeps, so it can
        /// be exceeded by up to one interval before the TimeoutException.
        /// </summary>
        public static void WaitUntilActivityEnds(long timeoutMilliseconds = long.MaxValue)
        {
            Stopwatch sw = Stopwatch.StartNew();

            while (!CurrentActivity.State.HasEnded())
            {
                if (sw.ElapsedMilliseconds > timeoutMilliseconds)
                    throw new System.TimeoutException(String.Format("WaitUntilActivityEnds timed out after {0} milliseconds", sw.ElapsedMilliseconds));

                Thread.Sleep(WAIT_UNTIL_ACTIVITY_ENDS_SLEEP_MILLISECONDS);
            }
        }

        /// <summary>
        /// Sleeps in 200 ms slices and checks for abort before each one. For 500 ms it checks at
        /// about 0, 200 and 400 ms and returns after about 600 ms, since the loop exits only after
        /// a whole slice. A zero or negative value returns at once without checking.
        /// </summary>
        public static void SleepButThrowIfActivityAborted(int millisecondsToSleep)
        {
            Stopwatch sw = Stopwatch.StartNew();

            while (sw.ElapsedMilliseconds < millisecondsToSleep)
            {
                if (CurrentActivity.State.IsAborting())
                    throw new SonoLabActivityAbortException();

                Thread.Sleep(200);
            }
        }

        //if there's an automatic activity running, it'll abort that automatic activity and return true
        //otherwise, don't do anything and return false
        public static Boolean AbortAutomaticActivityIfRunning()
        {
            Boolean returnValue = false;

            if (CurrentActivityManager.IsAutomaticActivityRunning())
            {
                CurrentActivityManager.AbortActivity();
                // No timeout is passed, so this blocks until every thread of the automatic
                // activity has ended.
                CurrentActivityManager.WaitUntilActivityEnds();
                returnValue = true;
            }

            return returnValue;
        }

        public static void ThrowIfActivityIsAborting()
        {
            if (CurrentActivity.State.IsAborting())
                throw new SonoLabActivityAbortException();
        }

        /// <summary>
        /// The check and the replacement run in one locked block, so two callers cannot both pass
        /// the HasEnded check and start activities.
        /// </summary>
        private static void CreateActivity(ActivityType type, ActivityOrigin origin, Object actionOrFunc)
        {
            lock (_lock)
            {
                ThrowIfActivityCannotBegin(type, actionOrFunc);
                CurrentActivity = new Activity(type, origin, _eventAggregator);
                CurrentActivity.State = ActivityState.Running;
            }

            _logger.Info(String.Format("Create activity: {0}", CurrentActivity));
        }

        /// <summary>
        /// Called either alone after CreateActivity or from CreateContinuedActivityThread, which
        /// already holds the same lock. C# lock is re-entrant on one thread, so this does not
        /// deadlock.
        /// </summary>
        private static ActivityThread CreateActivityThread(String threadTask)
        {
            lock (_lock)
            {
                ActivityThread activityThread = new ActivityThread(threadTask);
                CurrentActivity.ActivityThreads.Add(activityThread);
                return activityThread;
            }
        }

        private static void BeginActivityThread(ActivityThread activityThread)
        {
            // For the async forms this is the pool thread running the task, not the thread that
            // called Begin or Continue.
            activityThread.ThreadId = Thread.CurrentThread.ManagedThreadId;
            _logger.Info(String.Format("Begin activity thread: {0}", activityThread));
        }

        private static void EndActivityThread(ActivityThread activityThread, Boolean endedFromActivityException)
        {
            lock (_lock)
            {
                String abortStr = endedFromActivityException ? ", ended due to SonoLabActivityAbortException" : "";
                _logger.Info(String.Format("End activity thread: {0}{1}", activityThread, abortStr));
                // The removal and the count check share the lock, so only the last thread to
                // finish sets the final state.
                CurrentActivity.ActivityThreads.Remove(activityThread);

                if (CurrentActivity.ActivityThreads.Count == 0)
                {
                    // Running becomes Completed, and AbortRequested or Aborting becomes Aborted.
                    // Any other state throws from inside the wrapper's finally block, replacing
                    // any exception the delegate had thrown.
                    if (CurrentActivity.State.IsRunning())
                        CurrentActivity.State = ActivityState.Completed;
                    else if(CurrentActivity.State.IsAborting() || CurrentActivity.State == ActivityState.AbortRequested)
                        CurrentActivity.State = ActivityState.Aborted;
                    else
                        throw new SonoLabInvalidStateException(String.Format("Unexpected activity state: {0}", CurrentActivity.State));

                    _logger.Info(String.Format("End activity: {0}", CurrentActivity));
                }
            }
        }

        private static Action WrapWithBeginEndActivityThread(Action action, ActivityThread activityThread)
        {
            return () =>
                {
                    // Only SonoLabActivityAbortException is swallowed and treated as a normal end.
                    // Any other exception still runs the finally block and then reaches the caller
                    // or the returned Task.
                    Boolean endedFromActivityException = false;

                    try
                    {
                        BeginActivityThread(activityThread);
                        action();
                    }
                    catch (SonoLabActivityAbortException)
                    {
                        endedFromActivityException = true;
                    }
                    finally
                    {
                        EndActivityThread(activityThread, endedFromActivityException);
                    }
                };
        }

        private static Func<T> WrapWithBeginEndActivityThread<T>(Func<T> func, ActivityThread activityThread)
        {
            return () =>
                {
                    Boolean endedFromActivityException = false;
                    T returnValue = default(T);

                    try
                    {
                        BeginActivityThread(activityThread);
                        returnValue = func();
                    }
                    catch (SonoLabActivityAbortException)
                    {
                        endedFromActivityException = true;
                    }
                    finally
                    {
                        EndActivityThread(activityThread, endedFromActivityException);
                    }

                    return returnValue;
                };
        }

        private static void ThrowIfActivityCannotBegin(ActivityType type, Object actionOrFunc)
        {
            lock (_lock)
            {
                // A null aggregator means Initialize has not run, since Initialize is the only
                // place it is set.
                if (_eventAggregator == null)
                    throw new SonoLabInvalidStateException("CurrentActivityManager has not been initialized.");

                // The reported parameter name is "action" even when a Func was passed.
                if (actionOrFunc == null)
                    throw new ArgumentNullException("action");

                if (!CurrentActivity.State.HasEnded())
                    throw new SonoLabRunningActivityException(String.Format("Cannot begin activity: an activity is already running: {0}", CurrentActivity));
            }
        }

        private static void ThrowIfActivityCannotBeContinued(Object actionOrFunc)
        {
            lock (_lock)
            {
                if (_eventAggregator == null)
                    throw new SonoLabInvalidStateException("CurrentActivityManager has not been initialized.");

                if (actionOrFunc == null)
                    throw new ArgumentNullException("actionOrFunc");

                // Unlike beginning, continuing needs an activity that IsRunning reports as
                // running.
                if (!CurrentActivity.State.IsRunning())
                    throw new SonoLabInvalidStateException("Cannot continue activity: no activity is running");
            }
        }

        private static ActivityThread CreateContinuedActivityThread(Object actionOrFunc, String threadTask)
        {
            // The check and the registration share one lock, so the activity cannot end between
            // them.
            lock (_lock)
            {
                ThrowIfActivityCannotBeContinued(actionOrFunc);
                return CreateActivityThread(threadTask);
            }
        }
    }
}
