/*
 * Estimates and publishes the time left in a running method. A StepTimeCalculator built for the
 * current method gives the total. Method-state and niblet begin and end events then lower a
 * baseline, _remainingRunTimeExcludingCurrentAction, by each action's estimate. While an action
 * runs, a stopwatch and a 900 ms timer publish the baseline minus the elapsed time, capped at that
 * action's estimate. Every value goes through PublishRemainingRunTime, which clamps at zero and
 * raises MethodRemainingRunTimeChanged only on change. Nothing happens until Enable subscribes the
 * handlers, and Disable removes them.
 */
using System;
using System.Diagnostics;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Events;
using ILogger = Taldarix.Common.Interfaces.ILogger;
using Timer = System.Threading.Timer;
using Events = Taldarix.Common.Events;

namespace Taldarix.SonoLab.MethodManager
{
    public class RemainingRunTimeManager : IRemainingRunTimeManager
    {
        /// <summary>
        /// Due time and period of the countdown timer, in milliseconds.
        /// </summary>
        private const int TIMER_PERIOD = 900;

        /// <summary>
        /// Guards the published value and the timer and stopwatch state shared between event
        /// handlers and the thread-pool timer callback. Monitor locks are re-entrant, so nested use
        /// under this lock does not deadlock.
        /// </summary>
        private readonly object _lockObject = new object();

        private readonly IEventAggregator _eventAggregator;

        private StepTimeCalculator _stepTimeCalculator;
        private readonly IMethodRunner _methodRunner;
        private readonly IInstrumentStatus _instrumentStatus;

        /// <summary>
        /// Total estimate recalculated at Starting and at the first Running, less any fixed
        /// estimates already counted down.
        /// </summary>
        private long _currentMethodRunTime;
        /// <summary>
        /// Remaining time at the start of the current action; the timer counts down from it and end
        /// events lower it by the action's estimate.
        /// </summary>
        private long _remainingRunTimeExcludingCurrentAction;
        /// <summary>
        /// Estimate for the action now in progress; it caps how far the timer can count below the
        /// baseline.
        /// </summary>
        private long _currentActionRunTime;
        private readonly Stopwatch _countdownStopwatch;

        private Timer _timer;
        private bool _timerIsRunning;

        /// <summary>
        /// Set only when a pause or wait stopped a running countdown, so Running restarts the
        /// countdown only in that case.
        /// </summary>
        private bool _isPausedOrWaiting;

        /// <summary>
        /// Guards the recalculation so it happens on the first Running after Starting, not after
        /// every resume.
        /// </summary>
        private bool _methodIsRunning;

        private IMethod _method;
        private IHolder _holder;

        /// <summary>
        /// End coordinate of the last scan or motion, used as the start of the next move; null
        /// after a MethodNiblet.
        /// </summary>
        private Coordinate _previousCoord;
        private long _moveTime;

        /// <summary>
        /// Make sure the RFID and move-to-start estimates are each subtracted at most once per run.
        /// </summary>
        private bool _rfidScanned;
        private bool _movedToStartPosition;

        private MethodState _previousMethodState = MethodState.Unknown;

        /// <summary>
        /// Sum of the RFID and move-to-start estimates since Starting. They are removed from the
        /// recalculated total at the first Running so they are not counted twice.
        /// </summary>
        private long _constantTimeDeducted;

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        public long RemainingRunTime
        {
            get
            {
                lock (_lockObject)
                {
                    return _remainingRunTime;
                }
            }
            private set
            {
                lock (_lockObject)
                {
                    _remainingRunTime = value;
                }
            }
        }

        private long _remainingRunTime;

        public RemainingRunTimeManager(IEventAggregator eventAggregator, IMethodRunner methodRunner, IInstrumentStatus instrumentStatus)
        {
            _eventAggregator = eventAggregator;
            _methodRunner = methodRunner;
            _instrumentStatus = instrumentStatus;

            // Created disabled; StartCountdown arms it and StopCountdown disarms it.
            _timer = new Timer(TimerCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _countdownStopwatch = new Stopwatch();
        }

        public void Enable()
        {
            // The second argument keeps strong references to the handlers, so they stay subscribed
            // until Disable is called.
            _eventAggregator.GetEvent<Events.MethodCurrentMethodChanged>()
                .Subscribe(HandleCurrentMethodChanged, true);
            _eventAggregator.GetEvent<Events.MethodStateChanged>()
                .Subscribe(HandleMethodStateChanged, true);
            _eventAggregator.GetEvent<Events.MethodBeginNiblet>()
                .Subscribe(HandleBeginNiblet, true);
            _eventAggregator.GetEvent<Events.MethodEndNiblet>()
                .Subscribe(HandleEndNiblet, true);
        }

        public void Disable()
        {
            _eventAggregator.GetEvent<Events.MethodCurrentMethodChanged>()
                .Unsubscribe(HandleCurrentMethodChanged);
            _eventAggregator.GetEvent<Events.MethodStateChanged>()
                .Unsubscribe(HandleMethodStateChanged);
            _eventAggregator.GetEvent<Events.MethodBeginNiblet>()
                .Unsubscribe(HandleBeginNiblet);
            _eventAggregator.GetEvent<Events.MethodEndNiblet>()
                .Unsubscribe(HandleEndNiblet);
        }

        private void HandleCurrentMethodChanged(IMethod method)
        {
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                ExceptionHandler.ExecuteAndLogException(() =>
                {
                    // The holder is kept for coordinate calculations in HandleBeginNiblet; it is
                    // null when the method is null.
                    _method = method;
                    _holder = _method?.Holder;
                    _stepTimeCalculator = new StepTimeCalculator(method);
                    _currentMethodRunTime = _stepTimeCalculator.CalculateTotalRunTime();

                    // Stopping and resetting before publishing the new total keeps a countdown
                    // from an earlier method from overwriting it.
                    ResetCountdown();
                    SetRemainingRunTime(_currentMethodRunTime);

                }, _logger, null, LogAction.Error, false);
            }, "RemainingRuntimeManager.HandleCurrentMethodChanged", _logger);
        }

        private void HandleMethodStateChanged(MethodState methodState)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // Take the RFID estimate away if the RFID scan has completed
                if (_previousMethodState == MethodState.RFIDScanning && !_rfidScanned)
                {
                    _rfidScanned = true;

                    // Measured time for RFID may be longer than estimate. Reset countdown to use a new timer.
                    StopCountdown();
                    _countdownStopwatch.Reset();

                    SetRemainingRunTime(_remainingRunTimeExcludingCurrentAction - _currentActionRunTime);
                }
                // Take the MoveToStart estimate away if the MoveToStart scan has completed
                else if (_previousMethodState == MethodState.MovingToFirstPosition && !_movedToStartPosition)
                {
                    _movedToStartPosition = true;

                    // Measured time for MoveToStart may be longer than estimate. Reset countdown to use a new timer.
                    StopCountdown();
                    _countdownStopwatch.Reset();

                    SetRemainingRunTime(_remainingRunTimeExcludingCurrentAction - _currentActionRunTime);
                }

                //// Method began
                if (methodState == MethodState.Starting)
                {
                    _rfidScanned = false;
                    _movedToStartPosition = false;
                    _isPausedOrWaiting = false;
                    _methodIsRunning = false;
                    _constantTimeDeducted = 0;

                    // Position restrictions come from the runner so that the total reflects which
                    // sample positions will actually run.
                    _stepTimeCalculator.PositionRestrictions = _methodRunner.PositionRestrictions;

                    _currentMethodRunTime = _stepTimeCalculator.CalculateTotalRunTime();
                    SetRemainingRunTime(_currentMethodRunTime);
                }

                //// Method paused/ing - stop countdown if started
                else if (methodState.IsPaused() || methodState.IsWaiting())
                {
                    // A pause that arrives while no countdown is running leaves _isPausedOrWaiting
                    // false, so resuming does not start the timer.
                    if (_timerIsRunning)
                    {
                        _isPausedOrWaiting = true;
                        StopCountdown();
                    }
                }

                //// Method done
                else if (methodState.IsntExecuting())
                {
                    _methodIsRunning = false;

                    StopCountdown();

                    // Reset to 0 if method completed
                    if (methodState == MethodState.Completed)
                    {
                        SetRemainingRunTime(0);
                    }
                }

                //// Method unpaused/ing - start countdown
                else if (methodState == MethodState.Running)
                {
                    // Re-calculate runtime in case sample locations changed
                    if (!_methodIsRunning)
                    {
                        _methodIsRunning = true;
                        _stepTimeCalculator.PositionRestrictions = _methodRunner.PositionRestrictions;

                        // Example: a recalculated total of 120000 ms with a 5000 ms RFID estimate
                        // already counted down gives 115000 ms.
                        _currentMethodRunTime = _stepTimeCalculator.CalculateTotalRunTime() - _constantTimeDeducted;
                        SetRemainingRunTime(_currentMethodRunTime);
                    }

                    if (_isPausedOrWaiting)
                    {
                        _isPausedOrWaiting = false;
                        StartCountdown();
                    }
                }

                // Begin RFID scan
                else if (methodState == MethodState.RFIDScanning && (!_rfidScanned))
                {
                    // Without IP validation no RFID time is counted, so leaving this state
                    // subtracts 0.
                    if (_method.IsIPValidationRequired())
                    {
                        _currentActionRunTime = InstrumentConfiguration.Method_RFIDScanTimeEstimate;

                        _constantTimeDeducted += _currentActionRunTime;

                        _countdownStopwatch.Reset();
                        StartCountdown();
                    }
                    else
                    {
                        _currentActionRunTime = 0;
                    }
                }

                // Begin Move To Start
                else if (methodState == MethodState.MovingToFirstPosition && (!_movedToStartPosition))
                {
                    _currentActionRunTime = InstrumentConfiguration.Method_MoveToStartTimeEstimate;

                    _constantTimeDeducted += _currentActionRunTime;

                    _countdownStopwatch.Reset();
                    StartCountdown();
                }

                // Recorded last so the next call can detect the end of RFID scanning or of the
                // move to the first position.
                _previousMethodState = methodState;

            }, _logger, null, LogAction.Error, false);
        }

        private void TimerCallback(object state)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                lock (_lockObject)
                {
                    // Ticks while the method is paused, or after it stops executing, publish
                    // nothing, even if the timer has not yet been disarmed.
                    if (_timerIsRunning && _instrumentStatus.CurrentMethodState.IsExecuting() && !_instrumentStatus.CurrentMethodState.IsPaused())
                    {
                        // Example: baseline 60000 ms and a 10000 ms action give 56000 after 4000
                        // ms. After 15000 ms they give 50000, because the cap keeps an overrunning
                        // action from using up later actions' time.
                        var remainingRunTime = _remainingRunTimeExcludingCurrentAction - Math.Min(_countdownStopwatch.ElapsedMilliseconds, _currentActionRunTime);
                        PublishRemainingRunTime(remainingRunTime);
                    }
                }
                
            }, _logger, null, LogAction.Error, false);
        }

        private void HandleBeginNiblet(INiblet niblet)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                switch (niblet)
                {
                    case ScanNiblet scanNiblet:
                        ScanStep step = (ScanStep)scanNiblet.Step;
                        var startCoordinate = Coordinate.CreateCoordinateOfLength(InstrumentConfiguration.Motion_NumberOfAxes);
                        // Scan direction is decided by comparing column numbers; the same flag is
                        // used for both start and end coordinates.
                        var rightToLeft = scanNiblet.EndPosition.GetColumnNumber() >= scanNiblet.StartPosition.GetColumnNumber();
                        var scanStart = (Coordinate)InstrumentHelpers.CalculateScanStart(step.StartPosition, _holder, startCoordinate, rightToLeft);

                        // Starts from the previous end coordinate when one exists, otherwise from
                        // the calculated scan start.
                        _currentActionRunTime = _stepTimeCalculator.CalculateRunTime(step, _previousCoord ?? scanStart);

                        // Get end coordinate for future reference
                        _previousCoord = (Coordinate)InstrumentHelpers.CalculateScanEnd(scanNiblet.EndPosition, _holder, startCoordinate, rightToLeft);
                        // This case does not reset the stopwatch; it relies on HandleEndNiblet
                        // having reset it after the previous action.
                        StartCountdown();

                        break;

                    case TreatmentNiblet _:
                    case DelayNiblet _:
                        Step treatmentStep = (Step)niblet.Step;

                        _currentActionRunTime = _stepTimeCalculator.CalculateStepRunTime(treatmentStep);

                        _countdownStopwatch.Reset();
                        StartCountdown();
                        break;

                    case MotionNiblet mn:
                        var position = Coordinate.CreateCoordinateOfLength(InstrumentConfiguration.Motion_NumberOfAxes);
                        var holderPosition = (Coordinate)InstrumentHelpers.CalculateSampleCoordinate(mn.Position, _holder, position);
                        // The estimate is the move time of the slowest axis between the previous
                        // coordinate and the new sample position. It is also kept in _moveTime for
                        // HandleEndNiblet.
                        var moveTime = _stepTimeCalculator.GetLongestAxisMoveTime(holderPosition, _previousCoord);
                        _moveTime = moveTime;
                        _currentActionRunTime = moveTime;
                        
                        _previousCoord = holderPosition;
                        _countdownStopwatch.Reset();
                        StartCountdown();

                        break;

                    case MethodNiblet _:
                        // Clearing these means the first move inside the inner method is timed
                        // without a previous coordinate.
                        _previousCoord = null;                  // Reset Previous Coord because InnerMethod Position
                        _moveTime = 0;
                        break;
                }

            }, _logger, null, LogAction.Error, false);
        }

        private void HandleEndNiblet(INiblet niblet)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // Niblets of other types end without changing the baseline.
                if (niblet is TreatmentNiblet || niblet is ScanNiblet || niblet is DelayNiblet)
                {
                    StopCountdown();
                    // The full estimate comes off the baseline, whatever the measured time was, so
                    // the displayed value falls in estimate-sized steps.
                    SetRemainingRunTime(_remainingRunTimeExcludingCurrentAction - _currentActionRunTime);
                    _countdownStopwatch.Reset();
                }
                else if (niblet is MotionNiblet mn)
                {
                    //Temporarily Stop countdown to get rounded value
                    StopCountdown();
                    // Uses _moveTime, which HandleBeginNiblet set to the same value as the
                    // motion's action estimate.
                    SetRemainingRunTime(_remainingRunTimeExcludingCurrentAction - _moveTime);
                    _countdownStopwatch.Reset();
                }

            }, _logger, null, LogAction.Error, false);
        }

        /// <summary>
        /// Moves the baseline and publishes it at once. Callers stop the countdown first, so the
        /// timer does not publish an older value afterwards.
        /// </summary>
        private void SetRemainingRunTime(long remainingRunTime)
        {
            _remainingRunTimeExcludingCurrentAction = remainingRunTime;
            PublishRemainingRunTime(_remainingRunTimeExcludingCurrentAction);
        }

        private void PublishRemainingRunTime(long remainingTime)
        {
            // Negative results, such as a baseline lowered past zero by overrunning estimates, are
            // published as 0. Equal values raise no event, so most timer ticks within a rounded
            // second publish nothing.
            remainingTime = Math.Max(remainingTime, 0);
            if (remainingTime != this.RemainingRunTime)
            {
                RemainingRunTime = remainingTime;
                _eventAggregator.GetEvent<Events.MethodRemainingRunTimeChanged>().Publish(this.RemainingRunTime);
            }
        }

        private void StartCountdown()
        {
            lock (_lockObject)
            {
                _timerIsRunning = true;
                // Start resumes the stopwatch without clearing it; callers reset it first when a
                // fresh action begins.
                _countdownStopwatch.Start();
                _timer.Change(TIMER_PERIOD, TIMER_PERIOD);
            }
        }

        private void StopCountdown()
        {
            lock (_lockObject)
            {
                _timerIsRunning = false;
                _timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                _countdownStopwatch.Stop();
            }
        }

        private void ResetCountdown()
        {
            lock (_lockObject)
            {
                // StopCountdown takes the same lock again, which is allowed because the lock is
                // re-entrant.
                StopCountdown();
                _countdownStopwatch.Reset();
            }
        }
    }

}
