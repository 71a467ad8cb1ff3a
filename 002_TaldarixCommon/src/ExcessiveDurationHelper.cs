/*
 * Times a piece of work against an expected maximum and logs a warning when it runs over. Each
 * instance starts its Stopwatch in the constructor, so elapsed time counts from construction and
 * IsExcessive compares it with the limit at the moment it is read. Both static
 * LogIfExcessiveDuration methods build a fresh instance, run the delegate, and check the duration
 * in a finally block, so an overrun is logged even when the delegate throws, and that exception
 * still propagates to the caller.
 */
using System;
using System.Diagnostics;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class ExcessiveDurationHelper
    {
        /// <summary>
        /// Default limit in milliseconds: 10000 is 10 seconds, used by the parameterless
        /// constructor and both static helpers.
        /// </summary>
        private const int DEFAULT_EXPECTED_MAX_DURATION = 10000;

        private Stopwatch _stopwatch;
        private TimeSpan _expectedMaxDuration;

        /// <summary>
        /// Elapsed duration (reset when StopWatch is restarted)
        /// </summary>
        public TimeSpan ElapsedDuration => _stopwatch.Elapsed;

        /// <summary>
        /// Expected maximum duration
        /// </summary>
        public TimeSpan ExpectedMaxDuration => _expectedMaxDuration;

        /// <summary>
        /// Strictly greater than: an elapsed time exactly equal to the limit is not excessive.
        /// </summary>
        public bool IsExcessive => _stopwatch.Elapsed > _expectedMaxDuration;

        public ExcessiveDurationHelper(TimeSpan expectedMaxDuration)
        {
            _expectedMaxDuration = expectedMaxDuration;
            _stopwatch = Stopwatch.StartNew();
        }

        /// <summary>
        /// The int is taken as milliseconds, so 2500 becomes a 2.5 second limit.
        /// </summary>
        public ExcessiveDurationHelper(int expectedMaxDuration)
            : this(TimeSpan.FromMilliseconds(expectedMaxDuration))
        {
        }

        public ExcessiveDurationHelper()
            : this(DEFAULT_EXPECTED_MAX_DURATION)
        {
        }

        public static void LogIfExcessiveDuration(Action action, string label, ILogger logger, int expectedMaxDuration = DEFAULT_EXPECTED_MAX_DURATION)
        {
            ExcessiveDurationHelper durationChecker = new ExcessiveDurationHelper(expectedMaxDuration);
            try
            {
                action();
            }
            finally
            {
                // No warning is written while a debugger is attached, however long the action
                // took.
                if (durationChecker.IsExcessive && !Debugger.IsAttached)
                {
                    logger.Warn($"Excessive duration for {label} duration={durationChecker.ElapsedDuration}, expected={durationChecker.ExpectedMaxDuration}");
                }
            }
        }

        public static T LogIfExcessiveDuration<T>(Func<T> func, string label, ILogger logger, int expectedMaxDuration = DEFAULT_EXPECTED_MAX_DURATION)
        {
            ExcessiveDurationHelper durationChecker = new ExcessiveDurationHelper(expectedMaxDuration);
            try
            {
                // The result is returned only after the finally block has done its duration check.
                return func();
            }
            finally
            {
                if (durationChecker.IsExcessive && !Debugger.IsAttached)
                {
                    logger.Warn($"Excessive duration for {label} duration={durationChecker.ElapsedDuration}, expected={durationChecker.ExpectedMaxDuration}");
                }
            }
        }
    }
}
