/*
 * Controls the tank's water on the LE220 instrument with a supply valve and a waste valve, and
 * reports progress through the shared instrument status. Circulate closes both valves at once.
 * AdjustLevel opens both valves and starts a one-second timer. MonitorWaterLevel runs on that
 * timer until the target level is reached, the fill is aborted or paused, or an error occurs.
 * Level events keep a time-averaged level, which the monitor uses to detect a stalled fill. Status
 * changes go through the state lock, and the acoustics-enable flag is saved before valve work and
 * restored once that work ends.
 */
using System;
using System.Linq;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using System.Diagnostics;
using Taldarix.Common.Helpers;
using Taldarix.SonoLab.APIClient.Interfaces;
using MethodState = Taldarix.Common.Interfaces.MethodState;
using WaterAdjustResult = Taldarix.Common.Interfaces.WaterAdjustResult;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;

namespace Taldarix.SonoLabCore.Water
{
    /// <summary>
    /// Implements the water flow manager for the LE220 instruments
    /// </summary>
    public class WaterFlowManager220 : IWaterFlowManager
    {
        /// <summary>
        /// One logger shared by all instances; it records busy changes, fill progress and failures.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Each dependency is stored before anything uses it. When the controller is connected, the
        /// starting status is read from the valves, so a fill left running shows as purging. The
        /// monitor timer is created here, while AdjustLevel starts it and MonitorWaterLevel stops
        /// it.
        /// </summary>
        public WaterFlowManager220(IEventAggregator eventAggregator, IStateLock stateLock, IInstrumentStatus instrumentStatus, IAcoustic220Controller acoustic220Controller, ISystemFailuresInfo systemFailuresInfo)
        {
            _eventAggregator = eventAggregator;
            _stateLock = stateLock;
            _instrumentStatus = instrumentStatus;
            _acoustic220Controller = acoustic220Controller;
            _systemFailuresInfo = systemFailuresInfo;

            // Method-state events only update the abort flag that the fill monitor reads. Level
            // events feed the time-averaged level used for stall detection.
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
            _eventAggregator.GetEvent<StatusWaterLevelChanged>().Subscribe(HandleWaterLevelChanged);
            if (_acoustic220Controller.Connected)
            {
                _instrumentStatus.WaterFlowStatus = InferStateFromInstrument();
            }
            _waterFillMonitor = new ThreadTimer(MonitorWaterLevel, WATER_FILL_MONITOR_INTERVAL_MS, WATER_FILL_MONITOR_INTERVAL_MS, "WaterFillMonitor");
        }

        /// <summary>
        /// The flag only has an effect while a fill is running: the next monitor tick closes both
        /// valves and ends the fill. AdjustLevel clears it when a new fill starts.
        /// </summary>
        private void HandleMethodStateChanged(MethodState state)
        {
            _abortInProgress = state.AbortInProgress();
        }

        /// <summary>
        /// Holds whatever status was current when Circulate was refused or AdjustLevel was entered;
        /// it is used only in log messages.
        /// </summary>
        private WaterFlowState _previousState = WaterFlowState.WaterShutoff;
        private const int WATER_FILL_MONITOR_INTERVAL_MS = 1000;  // how often to check water level while filling 
        private readonly IEventAggregator _eventAggregator;
        private readonly IInstrumentStatus _instrumentStatus;
        private readonly IAcoustic220Controller _acoustic220Controller;
        private readonly IStateLock _stateLock;
        private ISystemFailuresInfo _systemFailuresInfo;

        /// <summary>
        /// The AllowAcoustics value saved by EnableDTR and put back by RestoreDTRState. There is
        /// only one slot, so each EnableDTR call replaces the value saved by the previous call.
        /// </summary>
        bool _savedDTRState;

        #region IWaterFlowManager

        /// <summary>
        /// Infers the current Flow State from the state of the water instrument system parameters
        /// </summary>
        /// <param name="ignored">ignored - included for IWaterFlowManager interface compliance</param>
        /// <returns>WaterFlowState inferred from current instrument state</returns>
        public WaterFlowState InferStateFromInstrument(bool ignored = false) 
        {
            // Valve positions map to states as follows: both open means a fill is running
            // (purging), both closed means circulation or fill is done, and exactly one open is
            // reported as a failed request.
            bool _supplyOpen = _acoustic220Controller.SupplyValveOn();
            bool _wasteOpen = _acoustic220Controller.WasteValveOn();

            if (_wasteOpen && _supplyOpen)
                return WaterFlowState.CirculationOrFillPurging;
            if (!_wasteOpen && !_supplyOpen)
                return WaterFlowState.CirculationOrFillComplete;
            return WaterFlowState.RequestedButFailed;
        }

        /// <summary>
        /// Test to see if a new water state will be accepted
        /// </summary>
        /// <returns>true if a new water state will be accepted</returns>
        public bool CanChangeState()
        {
            // Only the two transient "requested" states block a new request. A fill that is
            // already purging does not count as busy here, so AdjustLevel handles that case
            // separately.
            WaterFlowState _currentWaterFlowState = _instrumentStatus.WaterFlowStatus;
            return _currentWaterFlowState != WaterFlowState.CirculationOrFillRequested && _currentWaterFlowState != WaterFlowState.FillRequested;
        }

        private bool CannotChangeState()
        {
            return !CanChangeState();
        }

        /// <summary>
        /// Waits until the current WaterFlowState is not any requested state
        /// </summary>
        public void WaitForNotRequestedState()
        {
            // Polls every 500 ms with no timeout, so the calling thread stays blocked until
            // another path moves the status out of its requested state.
            while (_instrumentStatus.WaterFlowStatus.IsRequestedState())
                System.Threading.Thread.Sleep(500);
        }

        private bool _isBusy = false;
        /// <summary>
        /// Accessor for IsBusy property
        /// </summary>
        public bool IsBusy
        {
            // The setter logs only real changes; setting the same value again is silent. The flag
            // is set while valves are being driven or a fill is being monitored, and cleared on
            // every exit path.
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                    _logger.Info($"IsBusy changing from {_isBusy} to {value}");
                _isBusy = value;
            }
        }

        /// <summary>
        /// Allows a client to find out if its OK to call Circulate()
        /// </summary>
        /// <returns></returns>
        public bool CanCirculate()
        {
            return true;  // 220 is always OK to Circulate
        }

        /// <summary>
        /// Informs caller if an adjust level with Drain target has been entered
        /// </summary>
        /// <returns>True if a Drain water adjust was requested</returns>
        public bool IsDrained()
        {
            return false;  // 220 will never request a drain 
        }

        /// <summary>
        /// Starts as Unknown. AdjustLevel writes it on each early return and on a failed start, and
        /// MonitorWaterLevel writes it when a fill ends, pauses or fails. A caller therefore sees
        /// the previous fill's result until the current fill finishes.
        /// </summary>
        private WaterAdjustResult _lastWaterAdjustResult = WaterAdjustResult.Unknown;
        /// <summary>
        /// Holds the result of the last water adjust operation
        /// </summary>
        public WaterAdjustResult LastWaterAdjustResult 
        {
            get => _lastWaterAdjustResult;
            protected set 
            {
                _lastWaterAdjustResult = value;
            }
        }


        /// <summary>
        /// Performs the circulation
        /// </summary>        
        public void Circulate()
        {
            // An early return here skips EnableDTR, so neither the acoustics flag nor IsBusy
            // changes when circulation is already in place.
            if (_instrumentStatus.WaterFlowStatus == WaterFlowState.CirculationOrFillComplete)
                return;

            // This must run before the valve calls. The finally block below restores the saved
            // value on every path, including the rethrow.
            EnableDTR();

            // Prevent multiple requests for circulation at the same time.
            IsBusy = true;
            try
            {
                if (CanChangeState())
                {
                    // Requested is published under the lock before the valves move. This makes
                    // CanChangeState refuse overlapping requests while the valves are switching.
                    _stateLock.ExecuteLocked("LE220PlusWaterFlowManager.Circulate.1",
                        () =>
                        {
                            _instrumentStatus.WaterFlowStatus = WaterFlowState.CirculationOrFillRequested;
                        }
                    );
                    try
                    {
                        // Circulation closes both valves. This is the same valve pair that
                        // AdjustLevel opens.
                        _acoustic220Controller.SupplyValve(false);
                        _acoustic220Controller.WasteValve(false);
                        _logger.Debug($"Circulate: both valves closed");
                    }
                    catch (Exception ex)
                    {
                        // On a valve failure the status becomes RequestedButFailed, so it does not
                        // stay stuck in a requested state. The wrapped exception carries only the
                        // original message text.
                        _stateLock.ExecuteLocked("LE220PlusWaterFlowManager.Circulate.2",
                            () =>
                            {
                                _instrumentStatus.WaterFlowStatus = WaterFlowState.RequestedButFailed;
                            }
                        );
                        throw new SonoLabAcousticException("Circulate: failed to set valve states\n " + ex.Message);
                    }
                    _stateLock.ExecuteLocked("LE220PlusWaterFlowManager.Circulate.3",
                        () =>
                        {
                            _instrumentStatus.WaterFlowStatus = WaterFlowState.CirculationOrFillComplete;
                        }
                    );
                }
                else
                {
                    // A refused request is only recorded and logged; nothing is thrown, so the
                    // caller cannot tell it apart from a successful circulation.
                    _stateLock.ExecuteLocked("LE220PlusWaterFlowManager.Circulate.4",
                        () =>
                        {
                            _previousState = _instrumentStatus.WaterFlowStatus;
                        }
                    );
                    _logger.Info($"Cannot start circulating when another water control state was already requested.{_previousState}");
                }
            }
            finally
            {
                IsBusy = false;
                RestoreDTRState();
            }
        }
        
        /// <summary>
        /// Starts filling the tank up to the target level; the fill is then monitored by a timer.
        /// </summary>        
        public void AdjustLevel(TargetWaterLevelType waterLevelType, double targetLevel)
        {
            // The status is captured before any checks, so the log lines show which state
            // AdjustLevel was entered from.
            _stateLock.ExecuteLocked("LE220PlusWaterFlowManager.AdjustLevel.1",
                () =>
                {
                    _previousState = _instrumentStatus.WaterFlowStatus;
                }
            );
            _logger.Info($"Entering AdjustLevel with previousState={_previousState}");
            // A repeat call while purging toward the same setpoint is reported as Success without
            // restarting the timers. The target is compared as a float because that is how the
            // setpoint is stored; for example, 50.0 matches a running fill started with 50.0.
            if (_instrumentStatus.WaterFlowStatus == WaterFlowState.CirculationOrFillPurging && _fillSetpoint == (float)targetLevel)
            {
                _logger.Info($"LE220PlusWaterFlowManager.AdjustLevel(): Already filling to {targetLevel} - just returning to caller");
                LastWaterAdjustResult = WaterAdjustResult.Success;
                return;
            }

            // When another request is pending, the call still reports Success and leaves the
            // running request untouched.
            if (CannotChangeState())
            {
                _logger.Info($"Cannot start filling when another water control state was already requested. ({_previousState})");
                LastWaterAdjustResult = WaterAdjustResult.Success;
                return;
            }

            // This check uses the status's AverageWaterLevel, while the starting level and the
            // monitor use CurrentWaterLevel. For example, an average of 52.0 against a target of
            // 50.0 returns at once with status Complete and no valve changes.
            if (_instrumentStatus.AverageWaterLevel >= (double)targetLevel)
            {
                _logger.Info($"AdjustLevel - No need for filling, water level {_instrumentStatus.AverageWaterLevel:F2} is already at or past target level {targetLevel:F2}");
                _instrumentStatus.WaterFlowStatus = WaterFlowState.CirculationOrFillComplete;
                LastWaterAdjustResult = WaterAdjustResult.Success;
                return;
            }

            // The setpoint must be stored before the monitor timer starts, because each tick
            // compares the current level against it.
            _fillSetpoint = (float)targetLevel;
            IsBusy = true;
            _stateLock.ExecuteLocked("LE220PlusWaterFlowManager.AdjustLevel.2",
                () =>
                {
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.FillRequested;
                }
            );
            EnableDTR();

            // The starting level is also the stall baseline. With a tolerance of 1.0, a start at
            // 0.8 counts as filling from empty; the stall check on averages is then skipped, and
            // level samples are ignored until the timeout has elapsed.
            _startingWaterLevel = _instrumentStatus.CurrentWaterLevel;
            _lastAvgWaterLevel = _startingWaterLevel;
            _fillingFromEmpty = _startingWaterLevel <= InstrumentConfiguration.Water_LevelTolerance;

            try
            {
                // The waste valve opens before the supply valve. Both are open while filling, and
                // that is the combination InferStateFromInstrument reports as purging.
                _acoustic220Controller.WasteValve(true);
                _acoustic220Controller.SupplyValve(true);
                // A new averager is made for each fill, so samples from an earlier fill never
                // reach this one. It is constructed with the sampling interval and 0.
                // HandleWaterLevelChanged only adds samples while this is non-null.
                _averageWaterLevel = new TimeAveragedFloat(InstrumentConfiguration.Water_TimeBetweenCheckWaterLevelSampling_sec, 0);
                // The stopwatch is restarted together with the averager. The stall timeout, the
                // sampling gate and the averaging delay for empty tanks are all measured from this
                // moment.
                _timeSinceWaterAdjustStartedTimer.Restart();
                _stateLock.ExecuteLocked("LE220PlusWaterFlowManager.StartAndMonitorFill.1",
                    () =>
                    {
                        // Purging is what keeps the monitor running. Clearing the abort flag here
                        // stops an abort from an earlier method from ending this fill on its first
                        // tick.
                        _instrumentStatus.WaterFlowStatus = WaterFlowState.CirculationOrFillPurging;
                        _abortInProgress = false;
                    }
                );
            }
            catch (Exception ex)
            {
                // A start failure is recorded as UnableToFillTank. The status becomes
                // RequestedButFailed, the acoustics flag is restored, and busy is cleared here
                // because the monitor that would normally do this never starts. The exception is
                // then thrown with type UnableToFillTank.
                string _error = $"AdjustLevel: Failed to fill tank: {ex}";
                _systemFailuresInfo.Add220Error(SystemFailureType.UnableToFillTank, ex.Message);
                _logger.Error(_error + $"WaterFlowStatus: {_instrumentStatus.WaterFlowStatus}");
                _instrumentStatus.WaterFlowStatus = WaterFlowState.RequestedButFailed;
                LastWaterAdjustResult = WaterAdjustResult.UnableToFill;
                RestoreDTRState();
                IsBusy = false;
                throw new SonoLabAcousticException(_error) {AcousticControllerException=AcousticExceptionType.UnableToFillTank }; 
            }
            _logger.Info($"Monitoring fill from starting level of {_instrumentStatus.CurrentWaterLevel:F2} to target level of {_fillSetpoint}");

            // Timer will call MonitorWaterLevel periodically while the tank is filling
            _waterFillMonitor.Start();
        }

        /// <summary>
        /// Level events arrive whether or not a fill is running, so the null check keeps samples
        /// out when no fill is active. Samples are taken when the fill started above the tolerance,
        /// or once the timeout has passed, so early readings from an empty tank are not averaged.
        /// </summary>
        private void HandleWaterLevelChanged(float level)
        {
            if (_averageWaterLevel != null)
            {
                if (_startingWaterLevel > InstrumentConfiguration.Water_LevelTolerance || _timeSinceWaterAdjustStartedTimer.Elapsed.TotalSeconds > InstrumentConfiguration.Water_CheckIfLevelChangingTimeout)
                {
                    _averageWaterLevel.AddSample(level);
                }
            }
        }

        /// <summary>
        /// Called periodically by the fill monitor timer while the tank is filling
        /// </summary>
        private void MonitorWaterLevel()
        {
            // An empty string means no error so far. A non-empty value at the end of the try block
            // is turned into a WaterLevelNotChanging exception.
            string _error = string.Empty;
            try
            {
                // Any status other than purging means something else changed the fill, for example
                // a new Circulate. The result becomes FillStopManually and the cleanup below runs.
                if (_instrumentStatus.WaterFlowStatus != WaterFlowState.CirculationOrFillPurging)
                {
                    _logger.Info($"Fill was stopped because WaterFlowStatus was changed to {_instrumentStatus.WaterFlowStatus}");
                    LastWaterAdjustResult = WaterAdjustResult.FillStopManually;
                }
                else
                {
                    bool _fillTimeout = _timeSinceWaterAdjustStartedTimer.Elapsed.TotalSeconds > InstrumentConfiguration.Water_CheckIfLevelChangingTimeout;
                    // check if water level reached set point
                    if (_instrumentStatus.CurrentWaterLevel >= _fillSetpoint || _abortInProgress)
                    {
                        if (_instrumentStatus.CurrentWaterLevel >= _fillSetpoint)
                        {
                            LastWaterAdjustResult = WaterAdjustResult.Success;
                        }
                        string temp = _instrumentStatus.CurrentWaterLevel >= _fillSetpoint ? $"Fill completed, current water level of {_instrumentStatus.CurrentWaterLevel:F2} reached target level of {_fillSetpoint}." : string.Empty;
                        string temp2 = _abortInProgress ? "Fill stopped when method was aborted" : string.Empty;
                        _logger.Info(temp + temp2);
                        _acoustic220Controller.SupplyValve(false);
                        _acoustic220Controller.WasteValve(false);
                        _instrumentStatus.WaterFlowStatus = WaterFlowState.CirculationOrFillComplete;
                    }
                    else
                    {
                        // The light curtain check applies only while below the setpoint. The fill
                        // pauses with both valves closed and status
                        // PausedFillingViaLightCurtainevent, and the cleanup below still ends
                        // monitoring.
                        if (_instrumentStatus.LightCurtainCrossed)
                        {
                            _logger.Info($"Fill stopped when light curtain was crossed");
                            _acoustic220Controller.SupplyValve(false);
                            _acoustic220Controller.WasteValve(false);
                            _instrumentStatus.WaterFlowStatus = WaterFlowState.PausedFillingViaLightCurtainevent;
                            LastWaterAdjustResult = WaterAdjustResult.FillStopLightCurtainCrossed;
                        }
                        else
                        {
                            // After the timeout, a fill fails only if the level is still within
                            // the tolerance of the starting level. For example, with a tolerance
                            // of 1.0, a start of 10.0 and a current level of 10.6, the fill fails;
                            // at 11.5 it keeps filling.
                            if (_timeSinceWaterAdjustStartedTimer.Elapsed.TotalSeconds >= InstrumentConfiguration.Water_CheckIfLevelChangingTimeout)
                            {
                                float currentWaterLevel = _instrumentStatus.CurrentWaterLevel;
                                if (Math.Abs(currentWaterLevel - _startingWaterLevel) <= InstrumentConfiguration.Water_LevelTolerance)
                                {
                                    LastWaterAdjustResult = WaterAdjustResult.TimeoutDueToLowChangeInWaterLevel;
                                    _error = $"WaterFlowManager: Fill failed, water level did not adjust after {_timeSinceWaterAdjustStartedTimer.Elapsed.TotalSeconds:F2} seconds";
                                }
                            }
                            else
                            {
                                // This branch runs only before the timeout. The first pass starts
                                // the sampling stopwatch. Later passes compare averages at most
                                // once per sampling interval, and throw SlowAddingSO when a new
                                // average has not risen by at least the tolerance.
                                if (_averageWaterLevel != null)
                                {
                                    // Note that at this point, if we have not timed out then we are not so low that we should be checking the change in water level,
                                    // it must be that we started out above the level tolerance (have enough water in it), therefore this could be a second fill for temperature monitoring
                                    // in which case we do ant to check for water level not changing at all.  EVEN IF the water is low
                                    if (!_fillingFromEmpty || _fillTimeout)  // we will never time out if water is 'empty', it's OK for the water level to take a long time to fill into the available space
                                    {
                                        if (!_timeBetweenSampleCheckTimer.IsRunning)
                                        {
                                            _timeBetweenSampleCheckTimer.Start();
                                            _timeFromLastSampleCheck = 0.0;
                                        }
                                        else
                                        {
                                            double timeFromFillStart = _timeSinceWaterAdjustStartedTimer.Elapsed.TotalSeconds;
                                            // The following is within a logging out if proper time between 
                                            double timeDifference = timeFromFillStart - _timeFromLastSampleCheck;
                                            if (timeDifference > InstrumentConfiguration.Water_TimeBetweenCheckWaterLevelSampling_sec)
                                            {
                                                float avgWaterLevel = _averageWaterLevel.Average;
                                                _timeFromLastSampleCheck = timeFromFillStart;
                                                // For example, with a tolerance of 1.0 and a
                                                // previous average of 20.0, a new average of 20.8
                                                // throws, while 21.2 becomes the new baseline for
                                                // the next interval.
                                                if (avgWaterLevel - _lastAvgWaterLevel < InstrumentConfiguration.Water_LevelTolerance)
                                                {
                                                    string _changeInWaterLevelInTimeErrString =
                                                        // This should NEVER happen.  It means the fill rates are too low to fill sufficiently.  Or the water probe is malfunctioning and does not track a change in the level
                                                        $"Water fill error: After {timeFromFillStart:F2} seconds, the water level of {avgWaterLevel:F2}mm has NOT changed by MORE than {InstrumentConfiguration.Water_LevelTolerance:F2}mm." +
                                                        $"  Previous level={ _lastAvgWaterLevel:F2}mm, Starting level={ _startingWaterLevel:F2}mm";
                                                    LastWaterAdjustResult = WaterAdjustResult.SlowAddingSO;
                                                    _error = _changeInWaterLevelInTimeErrString;
                                                    // This throw goes straight to the catch block below.
                                                    // LastWaterAdjustResult therefore keeps
                                                    // SlowAddingSO, and the failure is recorded under
                                                    // that type.
                                                    throw new SonoLabAcousticException(_error, AcousticExceptionType.SlowAddingSO);
                                                }
                                                else
                                                {
                                                    _lastAvgWaterLevel = avgWaterLevel;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // With no error and the status still purging, the tick returns early and skips the
                // cleanup, so the timer keeps firing. Every other outcome falls through to stop
                // the fill.
                if (string.IsNullOrEmpty(_error))
                {
                    if (_instrumentStatus.WaterFlowStatus == WaterFlowState.CirculationOrFillPurging)
                        return;
                }
                else
                {
                    // This overwrites the result with the timeout value, then throws as
                    // WaterLevelNotChanging, so the catch block records that failure type.
                    LastWaterAdjustResult = WaterAdjustResult.TimeoutDueToLowChangeInWaterLevel;
                    throw new SonoLabAcousticException(_error) { AcousticControllerException = AcousticExceptionType.WaterLevelNotChanging};
                }
            }
            catch (Exception ex)
            {
                // Every exception closes both valves first, then records a failure: SlowAddingSO
                // for that type, WaterLevelNotChanging for other acoustic exceptions, and
                // UnableToSupplyWater for anything else. The status then becomes
                // RequestedButFailed.
                _logger.Error($"Closing valves to stop filling after water fill error");
                _acoustic220Controller.SupplyValve(false);
                _acoustic220Controller.WasteValve(false);

                if (ex is SonoLabAcousticException ae)
                {
                    switch (ae.AcousticControllerException)
                    {
                        case AcousticExceptionType.SlowAddingSO:
                            _systemFailuresInfo.Add220Error(SystemFailureType.SlowAddingSO, ex.Message);
                            break;
                        default:
                            _systemFailuresInfo.Add220Error(SystemFailureType.WaterLevelNotChanging, ex.Message);
                            break;
                    }
                    _logger.Error($"{ex.Message}, WaterFlowStatus: {_instrumentStatus.WaterFlowStatus}");
                }
                else
                {
                    _systemFailuresInfo.Add220Error(SystemFailureType.UnableToSupplyWater, ex.Message);
                    _logger.Error($"Failed to fill tank: {ex}", ex);
                }
                _instrumentStatus.WaterFlowStatus = WaterFlowState.RequestedButFailed;
            }

            // This cleanup runs for every ending except a fill that is still purging. It stops
            // both stopwatches and the timer, drops the averager so level events stop adding
            // samples, and zeroes the setpoint so a later AdjustLevel call does not count as a
            // repeat.
            _timeSinceWaterAdjustStartedTimer.Stop();
            _timeBetweenSampleCheckTimer.Stop();
            _waterFillMonitor.Stop();

            _averageWaterLevel = null;
            _fillSetpoint = 0.0f;

            RestoreDTRState();
            IsBusy = false;
        }

        /// <summary>
        /// Turns acoustics on only when they were off, after saving the prior value. It is always
        /// paired with RestoreDTRState: Circulate restores in its finally block, while a fill
        /// restores when its monitoring ends or its start fails.
        /// </summary>
        private void EnableDTR()
        {
            _savedDTRState = _acoustic220Controller.AllowAcoustics;
            if (!_savedDTRState)
            {
                _acoustic220Controller.AllowAcoustics = true;
            }
        }

        /// <summary>
        /// Writes only when the value differs from the saved one. Calling this without an earlier
        /// EnableDTR applies whatever value an older call saved.
        /// </summary>
        private void RestoreDTRState()
        {
            if (_acoustic220Controller.AllowAcoustics != _savedDTRState)
            {
                _acoustic220Controller.AllowAcoustics = _savedDTRState;
            }
        }


        /// <summary>
        /// Water shutoff is not supported on this instrument
        /// </summary>
        public void ShutOff() => throw new UnsupportedOperationException("Water Shutoff not supported on this instrument");
 
        /// <summary>
        /// Drain and SetLowWaterPressureParameters throw UnsupportedOperationException, the same as
        /// ShutOff. IsDrained always returns false to match.
        /// </summary>
        public void Drain() => throw new UnsupportedOperationException("Drain not supported on this instrument");
        public void SetLowWaterPressureParameters() => throw new UnsupportedOperationException("SetLowWaterPressureParameters not supported on this instrument");

        #endregion


        /// <summary>
        /// True when the starting level was within the tolerance. In that case the averaged stall
        /// check is skipped for the fill and samples wait for the timeout.
        /// </summary>
        private bool _fillingFromEmpty;
        /// <summary>
        /// A value of 0 means no fill is active. AdjustLevel sets the setpoint, MonitorWaterLevel
        /// compares against it, and the monitor cleanup resets it.
        /// </summary>
        private float _fillSetpoint = 0.0f;
        private bool _abortInProgress = false;
        private float _startingWaterLevel = 0.0f;
        /// <summary>
        /// Measures time since the current fill opened its valves. It drives the stall timeout, the
        /// averaging delay and the sample interval timestamps.
        /// </summary>
        Stopwatch _timeSinceWaterAdjustStartedTimer = new Stopwatch();
        Stopwatch _timeBetweenSampleCheckTimer = new Stopwatch();
        /// <summary>
        /// The elapsed fill time at the last average comparison, in seconds. It is reset to 0 when
        /// the sampling stopwatch first starts.
        /// </summary>
        Double _timeFromLastSampleCheck = 0.0;
        /// <summary>
        /// The baseline average for the SlowAddingSO check. It starts at the starting level and
        /// moves up each time a check passes.
        /// </summary>
        float _lastAvgWaterLevel = 0.0f;
        TimeAveragedFloat _averageWaterLevel = null;
        /// <summary>
        /// Fires MonitorWaterLevel every 1000 ms while running. AdjustLevel starts it, and the
        /// monitor stops it when the fill ends.
        /// </summary>
        ThreadTimer _waterFillMonitor;

    }
}
