/*
 * Drives automatic instrument housekeeping from a repeating timer. Each tick tries, in order,
 * today's Ready or Off schedule setting, a periodic water fill and an automatic drain, and stops
 * at the first one that acts; history disk usage is checked only when none acts. Event
 * subscriptions keep shared state current between ticks: method state pauses or resumes the timer,
 * water-flow changes record fill times and whether the bath was drained, and script and activity
 * events feed the guards. Every instrument step runs through BeginActivity as an automatic
 * activity, and ExitIfInterrupted between steps abandons a sequence once another activity runs or
 * one started here was aborted.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using Taldarix.Scripting.Core;
using Taldarix.SonoLab.MethodManager;
using Prism.Events;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Activity = Taldarix.Common.Activity;

namespace Taldarix.SonoLab.Scheduler
{
    /// <summary>
    /// Responsible for running periodic tasks automatically. This includes applying the Schedule and the Periodic Fill.
    /// </summary>
    public class PeriodicTaskRunner : IPeriodicTaskRunner
    {
        /// <summary>
        /// Messages shown while each operation runs; the same strings are passed to ClearMessage
        /// afterwards, so the show and clear calls use one constant.
        /// </summary>
        const string PERIODICFILL_MESSAGE = "Performing Periodic Fill";
        const string DRAIN_MESSAGE = "Performing Automatic Drain - Water Level is below minimum.";
        const string SCHEDULE_READY_MESSAGE = "Applying Schedule Ready";
        const string SCHEDULE_OFF_MESSAGE = "Applying Schedule Off";
        /// <summary>
        /// Minimum gap of one hour between "is running" log entries in ExecutePeriodicAction, so
        /// frequent ticks log at most once per hour.
        /// </summary>
        static readonly TimeSpan LOG_EXECUTE_ACTION_INTERVAL = new TimeSpan(1, 0, 0);
        /// <summary>
        /// Threshold handed to ExcessiveDurationHelper for the guard checks; IsValidMethod passes
        /// its own larger value of 10 * 1000.
        /// </summary>
        const int EXPECTED_DURATION = 5000;

        readonly Common.Interfaces.ILogger _logger = LoggerManager.GetLogger();

        IEventAggregator _eventAggregator;
        IScheduleRepository _scheduleRepository;
        ICurrentMethodManager _currentMethodManager;
        IInstrument _instrument;
        IInstrumentStatus _instrumentStatus;
        IMessageManager _messageManager;
        ISystemStatusManager _systemStatusManager;
        IStateLock _stateLock;
        IDegasPumpMonitor _degasPumpMonitor;
        IMethodRepository _methodRepository;
        IWaterControlCommands _waterControlCommands;

        /// <summary>
        /// Created only when the constructor passes its configuration checks; its callback is
        /// ExecutePeriodicAction, and Run starts and stops it.
        /// </summary>
        ThreadTimer _periodicTaskTimer;
        /// <summary>
        /// Last water-flow state seen by HandleWaterFlowStateChanged, compared with each new state
        /// to detect the end of a fill or drain.
        /// </summary>
        WaterFlowState _previousWaterFlowState;
        /// <summary>
        /// Time since the last periodic fill attempt. It counts only while periodic fill is enabled
        /// and is restarted after each fill and after each skipped check, and CanApplyPeriodicFill
        /// compares it with the fill interval.
        /// </summary>
        Stopwatch _periodicFillStopwatch;
        /// <summary>
        /// MinValue makes the first tick log at once.
        /// </summary>
        DateTime _lastExecuteActionLogEntry = DateTime.MinValue;
        /// <summary>
        /// Set by ScriptStarting and cleared by ScriptEnded; the guards read it only when the
        /// matching SkipIfScriptIsRunning option is on.
        /// </summary>
        bool _scriptIsRunning;
        /// <summary>
        /// Blocks a second auto-drain in a row. It is set when a drain runs here or when the flow
        /// goes from Draining to Off or Unknown, and it is cleared by HandleWaterFlowStateChanged.
        /// </summary>
        bool _bathWasDrained = false;

        /// <summary>
        /// Activity most recently started by BeginActivity; together with _activityWasAborted it
        /// lets ExitIfInterrupted tell whether one of this runner's own steps was aborted.
        /// </summary>
        Activity _activity;
        /// <summary>
        /// Set by any Aborted activity event, and reset at the start of each tick and of each
        /// BeginActivity.
        /// </summary>
        bool _activityWasAborted;

        /// <summary>
        /// Per-tick snapshot filled by UpdateCachedScheduleInfo, so that a tick reads the schedule
        /// and the fill interval from the repository once.
        /// </summary>
        CachedScheduleInfo _cachedScheduleInfo = new CachedScheduleInfo();


        /// <summary>
        /// Stores the dependencies, then returns before creating the stopwatch, the timer or any
        /// subscription when the instrument is standalone, the runner is disabled, or the schedule
        /// is unsupported on a temperature-only water scheme.
        /// </summary>
        public PeriodicTaskRunner(
            IEventAggregator eventAggregator, IScheduleRepository scheduleRepository, ICurrentMethodManager currentMethodManager,
            IInstrument instrument, IInstrumentStatus instrumentStatus, IMessageManager messageManager, ISystemStatusManager systemStatusManager,
            IStateLock stateLock, IDegasPumpMonitor degasPumpMonitor, IMethodRepository methodRepository, IWaterControlCommands waterControlCommands
            )
        {
            _eventAggregator = eventAggregator;
            _scheduleRepository = scheduleRepository;
            _currentMethodManager = currentMethodManager;
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;
            _messageManager = messageManager;
            _systemStatusManager = systemStatusManager;
            _stateLock = stateLock;
            _degasPumpMonitor = degasPumpMonitor;
            _methodRepository = methodRepository;
            _waterControlCommands = waterControlCommands;

            if (InstrumentConfiguration.Taldarix_ManField_Standalone)
                return;

            if (!InstrumentConfiguration.PeriodicTaskRunner_IsEnabled)
                return;
            if (!InstrumentConfiguration.Schedule_IsSupported && InstrumentConfiguration.Instrument.GetWaterControlScheme() == WaterControlScheme.TemperatureOnly)
                return;

            // The stopwatch starts counting here only if periodic fill is already enabled;
            // otherwise HandlePeriodicFillIsEnabledChanged starts it later.
            _periodicFillStopwatch = new Stopwatch();
            if (_scheduleRepository.PeriodicFillIsEnabled)
                _periodicFillStopwatch.Start();

            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
            _eventAggregator.GetEvent<StatusWaterFlowStateChanged>().Subscribe(HandleWaterFlowStateChanged);
            _eventAggregator.GetEvent<PeriodicFillIsEnabledChanged>().Subscribe(HandlePeriodicFillIsEnabledChanged);

            _eventAggregator.GetEvent<ScriptStarting>().Subscribe(_ => _scriptIsRunning = true);
            _eventAggregator.GetEvent<ScriptEnded>().Subscribe(_ => _scriptIsRunning = false);

            _eventAggregator.GetEvent<ActivityStateChanged>().Subscribe(HandleActivityStateChanged);

            // Both the first due time and the repeat period use the configured runner period.
            _periodicTaskTimer = new ThreadTimer(ExecutePeriodicAction, InstrumentConfiguration.PeriodicTaskRunner_Period, InstrumentConfiguration.PeriodicTaskRunner_Period, "Periodic Task Runner");
        }


        /// <summary>
        /// Starts or stops the tick timer; does nothing when the runner is disabled or the
        /// instrument is standalone.
        /// </summary>
        public void Run(bool run)
        {
            if (!InstrumentConfiguration.PeriodicTaskRunner_IsEnabled)
                return;
            if (InstrumentConfiguration.Taldarix_ManField_Standalone)
                return;

            if (run)
            {
                _periodicTaskTimer.Start();
            }
            else
            {
                _periodicTaskTimer.Stop();
            }
        }

        /// <summary>
        /// Pauses the timer while a method executes and resumes it once the method state is no
        /// longer executing.
        /// </summary>
        void HandleMethodStateChanged(MethodState methodState)
        {
            if (!InstrumentConfiguration.PeriodicTaskRunner_IsEnabled)
                return;
            Run(!methodState.IsExecuting());
        }
        /// <summary>
        /// Worked trace: Draining then Off sets _bathWasDrained; Off then Filling keeps it, because
        /// the new state is Filling; Filling then Off or Circulating clears it, because the
        /// previous state was not Draining and the new one is neither Filling nor Draining.
        /// </summary>
        void HandleWaterFlowStateChanged(WaterFlowState waterFlowState)
        {
            // restart the 24h timer after an end of fill operation
            if (_previousWaterFlowState.IsAdjustingLevel())
            {
                // Any transition whose previous state was adjusting the level stamps the time that
                // CanApplyPeriodicFill measures its "too soon" check from.
                _scheduleRepository.LastWaterLevelChangeDateTime = DateTime.Now;
                _messageManager.ClearMessage(PERIODICFILL_MESSAGE);
            }

            // if we are filling from a drained bath, consider it to be drained until we arrive above min water level
            if ((waterFlowState == WaterFlowState.Off || waterFlowState == WaterFlowState.Unknown) && _previousWaterFlowState == WaterFlowState.Draining)
            {
                _bathWasDrained = true;
            }
            if (_previousWaterFlowState != WaterFlowState.Draining
                && waterFlowState != WaterFlowState.Filling
                && waterFlowState != WaterFlowState.Draining)
            {
                _bathWasDrained = false;
            }
            // Stored last so that both checks above compare against the state from before this
            // event.
            _previousWaterFlowState = waterFlowState;
        }
        void UpdateCachedScheduleInfo()
        {
            _cachedScheduleInfo.PeriodicFillInterval = _scheduleRepository.PeriodicFillInterval;
            _cachedScheduleInfo.Schedule = _scheduleRepository.Schedule;
        }
        /// <summary>
        /// Skips the whole tick while any activity runs. It then resets the abort flag so an abort
        /// from an earlier tick cannot stop this one, refreshes the cache, and tries schedule,
        /// periodic fill and auto-drain in that order; a true result means that step acted, and the
        /// rest wait for a later tick.
        /// </summary>
        void ExecutePeriodicAction()
        {
            if (CurrentActivityManager.IsActivityRunning())
            {
                _logger.Info("Skipping ExecutePeriodicAction: an activity is running");
                return;
            }
            _activityWasAborted = false;
            if (DateTime.Now - _lastExecuteActionLogEntry > LOG_EXECUTE_ACTION_INTERVAL)
            {
                _logger.Info("PeriodicTaskRunner is running");
                _lastExecuteActionLogEntry = DateTime.Now;
            }
            UpdateCachedScheduleInfo();

            if (TryApplySchedule())
                return;

            if (TryApplyPeriodicFill())
                return;

            if (TryApplyAutoDrain())
                return;

            // warning that history file is taking up too much disk space
            History.HistoryFolderDiskUsage.WarnAboutHistoryFolderDiskUsage();
        }

        /// <summary>
        /// Returns false without acting when schedules are unsupported or disabled; the setting for
        /// today's weekday comes from the cached schedule.
        /// </summary>
        bool TryApplySchedule()
        {
            if (!InstrumentConfiguration.Schedule_IsSupported || !_scheduleRepository.ScheduleIsEnabled)
                return false;

            var schedule = _cachedScheduleInfo.Schedule;
            var scheduleSetting = schedule.GetCurrentScheduleSetting();

            return TryApplyScheduleSetting(scheduleSetting);
        }
        /// <summary>
        /// Ready is checked before Off. LastScheduleReadyDateTime is stamped in both branches, so
        /// Ready is attempted at most once per day. When Ready runs, its result is returned and Off
        /// waits for a later tick.
        /// </summary>
        bool TryApplyScheduleSetting(ScheduleSetting scheduleSetting)
        {
            if (CanApplyScheduleReady(scheduleSetting))
            {
                var now = DateTime.Now;
                // Compares whole minutes. With ReadyTime 07:00 (420 minutes), 07:00:45 floors to
                // 420 and still applies, while 07:01:00 gives 421 and skips Ready for the day.
                if (Math.Floor(now.TimeOfDay.TotalMinutes) > scheduleSetting.ReadyTime.TotalMinutes)
                {
                    _logger.Info("Skipping Schedule Ready setting for today - Ready time has passed");
                    _scheduleRepository.LastScheduleReadyDateTime = now; // prevent checking Ready time every second since it just passed
                }
                else
                {
                    _scheduleRepository.LastScheduleReadyDateTime = now;
                    return ApplyReadyScheduleSetting(scheduleSetting);
                }
            }

            // Off is stamped as done for today before the method and motion checks, so a day on
            // which a method runs or the instrument moves at Off time is skipped rather than
            // retried.
            if (CanApplyScheduleOff(scheduleSetting))
            {
                _scheduleRepository.LastScheduleOffDateTime = DateTime.Now;
                if (_instrumentStatus.CurrentMethodState.IsExecuting())
                {
                    _logger.Info("Skipping Off schedule setting for today - method is running");
                }
                else if (_instrumentStatus.InMotion)
                {
                    _logger.Info("Skipping Off schedule setting for today - instrument is in motion");
                }
                else
                {
                    ApplyOffScheduleSetting();
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// The Ready window opens at the get-ready time, earlier than ReadyTime by the configured
        /// waits, and closes at OffTime when Off is enabled. It also requires that Ready has not
        /// been applied today, that there is no error in the homed status (when homing on Ready) or
        /// otherwise in the overall status, and that no method, motion, configured script or
        /// activity is running.
        /// </summary>
        bool CanApplyScheduleReady(ScheduleSetting scheduleSetting)
        {
            return ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                var now = DateTime.Now;
                var getReadyTime = ComputeGetReadyTime(scheduleSetting);
                var scriptIsRunning = InstrumentConfiguration.Schedule_SkipIfScriptIsRunning && _scriptIsRunning;
                return scheduleSetting.ReadyEnabled
                    && !scheduleSetting.ReadyAndOffTimesAreInvalid
                    && now.TimeOfDay >= getReadyTime
                    && now.Date != _scheduleRepository.LastScheduleReadyDateTime.Date
                    && (!scheduleSetting.OffEnabled || now.TimeOfDay < scheduleSetting.OffTime)
                    && (InstrumentConfiguration.Schedule_HomeUponReady ? _systemStatusManager.ComputeInstrumentStatus(SystemStatusManager.StatusType.Homed) != OkWarningError.Error : _systemStatusManager.InstrumentStatus != OkWarningError.Error)
                    && !_instrumentStatus.CurrentMethodState.IsExecuting()
                    && !_instrumentStatus.InMotion
                    && !scriptIsRunning
                    && !CurrentActivityManager.IsActivityRunning();

            }, "PeriodicTaskRunner.CanApplyScheduleReady", _logger, EXPECTED_DURATION);
        }
        /// <summary>
        /// Off fires once per day at or after OffTime with no end to its window; errors, method and
        /// motion are not checked here, and TryApplyScheduleSetting checks method and motion
        /// afterwards.
        /// </summary>
        bool CanApplyScheduleOff(ScheduleSetting scheduleSetting)
        {
            return ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                var now = DateTime.Now;
                var scriptIsRunning = InstrumentConfiguration.Schedule_SkipIfScriptIsRunning && _scriptIsRunning;

                return scheduleSetting.OffEnabled
                    && !scheduleSetting.ReadyAndOffTimesAreInvalid
                    && now.TimeOfDay >= scheduleSetting.OffTime
                    && now.Date != _scheduleRepository.LastScheduleOffDateTime.Date
                    && !scriptIsRunning
                    && !CurrentActivityManager.IsActivityRunning();

            }, "PeriodicTaskRunner.CanApplyScheduleOff", _logger, EXPECTED_DURATION);
        }

        /// <summary>
        /// Example: ReadyTime 07:00 with water-level, degas and temperature waits of 10, 5 and 15
        /// minutes gives 06:30, so preparation starts early enough to finish by 07:00.
        /// </summary>
        TimeSpan ComputeGetReadyTime(ScheduleSetting scheduleSetting)
        {
            return scheduleSetting.ReadyTime
                - InstrumentConfiguration.Schedule_WaterLevelWaitTime
                - InstrumentConfiguration.Schedule_DegasWaitTime
                - InstrumentConfiguration.Schedule_TemperatureWaitTime;
        }

        /// <summary>
        /// Null or empty names are invalid; otherwise validity comes from the result of loading the
        /// method from the repository, and the loaded method itself is discarded.
        /// </summary>
        bool IsValidMethod(string methodName)
        {
            return ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                if (string.IsNullOrEmpty(methodName))
                    return false;
                var validationResult = _methodRepository.GetMethod(methodName, out var _, false);
                if (validationResult.IsValid())
                    return true;
                return false;
            }, "PeriodicTaskRunner.IsValidMethod", _logger, 10 * 1000);
        }

        /// <summary>
        /// Runs Ready as separate automatic activities: optional homing, method selection, minimum
        /// water level with a wait, water control preparation, a polled degas wait, then
        /// temperature control. An interruption between steps returns false, but the finally blocks
        /// still enable periodic fill if the setting asks and clear the message. An invalid method
        /// returns before the try, so neither of these happens.
        /// </summary>
        bool ApplyReadyScheduleSetting(ScheduleSetting scheduleSetting)
        {
            if (!IsValidMethod(scheduleSetting.MethodName))
            {
                _logger.Warn("Cannot apply Schedule Ready setting, method is invalid");
                return false;
            }
            try
            {
                const string actionName = "Schedule Ready";
                _logger.Info($"Applying Schedule Ready setting - water level={_instrumentStatus.CurrentWaterLevel}, water temperature={_instrumentStatus.CurrentWaterTemp}");
                _messageManager.ShowMessage(SCHEDULE_READY_MESSAGE);

                if (InstrumentConfiguration.Schedule_HomeUponReady)
                {
                    BeginActivity(ActivityType.ScheduleReady, () =>
                    {
                        _logger.Info("Applying Schedule Ready setting: homing the instrument");
                        _instrument.EstablishHome(true);
                    });
                }

                if (ExitIfInterrupted(actionName))
                    return false;

                // periodic tasks are a form of automatic execution, not at the user's behest
                BeginActivity(ActivityType.ScheduleReady, () =>
                {
                    _logger.Info($"Applying Schedule Ready setting: setting method to {scheduleSetting.MethodName}");
                    _currentMethodManager.SetCurrentMethodName(scheduleSetting.MethodName, ActionSource.Schedule);
                });

                if (ExitIfInterrupted(actionName))
                    return false;

                BeginActivity(ActivityType.ScheduleReady, () =>
                {
                    _logger.Info("Applying Schedule Ready setting: SetMinimumWaterLevel");
                    _instrument.SetMinimumWaterLevel(_currentMethodManager.CurrentHolder, true);
                    _instrument.WaitForWaterAdjustmentToComplete(null, true);
                });

                if (ExitIfInterrupted(actionName))
                    return false;

                BeginActivity(ActivityType.ScheduleReady, () =>
                {
                    _logger.Info("Applying Schedule Ready setting: PrepareWaterControl");
                    _instrument.PrepareWaterControl(controlTemperature: true);
                });

                if (ExitIfInterrupted(actionName))
                    return false;

                // wait for water to reach Ready state
                _logger.Info($"Applying Schedule Ready setting: Waiting for Degas Ready {InstrumentConfiguration.Schedule_DegasWaitTime.Minutes}:{InstrumentConfiguration.Schedule_DegasWaitTime.Seconds}");
                // Polled once a second, so an interruption ends the wait within about a second;
                // after the break, the next check returns false.
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                while (stopwatch.Elapsed < InstrumentConfiguration.Schedule_DegasWaitTime)
                {
                    if (ExitIfInterrupted(actionName))
                        break;
                    Thread.Sleep(1000);
                }

                if (ExitIfInterrupted(actionName))
                    return false;

                BeginActivity(ActivityType.ScheduleReady, () =>
                {
                    _logger.Info("Applying Schedule Ready setting: turning on temperature control");
                    _instrument.TemperatureControlOn = true;
                });
            }
            finally
            {
                // The nested finally keeps the Ready message cleared even if enabling periodic
                // fill throws.
                try
                {
                    if (scheduleSetting.EnablePeriodicFill)
                    {
                        _logger.Info("Applying Schedule Ready setting: enabling periodic fill");
                        _scheduleRepository.PeriodicFillIsEnabled = true;
                        // Restarting makes the first fill wait a full interval from now.
                        _periodicFillStopwatch.Restart();
                    }
                }
                finally
                {
                    _messageManager.ClearMessage(SCHEDULE_READY_MESSAGE);
                }
            }
            _logger.Info($"Done applying Schedule Ready setting - Water level={_instrumentStatus.CurrentWaterLevel}, water temperature={_instrumentStatus.CurrentWaterTemp}");
            return true;
        }
        /// <summary>
        /// Clears the current method, turns off temperature control, disables periodic fill and, if
        /// configured, moves to the Service position. Periodic fill is disabled only when the first
        /// interruption check passes; the message is cleared on every path.
        /// </summary>
        void ApplyOffScheduleSetting()
        {
            try
            {
                const string actionName = "Schedule Off";
                _logger.Info("Applying Off schedule setting");
                _messageManager.ShowMessage(SCHEDULE_OFF_MESSAGE);

                BeginActivity(ActivityType.ScheduleOff, () =>
                {
                    _currentMethodManager.SetCurrentMethodName(null, ActionSource.Schedule);
                });

                if (ExitIfInterrupted(actionName))
                    return;

                BeginActivity(ActivityType.ScheduleOff, () =>
                {
                    _instrument.TemperatureControlOn = false;
                });

                _scheduleRepository.PeriodicFillIsEnabled = false;

                if (ExitIfInterrupted(actionName))
                    return;

                if (InstrumentConfiguration.Schedule_MoveToServiceUponOff)
                {
                    BeginActivity(ActivityType.ScheduleOff, () =>
                    {
                        _instrument.ExecuteMotion(() => _instrument.MoveTo(InstrumentLocation.Service, "<none>"));
                    });
                }
            }
            finally
            {
                _messageManager.ClearMessage(SCHEDULE_OFF_MESSAGE);
            }
            _logger.Info("Done applying Off schedule setting ");
        }

        /// <summary>
        /// Exceptions are logged and turned into false, so the tick can go on to the auto-drain
        /// check; a user-terminated motion is logged as info rather than as a warning.
        /// </summary>
        bool TryApplyPeriodicFill()
        {
            if (!InstrumentConfiguration.Water_AutoFillIsSupported)
                return false;

            if (!_scheduleRepository.PeriodicFillIsEnabled)
                return false;

            try
            {
                if (CanApplyPeriodicFill())
                {
                    return ApplyPeriodicFill();
                }
            }
            catch (SonoLabMotionException ex) when (ex.MotionControllerError == MotionErrorType.UserTerminated)
            {
                _logger.Info("Periodic Fill: motion was user terminated");
            }
            catch (Exception exc)
            {
                _logger.Warn("Exception during periodic fill", exc);
            }
            // Reached after a skipped check or a caught exception, so a message left shown by a
            // failed fill is removed.
            _messageManager.ClearMessage(PERIODICFILL_MESSAGE);
            return false;
        }
        /// <summary>
        /// Returns true even when interrupted part way, so the tick ends without trying auto-drain.
        /// The position is copied before any motion so it can be restored when
        /// Water_PeriodicFillRestorePosition is set.
        /// </summary>
        bool ApplyPeriodicFill()
        {
            try
            {
                const string actionName = "Periodic Fill";
                // so that we can optionally return the instrument there after the fill operation is completed
                var restorePosition = _instrumentStatus.Position.Copy();

                _logger.Info(PERIODICFILL_MESSAGE);
                _messageManager.ShowMessage(PERIODICFILL_MESSAGE);

                if (ExitIfInterrupted(actionName))
                    return true; ;

                _logger.Info("Periodic Fill: WaterControlCommands.AdjustWaterLevel");
                // Called directly rather than through BeginActivity, with ActivityOrigin.Automatic
                // passed in.
                _waterControlCommands.AdjustWaterLevel(ActivityOrigin.Automatic, _currentMethodManager.CurrentHolder);

                if (ExitIfInterrupted(actionName))
                    return true;

                // turn degas and/or water temp control on accordingly
                // (may ignore degas) because degas won't have had time to ready before continuing action
                BeginActivity(ActivityType.PeriodicFill, () =>
                {
                    _logger.Info("Periodic Fill: PrepareWaterControl");
                    _instrument.PrepareWaterControl(controlTemperature: true);
                });

                if (ExitIfInterrupted(actionName))
                    return true;

                if (InstrumentConfiguration.Water_PeriodicFillRestorePosition)
                {
                    if (ExitIfInterrupted(actionName))
                        return true;

                    BeginActivity(ActivityType.PeriodicFill, () =>
                    {
                        _logger.Info($"Periodic Fill: Restoring previous position before Periodic Fill [{restorePosition}]");
                        _instrument.MoveAbsolute(restorePosition, false, true);
                        _instrument.WaitTillNotMoving("<none>");
                    });
                }

                _logger.Info("Periodic Fill completed");
            }
            finally
            {
                _messageManager.ClearMessage(PERIODICFILL_MESSAGE);
                // Restarted after every fill, finished or not, so the next attempt waits another
                // full interval; skipped if periodic fill was disabled in the meantime.
                if (_scheduleRepository.PeriodicFillIsEnabled)
                    _periodicFillStopwatch.Restart();
            }
            return true;
        }
        /// <summary>
        /// Reset stops and zeroes the stopwatch so that a disabled fill gains no elapsed time;
        /// Restart zeroes it and starts counting again.
        /// </summary>
        void HandlePeriodicFillIsEnabledChanged(bool periodicFillIsEnabled)
        {
            if (periodicFillIsEnabled)
            {
                _periodicFillStopwatch.Restart();
            }
            else
            {
                _periodicFillStopwatch.Reset();
            }
        }
        /// <summary>
        /// The cheap stopwatch check runs first, outside the lock. Inside the state lock every
        /// condition is computed so that a skip logs all failing reasons together. A skip restarts
        /// the stopwatch: with a one-hour interval, a check skipped at one hour is retried at two
        /// hours, not on the next tick. The method checks apply only with a fixed transducer.
        /// </summary>
        bool CanApplyPeriodicFill()
        {
            if (_periodicFillStopwatch.Elapsed < _cachedScheduleInfo.PeriodicFillInterval)
                return false;

            return ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                var result = false;
                // check state within a lock to prevent race conditions due to state changes on other threads
                _stateLock.ExecuteLocked("PeriodicTaskRunner.CanApplyPeriodicFill", () =>
                {
                    var methodIsSelected = !InstrumentConfiguration.Instrument_FixedTransducer || _currentMethodManager.CurrentMethod != null;
                    var methodIsValid = !InstrumentConfiguration.Instrument_FixedTransducer || IsValidMethod(_currentMethodManager.CurrentMethodName);
                    var methodIsntExecuting = _instrumentStatus.CurrentMethodState.IsntExecuting();
                    var instrumentIsStationary = !_instrumentStatus.InMotion;
                    var waterLevelIsNotBeingAdjusted = !_instrumentStatus.WaterFlowStatus.IsAdjustingLevel();
                    var bathIsNotDrained = !_instrument.IsDrained();
                    var waterFillIsRequired = _instrument.IsFillRequired;
                    // Measured from the end of the last level adjustment recorded by
                    // HandleWaterFlowStateChanged, using the repository's current interval rather
                    // than the cached one.
                    var timeSinceLastWaterFillIsEnough = DateTime.Now - _scheduleRepository.LastWaterLevelChangeDateTime >= _scheduleRepository.PeriodicFillInterval;
                    var instrumentIsntInErrorState = _systemStatusManager.InstrumentStatus != OkWarningError.Error;
                    var transducerIsInBath = !InstrumentConfiguration.Instrument_FixedTransducer || !_degasPumpMonitor.IsDegasPumpOutOfBath();
                    // True means a transducer move would be required from this position, which
                    // blocks the fill.
                    var atAnyTransferPosition = InstrumentHelpers.IsTransducerMoveRequired(_instrumentStatus.Position);
                    var skipIfScriptIsRunning = InstrumentConfiguration.PeriodicFill_SkipIfScriptIsRunning && _scriptIsRunning;
                    var activityIsRunning = CurrentActivityManager.IsActivityRunning();
                    if (methodIsSelected
                        && methodIsValid
                        && methodIsntExecuting
                        && instrumentIsStationary
                        && waterLevelIsNotBeingAdjusted
                        && bathIsNotDrained
                        && waterFillIsRequired
                        && timeSinceLastWaterFillIsEnough
                        && instrumentIsntInErrorState
                        && transducerIsInBath
                        && !atAnyTransferPosition
                        && !skipIfScriptIsRunning
                        && !activityIsRunning)
                    {
                        result = true;
                    }
                    else
                    {
                        var sb = new StringBuilder("Periodic Fill was skipped: ");
                        if (!methodIsSelected) sb.Append("No method is selected. ");
                        if (!methodIsValid) sb.Append("The loaded method is not valid. ");
                        if (!methodIsntExecuting) sb.Append("A method is executing. ");
                        if (!instrumentIsStationary) sb.Append("The instrument is in motion. ");
                        if (!waterLevelIsNotBeingAdjusted) sb.Append("A water level operation is in progress. ");
                        if (!bathIsNotDrained) sb.Append("The bath is drained. ");
                        if (!waterFillIsRequired) sb.Append("No water fill is required. ");
                        if (!timeSinceLastWaterFillIsEnough) sb.Append("Too soon after the last water level operation. ");
                        if (!instrumentIsntInErrorState) sb.Append("Instrument is in error state. ");
                        if (!transducerIsInBath) sb.Append("Transducer is out of the bath. ");
                        if (atAnyTransferPosition) sb.Append("Instrument is at Service position. ");
                        if (skipIfScriptIsRunning) sb.Append("A script is running. ");
                        if (activityIsRunning) sb.Append("An activity is running. ");
                        _logger.Info(sb.ToString());
                        _periodicFillStopwatch.Restart();
                    }
                }, false);
                return result;
            }, "PeriodicTaskRunner.CanApplyPeriodicFill", _logger, EXPECTED_DURATION);
        }

        /// <summary>
        /// Drains only when the water scheme supports draining and Water_DrainIfWaterLevelTooLow is
        /// set. A drain sets _bathWasDrained so the next low reading does not drain again;
        /// exceptions are logged and give false, and the message is cleared on every path.
        /// </summary>
        bool TryApplyAutoDrain()
        {
            if (!InstrumentConfiguration.Instrument.GetWaterControlScheme().IsDrainSupported())
                return false;
            if (!InstrumentConfiguration.Water_DrainIfWaterLevelTooLow)
                return false;

            var result = false;
            try
            {
                if (CanStartAutoDrain())
                {
                    result = true;
                    _logger.Info(DRAIN_MESSAGE);
                    _messageManager.ShowMessage(DRAIN_MESSAGE);

                    BeginActivity(ActivityType.AutoDrain, () =>
                    {
                        _instrument.DrainBath();
                        _bathWasDrained = true;
                    });
                }
            }
            catch (Exception exc)
            {
                _logger.Error("Error while trying to Drain bath", exc);
                result = false;
            }
            finally
            {
                _messageManager.ClearMessage(DRAIN_MESSAGE);
            }
            return result;
        }

        /// <summary>
        /// Requires auto-fill support with periodic fill disabled, no motion, flow Off or
        /// Circulating, a level below Water_LevelMin, no drain already recorded, no instrument
        /// error, a waste reservoir that is not full where reservoirs are supported, and no running
        /// activity. The checks run under the state lock, and the result leaves the lambdas through
        /// a captured local.
        /// </summary>
        bool CanStartAutoDrain()
        {
            var result = false;
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                // use state-lock to avoid race conditions because the checks below are time-sensitive
                _stateLock.ExecuteLocked("PeriodicTaskRunner.CanStartDrain", () =>
                {
                    if (InstrumentConfiguration.Water_AutoFillIsSupported
                        && !_scheduleRepository.PeriodicFillIsEnabled
                        && !_instrumentStatus.InMotion
                        && (_instrumentStatus.WaterFlowStatus == WaterFlowState.Off || _instrumentStatus.WaterFlowStatus == WaterFlowState.Circulating) // don't drain if we are filling or draining
                        && _instrumentStatus.CurrentWaterLevel < InstrumentConfiguration.Water_LevelMin
                        && !_bathWasDrained // don't drain twice in a row
                        && _systemStatusManager.InstrumentStatus != OkWarningError.Error
                        && (!InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported()
                            || !_instrumentStatus.WasteReservoirFull)
                        && !CurrentActivityManager.IsActivityRunning())
                    {
                        result = true;
                    }
                }, false);
            }, "PeriodicTaskRunner.CanStartDrain", _logger, EXPECTED_DURATION);
            return result;
        }

        /// <summary>
        /// Wraps an action as an automatic activity. Before the action runs, it clears the abort
        /// flag, records the new current activity so ExitIfInterrupted can match a later abort to
        /// it, and latches the present light-curtain state.
        /// </summary>
        void BeginActivity(ActivityType activityType, Action action)
        {
            CurrentActivityManager.BeginActivity(activityType, ActivityOrigin.Automatic, () =>
            {
                _activityWasAborted = false;
                _activity = CurrentActivityManager.CurrentActivity;
                _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
                action.Invoke();
            }
            );
        }
        /// <summary>
        /// True when any activity is running, or when the last activity started here was aborted
        /// and is still the current one; false lets the sequence continue.
        /// </summary>
        bool ExitIfInterrupted(string label)
        {
            if (CurrentActivityManager.IsActivityRunning())
            {
                _logger.Info($"Stopping {label}: an activity was running");
                return true;
            }
            if (_activityWasAborted && CurrentActivityManager.CurrentActivity == _activity)
            {
                _logger.Info($"Stopping {label}: a previous activity was aborted");
                return true;
            }

            return false;
        }
        /// <summary>
        /// Any Aborted state sets the flag; ExitIfInterrupted decides whether it concerns an
        /// activity started here.
        /// </summary>
        void HandleActivityStateChanged(ActivityState state)
        {
            if (state == ActivityState.Aborted)
            {
                _activityWasAborted = true;
            }
        }

        /// <summary>
        /// Values copied at the start of each tick.
        /// </summary>
        class CachedScheduleInfo
        {
            public TimeSpan PeriodicFillInterval { get; set; }
            public Schedule Schedule { get; set; }
        }

    }
}
