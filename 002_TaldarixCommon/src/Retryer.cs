using System;
using System.Diagnostics;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    //-----------------------------------------------------------------------
    // Encapsulates re-peating actions several times, pausing for a
    // little while between each attempt. Useful for in situations where
    // it is highly likely that the action will work at some point. For
    // instance: if code is reading from a file that was just written to.
    //-----------------------------------------------------------------------
    public static class Retryer
    {
        // THE DEFAULT-constants ~n
        private const int DEFAULT_MAX_NUMBER_OF_ATTEMPTS = 5;
        private const int DEFAULT_WAIT_TIME = 50;                           // ms
        private const double DEFAULT_WAIT_TIME_INCREASE_FACTOR = 1;         // i.e. no increase
        private const int DEFAULT_WAIT_SLEEP_TIME = 100;
        private const int MIN_WAIT_TIME = 10;

        // THE CONSTANTS ~n
        public const double FibonacciWaitTimeIncreaseTimeFactor = 1.618;

        // THE LOGGER ~n
        private static readonly ILogger _logger = LoggerManager.GetLogger();


        //-----------------------------------------------------------------------
        // Gets the exception q.
        //-----------------------------------------------------------------------
        private static string GetExceptionInfo(Exception lastException)
        {
            if (lastException == null)
            {
                return "N/A";
            }

            SonoLabException sonoLabException = lastException as SonoLabException;
            if (sonoLabException != null)
            {
                return sonoLabException.ToString();
            }

            return lastException.GetType().FullName + ": " + lastException.Message;
        }


        //-----------------------------------------------------------------------
        // Do with retries.
        //-----------------------------------------------------------------------
        public static int DoWithRetries(
            string actionDescription,
            Action action,
            int maxNumberOfAttempts = DEFAULT_MAX_NUMBER_OF_ATTEMPTS,
            int waitTime = DEFAULT_WAIT_TIME,
            double waitTimeIncreaseFactor = DEFAULT_WAIT_TIME_INCREASE_FACTOR,
            Predicate<Exception> retryPredicate = null,
            Action doWhileWaitingToRetry = null)
        {

            bool actionSucceeded = false;
            int numberOfAttempts = 0;
            Exception lastException = null;

            // set up the wait time ~n
            waitTime = Math.Max(waitTime, MIN_WAIT_TIME);

            // but keep track of the orig wait time, so we can determine the spin time below ~n
            int origWaitTime = Math.Min(waitTime, DEFAULT_WAIT_SLEEP_TIME);

            Stopwatch timer = Stopwatch.StartNew();
            try
            {
                do
                {
                    try
                    {
                        // ++ the nbr of attempts ~n
                        numberOfAttempts++;

                        // try to do the action ~n
                        action();
                        actionSucceeded = true;
                    }
                    catch (SonoLabActivityAbortException ex)
                    {
                        lastException = ex;
                        throw;
                    }
                    catch (Exception ex) when (numberOfAttempts < maxNumberOfAttempts &&
                                               (retryPredicate == null || retryPredicate(ex)))
                    {
                        lastException = ex;

                        // log it ~n
                        string prefix = string.IsNullOrEmpty(actionDescription) ? "" : actionDescription + ": ";
                        var msg = $"{prefix} Attempt # {numberOfAttempts} failed, sleep for {waitTime} milliseconds";
                        Trace.WriteLine(msg);

                        // wait for a little while before trying again ~n

                        Stopwatch waitTimer = new Stopwatch();
                        waitTimer.Start();

                        while (waitTimer.ElapsedMilliseconds < waitTime)
                        {
                            // wait for the smaller or smaller time good for timeslice or 1 millisec
                            System.Threading.Thread.Sleep(origWaitTime);
                            doWhileWaitingToRetry?.Invoke();
                        }

                        waitTime = (int)Math.Floor(waitTimeIncreaseFactor * waitTime);
                    }
                } while (!actionSucceeded && numberOfAttempts < maxNumberOfAttempts);
            }
            finally
            { // % Only log when we've needed a retry --------------- ~n

                if (numberOfAttempts > 1)
                {
                    if (actionSucceeded)
                    {
                        _logger.Warn($"{actionDescription} succeeded after retrying {numberOfAttempts} times over {timer.ElapsedMilliseconds} milliseconds, with the following error {GetExceptionInfo(lastException)}");
                    }
                    else
                    {
                        _logger.Warn($"{actionDescription} failed after retrying {numberOfAttempts} times over {timer.ElapsedMilliseconds} milliseconds, with the following error {GetExceptionInfo(lastException)}");
                    }
                } // % end logging ------------------------------------- ~n
            } // end FINALLY
            return numberOfAttempts; // return retries ~n
        }

        //-----------------------------------------------------------------------
        // Do with retries, checking interlocks.
        //-----------------------------------------------------------------------
        public static int DoWithRetries_CheckInterlocks(
            string actionDescription,
            Action action,
            int maxNumberOfAttempts = DEFAULT_MAX_NUMBER_OF_ATTEMPTS,
            int waitTime = DEFAULT_WAIT_TIME,
            double waitTimeIncreaseFactor = DEFAULT_WAIT_TIME_INCREASE_FACTOR,
            Predicate<Exception> retryPredicate = null,
            Action<Action> doWhileWaitingToRetry = null,
            string pauseHandlerName = "<none>",
            Action pauseHandler = null)
        {

            bool actionSucceeded = false;
            int numberOfAttempts = 0;
            Exception lastException = null;

            // set up the wait time ~n
            waitTime = Math.Max(waitTime, MIN_WAIT_TIME);

            // but keep track of the orig wait time, so we can determine the spin time below ~n
            int origWaitTime = Math.Min(waitTime, DEFAULT_WAIT_SLEEP_TIME);

            try
            {
                do
                {
                    try
                    {
                        // ++ the nbr of attempts ~n
                        numberOfAttempts++;

                        // try to do the action ~n
                        action();
                        actionSucceeded = true;
                    }
                    catch (SonoLabActivityAbortException ex)
                    {
                        lastException = ex;
                        throw;
                    }
                    catch (Exception ex) when (numberOfAttempts < maxNumberOfAttempts &&
                                               (retryPredicate == null || retryPredicate(ex)))
                    {
                        lastException = ex;

                        // log it ~n
                        string prefix = string.IsNullOrEmpty(actionDescription) ? "" : actionDescription + ": ";
                        var msg = $"{prefix} Attempt # {numberOfAttempts} failed, sleep for {waitTime} milliseconds";
                        Trace.WriteLine(msg);

                        _logger.Warn(msg, ex);

                        // wait for a little while before trying again ~n

                        var waitTimer = new Stopwatch();
                        waitTimer.Start();

                        while (waitTimer.ElapsedMilliseconds < waitTime)
                        {
                            // wait for the smaller or smaller time good for timeslice or 1 millisec
                            System.Threading.Thread.Sleep(origWaitTime);
                            doWhileWaitingToRetry?.Invoke(pauseHandler);
                        }

                        waitTime = (int)Math.Floor(waitTimeIncreaseFactor * waitTime);
                    }
                } while (!actionSucceeded && numberOfAttempts < maxNumberOfAttempts);
            }
            finally
            { // % Only log when we've needed a retry --------------- ~n

                if (numberOfAttempts > 1)
                {
                    if (actionSucceeded)
                    {
                        _logger.Warn($"{actionDescription} succeeded after retrying {numberOfAttempts} times with the following error {GetExceptionInfo(lastException)}");
                    }
                    else
                    {
                        _logger.Warn($"{actionDescription} failed after retrying {numberOfAttempts} times with the following error {GetExceptionInfo(lastException)}");
                    }
                } // % end logging ------------------------------------- ~n
            } // end FINALLY
            return numberOfAttempts; // return retries ~n
        }
    } // end class Retryer _
}
