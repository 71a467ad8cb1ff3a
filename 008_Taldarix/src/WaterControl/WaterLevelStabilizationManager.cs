/*
 * Tracks how long remains of the configured wait after filling from empty, counted from the last
 * StartCountdown call.
 */
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System;
using System.Diagnostics;

namespace Taldarix.WaterControl
{
    public class WaterLevelStabilizationManager : IWaterLevelStabilizationManager
    {
        private Stopwatch _stopwatch;

        public WaterLevelStabilizationManager()
        {
            _stopwatch = new Stopwatch();
        }

        public TimeSpan WaterStabilizationTimeRemaining
        {
            get
            {
                if (InstrumentConfiguration.Water_WaitAfterFillFromEmpty == 0)
                {
                    return TimeSpan.Zero;
                }
                // The setting is read in seconds: with 60 configured and 45 s elapsed, 15 s
                // remain; after 70 s the result is clamped to zero, and before any countdown
                // starts the full 60 s is reported.
                TimeSpan totalWait = new TimeSpan(0, 0, InstrumentConfiguration.Water_WaitAfterFillFromEmpty);
                TimeSpan remaining = totalWait - _stopwatch.Elapsed;
                return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
            }
        }

        public void StartCountdown()
        {
            _stopwatch.Restart();
        }
    }
}
