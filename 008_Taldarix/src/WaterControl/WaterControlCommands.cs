/*
 * Runs the bath's water commands (fill, fill to load level, adjust level, drain, circulate, shut
 * off) as background activities against the instrument. Each command stamps _lastCommandTime with
 * DateTime.Now, and its background body keeps that stamp as startTime and returns between steps
 * once a newer command has restamped the field, which is how a later command cuts short an earlier
 * one. Fills from a drained bath then enter a settle-and-top-off loop that waits on the helper,
 * checks the level and refills. Event subscriptions set a shared interrupt flag that stops that
 * wait, and show or clear a progress message as water activities start and end.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;

namespace Taldarix.WaterControl
{
    public class WaterControlCommands : IWaterControlCommands
    {
        #region Fields

        private readonly ILogger _logger = LoggerManager.GetLogger();
        private Prism.Events.IEventAggregator _eventAggregator;
        private IInstrument _instrument;
        private ICurrentMethodManager _currentMethodManager;
        private IInstrumentStatus _instrumentStatus;
        private IWaterControlHelper _waterControlHelper;
        private IMessageManager _messageManager;
        private ISonoLabExceptionHandler _sonoLabExceptionHandler;
        /// <summary>
        /// Set to true by the method, water-flow and motion change events and reset to false just
        /// before each settle wait, so the wait only reacts to changes raised after it began.
        /// </summary>
        private bool _waitInterrupted;
        /// <summary>
        /// Time of the most recently issued command; every running body compares it to its own
        /// start stamp to decide whether it has been superseded.
        /// </summary>
        private DateTime _lastCommandTime;
        /// <summary>
        /// The settle loop runs while the refill count is at most this value, so at most six
        /// refills happen (counts 0 through 5 each allow one more).
        /// </summary>
        private const int MAX_NUMBER_REFILLS_AFTER_SETTLE = 5;

        #endregion

        #region Constructor

        public WaterControlCommands(Prism.Events.IEventAggregator eventAggregator, ICurrentMethodManager currentMethodManager,IInstrumentStatus instrumentStatus, 
            IInstrument instrument, IWaterControlHelper waterControlHelper, IMessageManager messageManager, ISonoLabExceptionHandler sonoLabExceptionHandler)
        {
            _eventAggregator = eventAggregator;
            _currentMethodManager = currentMethodManager;
            _instrumentStatus = instrumentStatus;
            _instrument = instrument;
            _waterControlHelper = waterControlHelper;
            _messageManager = messageManager;
            _sonoLabExceptionHandler = sonoLabExceptionHandler;

            // Any of these three state changes ends the current settle wait early; the payload is
            // ignored and only the flag is set.
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(_ => 
            {
                _waitInterrupted = true;
            });
            _eventAggregator.GetEvent<StatusWaterFlowStateChanged>().Subscribe(_ => 
            {
                _waitInterrupted = true;
            });
            _eventAggregator.GetEvent<StatusMovingChanged>().Subscribe(_ => 
            {
                _waitInterrupted = true;
            });
            // Activity state changes drive the on-screen fill or drain message and restart
            // circulation after an aborted fill.
            _eventAggregator.GetEvent<ActivityStateChanged>().Subscribe(HandleActivityStateChanged);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only acts when the fill began from a drained bath; it repeatedly waits for the water to
        /// settle and tops it off while the helper still reports the level needs adjusting.
        /// </summary>
        private void WaitAndFillIfWaterLevelSettled(float targetLevel, DateTime startTime, bool fillingFromDrainedBath)
        {
            if (fillingFromDrainedBath == false)
            {
                return;
            }

            int refillCount = 0;

            // Trace: count 0, settle, still low, refill makes it 1; this repeats until a settle
            // check passes or the sixth refill raises the count to 6 and the loop exits without a
            // further check.
            while (refillCount <= MAX_NUMBER_REFILLS_AFTER_SETTLE)
            {
                // The superseded check is repeated before and after every long step, because any
                // of them can block while a newer command is issued.
                if (_lastCommandTime != startTime)
                {
                    return;
                }

                _messageManager.ShowMessageWhileExecuting(WAITING_FOR_WATER_TO_SETTLE_MESSAGE, () =>
                {
                    // The helper receives a delegate rather than the flag's value, so each read
                    // during the wait sees what the event handlers have set since.
                    _waitInterrupted = false;
                    _waterControlHelper.WaitAfterFillFromEmpty(() => _waitInterrupted);
                    if (_waitInterrupted)
                    {
                        _logger.Info($"Exit WaitAndFillIfWaterLevelSettled because method, water, or motion state changed, last water level={_instrumentStatus.AverageWaterLevel}, current water level={_instrumentStatus.CurrentWaterLevel}");
                    }
                });

                if (_lastCommandTime != startTime)
                {
                    return;
                }

                // A settled level that no longer needs adjusting ends the loop normally.
                if (_waterControlHelper.NeedToAdjustWaterLevelAfterFill(targetLevel) == false)
                {
                    // Only logs when more than one refill was made; a single refill, or none, is
                    // not reported.
                    if (refillCount > 1)
                    {
                        _logger.Info($"WaitAndFillIfWaterLevelSettled: readjusted level {refillCount} times, target water level={targetLevel}, AverageWaterLevel={_instrumentStatus.AverageWaterLevel}, CurrentWaterLevel={_instrumentStatus.CurrentWaterLevel}");
                    }
                    return;
                }

                if (_lastCommandTime != startTime)
                {
                    return;
                }

                _logger.Info($"WaitAndFillIfWaterLevelSettled: Readjusting water level, target water level={targetLevel}, AverageWaterLevel={_instrumentStatus.AverageWaterLevel}, CurrentWaterLevel={_instrumentStatus.CurrentWaterLevel}");

                if (_lastCommandTime != startTime)
                {
                    return;
                }

                _messageManager.ShowMessageWhileExecuting(FILL_MESSAGE_AFTER_SETTING, () =>
                {
                    // The count is raised inside the delegate, before the fill, so an attempt
                    // counts even if it is cut short by a newer command.
                    refillCount++;
                    _instrument.FillBath(targetLevel);
                    
                    if (_lastCommandTime != startTime)
                    {
                        return;
                    }

                    _instrument.WaitForWaterAdjustmentToComplete();
                    
                    if (_lastCommandTime != startTime)
                    {
                        return;
                    }

                    // Circulation only starts if the instrument allows it; temperature control is
                    // switched on only then, followed by a further wait for the water adjustment.
                    if (_instrument.TryCirculateWater())
                    {
                        _instrument.TemperatureControlOn = true;

                        if (_lastCommandTime != startTime)
                        {
                            return;
                        }
                        _instrument.WaitForWaterAdjustmentToComplete();
                    }
                });
            }
        }

        public void AdjustWaterLevel(ActivityOrigin activityOrigin, IHolder holder)
        {
            // 230-type instruments fill to the current plate's load level and ignore the holder;
            // other types fill to the minimum level for the given holder.
            if (InstrumentConfiguration.Instrument.Is230Type())
            {
                FillToLoad(activityOrigin);
            }
            else
            {
                FillToMinLevel(activityOrigin, holder);
            }
        }

        public void AdjustWaterLevel(ActivityOrigin activityOrigin, float targetWaterLevel)
        {
            // The stamp is taken before the activity is queued, so a command issued while this one
            // waits to start already supersedes it.
            DateTime startTime = _lastCommandTime = DateTime.Now;
            // Copies the current light-curtain state into the latched flag at the start of the
            // command.
            _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
            // A running automatic activity is aborted first so this user-driven adjustment can
            // start.
            CurrentActivityManager.AbortAutomaticActivityIfRunning();
            CurrentActivityManager.BeginActivityAsync(ActivityType.AdjustWaterLevel, activityOrigin, () =>
            {
                _sonoLabExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    // Whether the bath is drained is read before filling, because it picks the
                    // adjustment timeout type and later decides whether the settle loop runs.
                    bool fillingFromDrainedBath = _instrument.IsDrained();

                    _instrument.SetWaterAdjustmentTimeout(fillingFromDrainedBath ? WaterFlowControlType.FindAndHoldWaterLevel : WaterFlowControlType.Manual);
                    _instrument.FillBath(targetWaterLevel);
                    if (_lastCommandTime != startTime)
                    {
                        return;
                    }
                    _instrument.WaitForWaterAdjustmentToComplete();
                    if (_lastCommandTime != startTime)
                    {
                        return;
                    }
                    if (_instrument.TryCirculateWater())
                    {
                        _instrument.TemperatureControlOn = true;
                        if (_lastCommandTime != startTime)
                        {
                            return;
                        }
                        _instrument.WaitForWaterAdjustmentToComplete();
                    }
                    // Passing startTime lets the settle loop stop when a newer command arrives,
                    // just like the steps above.
                    WaitAndFillIfWaterLevelSettled(targetWaterLevel, startTime, fillingFromDrainedBath);
                }, _logger, "Exception in AdjustWaterLevel", LogAction.Error, null, activityOrigin.IsFromUI());
            });
        }

        public void FillToLoad(ActivityOrigin activityOrigin)
        {
            _lastCommandTime = DateTime.Now;
            _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
            // Without a current method there is no holder to take a load level from, so nothing is
            // started; the timestamp set above still supersedes any earlier command.
            if (_currentMethodManager.CurrentMethod == null)
            {
                return;
            }
            CurrentActivityManager.AbortAutomaticActivityIfRunning();
            CurrentActivityManager.BeginActivityAsync(ActivityType.FillToLoad, activityOrigin, () => _sonoLabExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // The current holder must be a Plate, otherwise the cast throws inside the
                // exception wrapper before any water moves.
                float targetLevel = ((Plate)_currentMethodManager.CurrentHolder).LoadWaterLevel;
                bool fillingFromDrainedBath = _instrument.IsDrained();
                _instrument.SetWaterAdjustmentTimeout(fillingFromDrainedBath ? WaterFlowControlType.FindAndHoldWaterLevel : WaterFlowControlType.Manual);
                // Restamped inside the activity so the checks below compare against the time this
                // body actually started, not the earlier stamp set on the calling thread.
                DateTime startTime = _lastCommandTime = DateTime.Now;

                // The instrument derives the level from the holder itself; targetLevel is only
                // used by the settle loop.
                _instrument.SetLoadWaterLevel(_currentMethodManager.CurrentHolder);
                if (_lastCommandTime != startTime)
                {
                    return;
                }
                _instrument.WaitForWaterAdjustmentToComplete();
                if (_lastCommandTime != startTime)
                {
                    return;
                }
                if (_instrument.TryCirculateWater())
                {
                    _instrument.TemperatureControlOn = true;

                    if (_lastCommandTime != startTime)
                    {
                        return;
                    }
                    _instrument.WaitForWaterAdjustmentToComplete();
                }
                WaitAndFillIfWaterLevelSettled(targetLevel, startTime, fillingFromDrainedBath);
            }, _logger, "Exception in FillToLoad", LogAction.Error, null, activityOrigin.IsFromUI()));
        }

        /// <summary>
        /// Fill to the lowest fill level (25L for S-type, full level for 230)
        /// </summary>
        /// <param name="activityOrigin"></param>
        public void FillBath(ActivityOrigin activityOrigin)
        {
            _lastCommandTime = DateTime.Now;
            _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
            CurrentActivityManager.AbortAutomaticActivityIfRunning();
            // 230-type instruments first move to the load position and fill to the configured fill
            // level, all run as a FillToLoad activity.
            if (InstrumentConfiguration.Instrument.Is230Type())
            {
                CurrentActivityManager.BeginActivityAsync(ActivityType.FillToLoad, activityOrigin, () => _sonoLabExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    bool fillingFromDrainedBath = _instrument.IsDrained();

                    _instrument.SetWaterAdjustmentTimeout(fillingFromDrainedBath ? WaterFlowControlType.FindAndHoldWaterLevel : WaterFlowControlType.Manual);
                    DateTime startTime = _lastCommandTime = DateTime.Now;
                    // Motion comes before filling; a newer command during the move stops the fill
                    // from starting.
                    _instrument.ExecuteMotion(() => _instrument.MoveTo(InstrumentLocation.Load, "<none>", null));
                    if (_lastCommandTime != startTime)
                    {
                        return;
                    }
                    _instrument.FillBath(InstrumentConfiguration.Water_FillWaterLevel);
                    if (_lastCommandTime != startTime)
                    {
                        return;
                    }
                    _instrument.WaitForWaterAdjustmentToComplete();
                    if (_lastCommandTime != startTime)
                    {
                        return;
                    }
                    if (_instrument.TryCirculateWater())
                    {
                        _instrument.TemperatureControlOn = true;
                        if (_lastCommandTime != startTime)
                        {
                            return;
                        }
                        _instrument.WaitForWaterAdjustmentToComplete();
                    }
                    WaitAndFillIfWaterLevelSettled(InstrumentConfiguration.Water_FillWaterLevel, startTime, fillingFromDrainedBath);
                }, _logger, "Exception in FillToLoad", LogAction.Error, null, activityOrigin.IsFromUI()));
            }
            else
            {
                // Other instrument types fill to the minimum level without a specific holder.
                FillToMinLevel(activityOrigin, null);
            }
        }

        private void FillToMinLevel(ActivityOrigin activityOrigin, IHolder holder)
        {
            // Runs as a FillBath activity and does not stamp _lastCommandTime, so its steps are
            // not cut short by newer commands through the startTime checks.
            CurrentActivityManager.BeginActivityAsync(ActivityType.FillBath, ActivityOrigin.Automatic, () =>
            {
                _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
                _sonoLabExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    try
                    {
                        // If circulation was already requested, circulation is resumed instead of
                        // a level change.
                        if (_instrumentStatus.WaterFlowStatus == WaterFlowState.CirculatingRequested)
                        {
                            _instrument.CirculateWater();
                        }
                        else
                        {
                            // Only an activity originating from the user interface passes the
                            // holder and true; any other origin uses no holder and false.
                            if (CurrentActivityManager.CurrentActivity.Origin == ActivityOrigin.UserUI)
                            {
                                _instrument.SetMinimumWaterLevel(holder, true);
                            }
                            else
                            {
                                _instrument.SetMinimumWaterLevel(null, false);
                            }

                            _instrument.WaitForWaterAdjustmentToComplete();
                            // Water control is prepared only after the minimum-level adjustment
                            // has finished.
                            _instrument.PrepareWaterControl(true);
                        }
                    }
                    catch (SonoLabMotionException ex) when (ex.MotionControllerError == MotionErrorType.LightCurtainBreach)
                    {
                        // A light-curtain breach during motion is reported without blocking, and
                        // the latched flag is refreshed from the current state; other exceptions
                        // reach the outer handler.
                        StaticDialogBoxManager.ShowMessageNonModal("Motion Interrupted by Light Curtain Breach", "Unable to Fill Tank");
                        _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
                    }
                }, _logger, "SonoLab Error");
            });
        }

        public void DrainBath(ActivityOrigin activityOrigin)
        {
            // When the waste reservoir is full the drain is not started, and because this happens
            // before the timestamp, earlier commands are not superseded either.
            if (_waterControlHelper.IsWasteReservoirFull())
            {
                return;
            }
            _lastCommandTime = DateTime.Now;
            // Aborting the automatic activity has its own exception wrapper so a failure there is
            // reported separately and the drain is still queued.
            _sonoLabExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                CurrentActivityManager.AbortAutomaticActivityIfRunning();
            }, _logger, "Exception at start of DrainBath", LogAction.Error, null, activityOrigin.IsFromUI());
            CurrentActivityManager.BeginActivityAsync(ActivityType.Drain, activityOrigin, () => _sonoLabExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                DateTime startTime = _lastCommandTime = DateTime.Now;
                // Temperature control is switched off before draining begins.
                _instrument.TemperatureControlOn = false;
                _instrument.DrainBath();
                if (_lastCommandTime != startTime)
                {
                    return;
                }
                _instrument.WaitForWaterAdjustmentToComplete();
            }, _logger, "Exception in DrainBath", LogAction.Error, null, activityOrigin.IsFromUI()));
        }

        public void TryCirculateWater(bool showUI)
        {
            _lastCommandTime = DateTime.Now;
            // Runs on the asynchronous handler rather than as an activity, so it first has to
            // clear any activity that would conflict.
            _sonoLabExceptionHandler.ExecuteLogAndDisplayExceptionAsync(() =>
            {
                // Waits until no water-flow request is pending before changing the flow state.
                _instrument.WaitForWaterFlowNotRequestedState();
                CurrentActivityManager.AbortAutomaticActivityIfRunning();
                // A running fill, adjust or drain is aborted and waited on with no practical time
                // limit (long.MaxValue) before circulation starts.
                if (CurrentActivityManager.CurrentActivity.Type.IsWaterLevelChangeActivity())
                {
                    CurrentActivityManager.AbortActivity();
                    CurrentActivityManager.WaitUntilActivityEnds(long.MaxValue);
                }
                // Any other activity still running means circulation is skipped silently.
                if (CurrentActivityManager.IsActivityRunning())
                {
                    return;
                }
                DateTime startTime = _lastCommandTime = DateTime.Now;
                // When circulation cannot start the method returns without waiting, showing a
                // message only if showUI is true.
                if (_instrument.TryCirculateWater())
                {
                    _instrument.TemperatureControlOn = true;
                }
                else
                {
                    if (showUI)
                    {
                        StaticDialogBoxManager.ShowMessage("Cannot circulate water because bath is drained, turning water off.");
                    }
                    return;
                }
                if (_lastCommandTime != startTime)
                {
                    return;
                }
                _instrument.WaitForWaterAdjustmentToComplete();
            }, _logger, "Exception in TryCirculateWater", LogAction.Error, null, showUI);
        }

        public void WaterFlowOff(bool showUI)
        {
            _sonoLabExceptionHandler.ExecuteLogAndDisplayExceptionAsync(() =>
            {
                _lastCommandTime = DateTime.Now;
                // Follows the same clearing sequence as TryCirculateWater: wait for no pending
                // request, abort automatic and water-level activities, and give up if another
                // activity still runs.
                _instrument.WaitForWaterFlowNotRequestedState();
                CurrentActivityManager.AbortAutomaticActivityIfRunning();
                if (CurrentActivityManager.CurrentActivity.Type.IsWaterLevelChangeActivity())
                {
                    CurrentActivityManager.AbortActivity();
                    CurrentActivityManager.WaitUntilActivityEnds(long.MaxValue);
                }
                if (CurrentActivityManager.IsActivityRunning())
                {
                    return;
                }
                // Shutting off the water is followed by switching the degas pump off.
                _instrument.ShutOffWater();
                _instrument.DegasPumpOn = false;
            }, _logger, "Exception in WaterFlowOff", LogAction.Error, null, showUI);
        }

        public void EnterStandBy()
        {
            // Runs synchronously on the caller's thread: move to the load position, then purge the
            // degas pump.
            _instrument.ExecuteMotion(() => _instrument.MoveTo(InstrumentLocation.Load, "<none>", null));
            _instrument.PurgeDegasPump();
        }

        private void HandleActivityStateChanged(ActivityState state)
        {
            // Events for activities that do not change the water level are ignored.
            if (CurrentActivityManager.CurrentActivity.Type.IsWaterLevelChangeActivity() == false)
            {
                return;
            }
            // Call to FillBath was aborted, so water to stay on.
            if (CurrentActivityManager.CurrentActivity.Type.IsWaterLevelDrainActivity() == false && state == ActivityState.Aborted)
            {
                // Restarting circulation after the abort also switches temperature control on when
                // it succeeds.
                _logger.Info("Aborting water leveling activity: trying to circulate");
                if (_instrument.TryCirculateWater())
                {
                    _instrument.TemperatureControlOn = true;
                }
            }
            else if (state.IsRunning())
            {
                // A running fill or drain shows its message; activity types without a message get
                // an empty string and show nothing.
                string message = GetMessage();
                if (!string.IsNullOrEmpty(message))
                {
                    _messageManager.ShowMessage(message);
                }
            }
            else if (state.HasEnded())
            {
                // The same message is cleared when the activity ends, so the mapping in GetMessage
                // must stay the same for show and clear.
                string message = GetMessage();
                if (!string.IsNullOrEmpty(message))
                {
                    _messageManager.ClearMessage(message);
                }
            }
        }

        private string GetMessage()
        {
            // Three activity types share the fill message, Drain has its own, and every other type
            // maps to an empty string.
            switch (CurrentActivityManager.CurrentActivity.Type)
            {
                case ActivityType.AdjustWaterLevel:
                case ActivityType.FillBath:
                case ActivityType.FillToLoad:
                    return FILL_MESSAGE;
                case ActivityType.Drain:
                    return DRAIN_MESSAGE;
                default:
                    return "";
            }
        }

        #endregion
        #region Constants

        /// <summary>
        /// User-facing message texts, shown and cleared by matching text through the message
        /// manager.
        /// </summary>
        private const string DRAIN_MESSAGE = "Draining Water From Bath";
        private const string FILL_MESSAGE = "Performing Water Fill";
        private const string FILL_MESSAGE_AFTER_SETTING = "Topping Off Water Fill";
        private const string WAITING_FOR_WATER_TO_SETTLE_MESSAGE = "Waiting for Water Level to Settle";
        #endregion
    }
}
