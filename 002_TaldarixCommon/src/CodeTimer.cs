/*
 * Times a synchronous delegate with a Stopwatch, optionally logs the elapsed time at Info level,
 * and returns it.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Diagnostics;

namespace Taldarix.Common
{
    public static class CodeTimer
    {
        public static TimeSpan TimeIt(Action action, ILogger logger = null, string message = null)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // If the action throws, the exception propagates and nothing is logged or returned.
            action();
            stopwatch.Stop();
            if (logger != null)
            {
                if (message == null)
                {
                    message = $"Elapsed duration = {stopwatch.Elapsed}";
                }
                else
                {
                    message = $"{message} - Elapsed duration = {stopwatch.Elapsed}";
                }
                logger.Info(message);
            }
            return stopwatch.Elapsed;
        }
    }
}
