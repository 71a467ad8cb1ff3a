/*
 * Runs an action and, when doLog is true, logs its wall-clock duration through the shared logger.
 */
using Taldarix.Common.Interfaces;
using System;

namespace Taldarix.Common
{
    public static class LogTimingHelper
    {
        private static ILogger _logger = LoggerManager.GetLogger();

        public static void LogTimingForAction(Action action, string actionName, bool doLog = false)
        {
            var startTime = DateTime.Now;
            try
            {
                action();
            }
            finally
            {
                // Logging sits in finally, so a throwing action is still timed and its exception
                // still propagates. The mm:ss:ff format shows minutes, seconds and hundredths, and
                // drops hours.
                if (doLog)
                {
                    var endTime = DateTime.Now;
                    var elapsed = endTime.Subtract(startTime);
                    _logger.Info($"-- {actionName} took {elapsed.ToString(@"mm\:ss\:ff")}");
                }
            }
        }
    }
}
