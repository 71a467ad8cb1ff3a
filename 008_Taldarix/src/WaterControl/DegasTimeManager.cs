/*
 * Turns water added to the bath into a degas countdown. Flow-state, door, manual-fill and
 * first-level events measure how much the level rose, convert that into time, and add it to a
 * stored total capped at the time the whole current level would need. The remaining time is that
 * total minus a stopwatch that runs only while the status reports the degas pump on, so pausing
 * and resuming need no arithmetic. A one-second timer restarts the countdown from the full level
 * once the pump has been off too long, and publishes the remaining time and degassed flag only
 * when the value changes. Handlers and the timer share the counters under one lock.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Prism.Events;
using System;
using System.Diagnostics;
using System.Threading;

namespace Taldarix.WaterControl
{
    public class DegasTimeManager : IDegasTimeManager, IDisposable
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Milliseconds, used as both the first delay and the repeat interval of the status timer.
        /// </summary>
        private const int TIMER_PERIOD = 1000; // 1 second

        /// <summary>
        /// Guards the countdown fields, because timer ticks run on thread-pool threads while event
        /// handlers run on the publishers' threads.
        /// </summary>
        private readonly object _lockObject = new object();
        private IEventAggregator _eventAggregator;
        private IInstrumentStatus _instrumentStatus;
        private IInstrument _instrument;
        private Timer _statusTimer;

        /// <summary>
        /// True from the first drain or fill state until the bath is next at rest (off or
        /// circulating), so the baseline level is captured once for the whole adjustment.
        /// </summary>
        private bool _adjustingWaterLevel = false;
        /// <summary>
        /// Baseline level taken at the start of a drain, manual fill or door opening; the later
        /// level minus this is the amount treated as added.
        /// </summary>
        private float _startingWaterLevel;
        /// <summary>
        /// While set, door events are ignored so they cannot overwrite the manual-fill baseline.
        /// </summary>
        private bool _manualFillInProgress = false;
        /// <summary>
        /// Stored total before the running stopwatch's elapsed time is subtracted.
        /// </summary>
        private TimeSpan _timeRemaining = TimeSpan.Zero;
        /// <summary>
        /// Null until the first tick, so the first tick always publishes, even a zero value.
        /// </summary>
        private TimeSpan? _previousPublishedDegasTimeRemaining;

        // Provides well known location for client to check the current DegasTimeRemaining.
        // This is done in a thread safe manner by checking the amount of time passed
        // and returning that difference from the total time remaining.
        private Stopwatch _timeRemainingStopwatch;

        /// <summary>
        /// Measures how long the pump has been reported off; reset when it turns on and by
        /// ClearTimeRemaining.
        /// </summary>
        private Stopwatch _degasPumpOffStopwatch;
        private SubscriptionToken _waterLevelChangeToken;
        private bool _disposed;
        private bool _waterFlowControlOn = false;

        public DegasTimeManager(IEventAggregator eventAggregator, IInstrumentStatus instrumentStatus, IInstrument instrument)
        {
            _eventAggregator = eventAggregator;
            _instrumentStatus = instrumentStatus;
            _instrument = instrument;
            _timeRemainingStopwatch = new Stopwatch();
            _degasPumpOffStopwatch = new Stopwatch();

            // In the standalone configuration nothing is subscribed and no timer is created, so
            // the remaining time stays zero and is never published.
            if (InstrumentConfiguration.Taldarix_ManField_Standalone)
                return;

            _eventAggregator.GetEvent<StatusWaterFlowStateChanged>().Subscribe(HandleWaterFlowStateChange);
            _eventAggregator.GetEvent<StatusWaterLevelAdjustedInMethod>().Subscribe(HandleWaterLevelAdjustedInMethod);
            // The token is kept only for this subscription so the handler can drop it after the
            // first level event.
            _waterLevelChangeToken = _eventAggregator.GetEvent<StatusWaterLevelChanged>().Subscribe(HandleWaterLevelChange);
            _eventAggregator.GetEvent<StatusWaterManualFillRequired>().Subscribe(HandleManualFillRequired);
            _eventAggregator.GetEvent<StatusWaterManualFillSatisfied>().Subscribe(HandleManualFillSatisfied);
            _eventAggregator.GetEvent<StatusDoorOrCoverOpenChanged>().Subscribe(HandleDoorOpenChange);
            _eventAggregator.GetEvent<StatusWaterDegasPumpChanged>().Subscribe(HandleDegasPumpStatusChange);
            _eventAggregator.GetEvent<StatusWaterFlowControlOnChanged>().Subscribe(HandleWaterFlowControlOnChange);

            // First tick after one second, then every second.
            _statusTimer = new System.Threading.Timer(StatusUpdate, null, TIMER_PERIOD, TIMER_PERIOD);
        }

        private void HandleWaterFlowControlOnChange(bool isOn)
        {
            _waterFlowControlOn = isOn;
            ManageDegasPump();
            ResumeOrPauseCountdown();
        }

        /// <summary>
        /// A drained bath always forces the pump off; otherwise, with flow control on, the pump
        /// runs only while water is being added (a fill). With flow control off, or when the pump
        /// cannot be operated, its state is left alone. The countdown is then synced to the status
        /// reading of the pump, not to the value just written.
        /// </summary>
        private void ManageDegasPump()
        {
            if (_instrument.CanOperateDegasPump)
            {
                if (_instrument.IsDrained())
                {
                    _instrument.DegasPumpOn = false;
                }
                else if (_waterFlowControlOn)
                {
                    _instrument.DegasPumpOn = _instrumentStatus.WaterFlowStatus.IsLeveling();
                }
            }

            ResumeOrPauseCountdown();
        }

        void HandleDegasPumpStatusChange(bool isOn)
        {
            // pause or resume the countdown as appropriate
            ResumeOrPauseCountdown();

            // Restarting only when not already running keeps timing from the first off report, so
            // repeated off reports do not extend the grace period.
            if (isOn)
            {
                _degasPumpOffStopwatch.Reset();
            }
            else if (!_degasPumpOffStopwatch.IsRunning)
            {
                _degasPumpOffStopwatch.Restart();
            }
        }

        void StatusUpdate(object state = null)
        {
            lock (_lockObject)
            {
                // When the pump has stayed off past the configured limit, the countdown restarts
                // from the full current level. ClearTimeRemaining resets both stopwatches, so this
                // fires once per off stretch, and the countdown stays stopped until the pump is
                // reported on. Example: a 50 mm level at 2000 ms per mm gives a fresh total of
                // 1:40.
                if (_degasPumpOffStopwatch.ElapsedMilliseconds > InstrumentConfiguration.Water_MaxTimeForDegasTimerOffBeforeReset)
                {
                    ClearTimeRemaining();
                    AdjustTimeRemaining(ComputeDegasTime(_instrumentStatus.CurrentWaterLevel, true));
                }

                // Reading the property may clear an expired countdown as a side effect.
                var degasTimeRemaining = DegasTimeRemaining;
                if (_previousPublishedDegasTimeRemaining != degasTimeRemaining)
                {
                    // Set only alongside a publish, so the flag always matches the last published
                    // value.
                    _instrumentStatus.WaterIsDegassed = degasTimeRemaining == TimeSpan.Zero;
                    _eventAggregator.GetEvent<StatusWaterDegasTimeRemainingChanged>().Publish(degasTimeRemaining);
                    _previousPublishedDegasTimeRemaining = degasTimeRemaining;
                }
            }
        }

        /// <summary>
        /// Example: a total of 5:00 with 2:00 elapsed gives 3:00. Once the elapsed time reaches the
        /// total, the state is cleared and zero is returned, never a negative value. The lock is
        /// re-entrant, so StatusUpdate can read this while holding it.
        /// </summary>
        public TimeSpan DegasTimeRemaining
        {
            get
            {
                lock (_lockObject)
                {
                    TimeSpan degasTimeRemaining = _timeRemaining - _timeRemainingStopwatch.Elapsed;
                    if (degasTimeRemaining <= TimeSpan.Zero)
                    {
                        ClearTimeRemaining();
                        degasTimeRemaining = TimeSpan.Zero;
                    }

                    return degasTimeRemaining;
                }
            }
        }

        /// <summary>
        /// Publishes at once instead of waiting up to a second for the next tick.
        /// </summary>
        void HandleWaterLevelAdjustedInMethod()
        {
            // force an update when we receive this event
            StatusUpdate(null);
        }

        /// <summary>
        /// Only the first level event is used. If the pump is on at that moment, the whole absolute
        /// level counts as new water with no threshold. The token is disposed and nulled under the
        /// lock, so a concurrent second event finds it null.
        /// </summary>
        private void HandleWaterLevelChange(float waterLevel)
        {
            lock (_lockObject)
            {
                // We unsubscribe in here and never look at the actual water level because we
                // only care about the first move for initializing the degas preparation code.
                if (_waterLevelChangeToken != null)
                {
                    if (_instrumentStatus.DegasPumpOn)
                    {
                        _logger.Info($"Initialize degas time waterLevel={waterLevel}, degas pump is on");
                        WaterAdded(waterLevel, false);
                    }

                    _waterLevelChangeToken.Dispose();
                    _waterLevelChangeToken = null;
                }
            }
        }

        private void HandleWaterFlowStateChange(WaterFlowState waterFlowState)
        {
            // Runs before taking the lock; it takes the lock itself to sync the countdown.
            ManageDegasPump();

            lock (_lockObject)
            {
                // Only the first of these states records the baseline, so a drain followed by a
                // fill is measured as one net change from before the drain.
                if (waterFlowState.IsAdjustingLevel())
                {
                    if (false == _adjustingWaterLevel)
                    {
                        _startingWaterLevel = _instrumentStatus.CurrentWaterLevel;
                        _adjustingWaterLevel = true;
                        _logger.Info($"HandleWaterFlowStateChange waterFlowState={waterFlowState}, _startingWaterLevel={_startingWaterLevel}");
                    }
                }
                else if (waterFlowState == WaterFlowState.Off || waterFlowState == WaterFlowState.Circulating)
                {
                    // At rest, ends the adjustment. Example: baseline 40 mm, now 55 mm gives a 15 mm
                    // delta to convert. A net drop gives a negative delta, which ComputeDegasTime turns
                    // into zero, leaving the countdown unchanged. A drained bath clears it
                    // instead.
                    if (_adjustingWaterLevel)
                    {
                        if (_instrument.IsDrained())
                        {
                            _logger.Info($"HandleWaterFlowStateChange waterFlowState={waterFlowState}, water was drained");
                            ClearTimeRemaining();
                        }
                        else
                        {
                            float waterLevelDelta = _instrumentStatus.CurrentWaterLevel - _startingWaterLevel;
                            WaterAdded(waterLevelDelta);
                        }

                        _adjustingWaterLevel = false;
                    }
                }
            }
        }

        /// <summary>
        /// Records the baseline; the flag suppresses door handling until the fill is satisfied.
        /// </summary>
        void HandleManualFillRequired(ManualFillRequirements fillRequirements)
        {
            _startingWaterLevel = _instrumentStatus.CurrentWaterLevel;
            _manualFillInProgress = true;
        }

        void HandleManualFillSatisfied(bool satisfied)
        {
            float waterLevelDelta = _instrumentStatus.CurrentWaterLevel - _startingWaterLevel;
            _logger.Info($"HandleManualFillSatisfied WaterAdded waterLevelDelta={waterLevelDelta}");
            WaterAdded(waterLevelDelta);
            _manualFillInProgress = false;
        }

        /// <summary>
        /// Door opening records the baseline and closing adds the rise since then.
        /// </summary>
        void HandleDoorOpenChange(bool open)
        {
            if (false == _manualFillInProgress)
            {
                if (open)
                {
                    _startingWaterLevel = _instrumentStatus.CurrentWaterLevel;
                }
                else
                {
                    float waterLevelDelta = _instrumentStatus.CurrentWaterLevel - _startingWaterLevel;
                    _logger.Info($"HandleDoorOpenChange WaterAdded waterLevelDelta={waterLevelDelta}");
                    WaterAdded(waterLevelDelta);
                }
            }
        }

        /// <summary>
        /// Applies the small-change threshold by default; only the first-level path passes false.
        /// </summary>
        void WaterAdded(float waterLevelDelta, bool useMaxNoDegasLevelThreshold = true)
        {
            lock (_lockObject)
            {
                AdjustTimeRemaining(ComputeDegasTime(waterLevelDelta, useMaxNoDegasLevelThreshold));
            }
        }

        /// <summary>
        /// Resetting a stopwatch also stops it, so the countdown stays paused until the next
        /// pump-on check restarts it.
        /// </summary>
        void ClearTimeRemaining()
        {
            _timeRemaining = TimeSpan.Zero;
            _timeRemainingStopwatch.Reset();
            _degasPumpOffStopwatch.Reset();
        }

        void AdjustTimeRemaining(TimeSpan additionalTimeRemaining)
        {
            // Zero or negative additions leave the stored total untouched and are only logged.
            if (additionalTimeRemaining <= TimeSpan.Zero)
            {
                string existingDegansTimeRemaining = "";
                if (_timeRemaining != null)
                {
                    existingDegansTimeRemaining = $" from {_timeRemaining})";
                }
                _logger.Info($"AdjustTimeRemaining additionalTimeRemaining={additionalTimeRemaining}, not changing _timeRemaining{existingDegansTimeRemaining}");
                return;
            }

            // The cap is the time the entire current level would need, computed without the
            // threshold.
            TimeSpan maxTimeRemaining = ComputeDegasTime(_instrumentStatus.CurrentWaterLevel, false);
            TimeSpan newDegasTimeRemaining = additionalTimeRemaining;

            // Builds on the old total only while it still has time left; an expired or empty
            // countdown starts from the addition alone.
            if ((_timeRemaining - _timeRemainingStopwatch.Elapsed) > TimeSpan.Zero)
            {
                newDegasTimeRemaining = _timeRemaining - _timeRemainingStopwatch.Elapsed + additionalTimeRemaining;
            }

            // The new total already accounts for elapsed time, so the stopwatch starts over while
            // keeping its running state.
            if (_timeRemainingStopwatch.IsRunning)
                _timeRemainingStopwatch.Restart();
            else
                _timeRemainingStopwatch.Reset();

            // Example: a combined 12:00 against a cap of 10:00 stores 10:00.
            _timeRemaining = (newDegasTimeRemaining > maxTimeRemaining) ? maxTimeRemaining : newDegasTimeRemaining;
            _logger.Info($"AdjustTimeRemaining _timeRemaining={_timeRemaining}, additionalTimeRemaining={additionalTimeRemaining}, maxTimeRemaining={maxTimeRemaining}");
        }

        private TimeSpan ComputeDegasTime(float waterLevelDelta, bool useMaxNoDegasLevelThreshold = true)
        {
            // We ignore sloppy human-movements that don't yield much water, so if we don't at least meet the no-degas threshold for removal,
            // we are not going to add degas time.  Will that cause erroneous "degas-time is zero" conditions that might not be reflective of
            // the physical water level in the bath?  Of course it can.  But the alternative to that is the user jiggling the water bath
            // level up and down, triggering the firmware to publish a new water level to the affected threads... that is more offensive.
            float maxNoDegasLevelChange = (useMaxNoDegasLevelThreshold ? InstrumentConfiguration.Water_MaxNoDegasLevelChange : 0.0f);
            // A delta equal to the threshold still counts as no change.
            if (waterLevelDelta <= maxNoDegasLevelChange)
                return TimeSpan.Zero;

            // The product is truncated to whole milliseconds. Example: 20 mm at 3000 ms per mm
            // gives 1:00.
            var ts = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: (int)(waterLevelDelta * InstrumentConfiguration.Water_DegasTimePerMillimeterAdded));
            _logger.Info($"DegasTimeManager.ComputeDegasTime: waterLevelDelta={waterLevelDelta:F3}\tts={ts}");
            return ts;
        }

        // this can be called from multiple contexts simultaneously which can cause
        // trouble in task lab mode. thus lock around the state modification.
        void ResumeOrPauseCountdown()
        {
            lock (_lockObject)
            {
                // Start and Stop leave an already running or stopped stopwatch as it is, so
                // repeated calls are harmless.
                if (_instrumentStatus.DegasPumpOn)
                {
                    // degas has started. resume the countdown.
                    _timeRemainingStopwatch.Start();
                }
                else
                {
                    // degas has paused. stop the countdown
                    _timeRemainingStopwatch.Stop();
                }
            }
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Guarded by the flag so repeated calls dispose the timer once; the timer is null in the
        /// standalone configuration.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                // dispose of the managed resources
                if (_statusTimer != null)
                {
                    _statusTimer.Dispose();
                }
            }

            _disposed = true;
        }

        #endregion
    }
}
