/*
 * Drives the water system of a board reached through IAcoustic230Controller, moving a shared
 * WaterFlowStatus on IInstrumentStatus between Off, Circulating, Leveling and Draining, with Error
 * and Unknown for states it cannot confirm. Each public command snapshots the current state, does
 * nothing while another request is pending, publishes a Requested state, and aborts a running
 * board water task when the previous state may have one. It then waits for the board's idle report
 * before writing valves, pumps or the water-level-control mode. Board events arrive through Prism
 * on the handlers wired in the constructor, and the task-change handler both signals the
 * ManualResetEvent the commands wait on and finalizes the state after a task ends. Start failures
 * in AdjustLevel and Drain are logged, and several also add an ISystemFailuresInfo entry, before
 * an exception is thrown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;
using Taldarix.SonoLab.APIClient.Interfaces;
using WaterAdjustResult = Taldarix.Common.Interfaces.WaterAdjustResult;

using Prism.Events;
using System.Threading;


namespace Taldarix.WaterControl
{
   /// <summary>
   /// This implements the Acoustic 230 logic for WaterFlowControl
   /// </summary>
   public class WaterFlowManager230 : IWaterFlowManager
   {
      private static readonly ILogger _logger = LoggerManager.GetLogger();
      /// <summary>
      /// Applied to each WaitOne after AbortWaterLevelControl; if the board's idle report does not
      /// arrive within 6000 ms, the command sets WaterFlowStatus to Error and throws.
      /// </summary>
      private const int WATER_FLOW_TASK_ABORT_TIMEOUT = 6000; // milliseconds to wait for a task to stop

      /// <summary>
      /// Set true when a command starts. After a successful AdjustLevel or Drain start it stays
      /// true until HandleWaterLevelTaskChangeFromBoard clears it on the task's success or
      /// operational error.
      /// </summary>
      public bool IsBusy { get; set; } = false;

      private IEventAggregator _eventAggregator;
      private IInstrumentStatus _instrumentStatus;
      private IAcoustic230Controller _acoustic230Controller;
      private IStateLock _stateLock;
      /// <summary>
      /// Starts unsignaled. Commands Reset it just before AbortWaterLevelControl and wait on it,
      /// and the task-change handler Sets it when the board reports the water task idle.
      /// </summary>
      private ManualResetEvent _waterLevelTaskIdle = new ManualResetEvent(false);
      /// <summary>
      /// Snapshot of WaterFlowStatus taken under the lock on entry to each command. It decides
      /// whether a running task must be aborted and which result to record, and it is shared by all
      /// commands, so each new entry overwrites it.
      /// </summary>
      private WaterFlowState _previousState = WaterFlowState.Off;
      private ISystemFailuresInfo _systemFailuresInfo;

      /// <summary>
      /// Outcome of the last adjustment-related command, starting at Not_Run; commands and the
      /// board handler overwrite it, and only this class or a subclass can set it.
      /// </summary>
      private WaterAdjustResult _lastWaterAdjustResult = WaterAdjustResult.Not_Run;
      public WaterAdjustResult LastWaterAdjustResult
      {
         get => _lastWaterAdjustResult;
         protected set
         {
            _lastWaterAdjustResult = value;
         }
      }

      /// <summary>
      /// All event subscriptions are made here, so board events reach the handlers as soon as the
      /// instance exists.
      /// </summary>
      public WaterFlowManager230(IEventAggregator eventAggregator,
                              IInstrumentStatus instrumentStatus,
                              IAcoustic230Controller acoustic230Controller,
                              IStateLock stateLock,
                              ISystemFailuresInfo systemFailuresInfo)
      {

         _acoustic230Controller = acoustic230Controller;
         _instrumentStatus = instrumentStatus;
         _eventAggregator = eventAggregator;
         _stateLock = stateLock;
         _systemFailuresInfo = systemFailuresInfo;

         // Board task updates drive completion: a successful finish or an operational error is
         // finalized in this handler, and an idle report releases commands waiting on
         // _waterLevelTaskIdle.
         _eventAggregator.GetEvent<StatusWaterLevelTaskChanged>().Subscribe(HandleWaterLevelTaskChangeFromBoard);
         // Delivered on the publisher's thread with a weak subscriber reference; the filter passes
         // events only while InstrumentConfiguration.Instrument_HandlesLowWaterPressure is true,
         // whatever the payload.
         _eventAggregator.GetEvent<StatusWaterPressureLowChanged>().Subscribe(HandleWaterLowOrHighPressure, ThreadOption.PublisherThread, false, waterLowOrHighPressureError => InstrumentConfiguration.Instrument_HandlesLowWaterPressure);
         // High-pressure events share the handler without a filter, so a true payload closes the
         // valves regardless of that setting.
         _eventAggregator.GetEvent<StatusWaterPressureHighChanged>().Subscribe(HandleWaterLowOrHighPressure, ThreadOption.PublisherThread, false);
         // RTD errors are checked against Instrument_MonitorsRTDErrors inside the handler rather
         // than by a filter.
         _eventAggregator.GetEvent<StatusChillerRTDError>().Subscribe(HandleChillerRTDError, ThreadOption.PublisherThread, false);

      }

      // called when the water task changes state, notifies manager when abort successful
      private void HandleWaterLevelTaskChangeFromBoard(WaterTask waterTask)
      {
         InstrumentTaskStatus taskStatus = waterTask.Status;
         InstrumentTaskResult taskResult = waterTask.Result;

         // An operational error is checked before the status, whatever that status is; the control
         // flags and board error word are read here so the log shows the board's own view of the
         // failure, with the flags in hex.
         if (taskResult.IsOpError())
         {
            string logMessage = "Water adjustment did not successfully complete and returned an Operational Error.";

            //Record WaterFlowControlErrors flags
            var waterFlowControlErrors = _acoustic230Controller.GetControlWaterLevelFlags();

            //Record board errors 
            _instrumentStatus.BoardErrors = _acoustic230Controller.GetErrorsWord();

            _logger.Error($"{logMessage}: WaterFlowControlErrors: 0x{waterFlowControlErrors:X}\n, WaterFlowStatus: {_instrumentStatus.WaterFlowStatus}, BoardStatus: {_instrumentStatus.BoardStatusString}, BoardErrors: {_instrumentStatus.BoardErrorsString}");

            // Marks the adjustment failed and the flow as Error, sets WaterControlOpError and
            // releases IsBusy together inside one locked step.
            _stateLock.ExecuteLocked("R230WaterFlowManager.HandleWaterLevelResultChangeFromBoard.OpError" , () =>
             {
                LastWaterAdjustResult = WaterAdjustResult.Error;
                _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;

                _instrumentStatus.WaterControlOpError = true;

                IsBusy = false;
             });
         }
         else if (taskStatus.IsIdle())
         {
            _logger.Info($"HandleWaterLevelStatusChangeFromBoard: Water task idle after abort or due to task already finished");

            // Only a successful finish re-derives the state from the hardware, in strict mode:
            // with the task done, only Off or Circulating is accepted, and any other valve and
            // pump mix makes InferStateFromInstrument throw. Other idle results only signal the
            // event, leaving the state to the waiting command.
            if (taskResult.WasSuccessfull())
            {
               WaterFlowState newInferredState = InferStateFromInstrument(true);
               _logger.Info($"HandleWaterLevelStatusChangeFromBoard: After water task completed WaterFlowStatus changed from {_instrumentStatus.WaterFlowStatus} to {newInferredState}");

               _stateLock.ExecuteLocked("R230WaterFlowManager.HandleWaterLevelStatusChangeFromBoard.Success", () =>
                           {
                              LastWaterAdjustResult = WaterAdjustResult.Success;
                              _instrumentStatus.WaterFlowStatus = newInferredState;

                              IsBusy = false;
                           });
               _waterLevelTaskIdle.Set(); // the task may have finished as it was aborted: let the waiting task know too
            }
            else
            {
               _waterLevelTaskIdle.Set(); // let the Drain, Adjust, or Circulate task know the board stopped
            }
         }
      }

      /// <summary>
      /// Both the low- and high-pressure events land here with a bool payload.
      /// </summary>
      private void HandleWaterLowOrHighPressure(bool waterLowPressureError)
      {
         // A false payload is ignored; only a set flag closes the valves.
         if (waterLowPressureError)
         {
            AdjustWaterFlowWhenCirculationPumpTurnedOff();
         }
      }

      /// <summary>
      /// Reached on each chiller RTD error event.
      /// </summary>
      private void HandleChillerRTDError()
      {
         // Only instruments configured to monitor RTD errors close the valves on this event.
         if (InstrumentConfiguration.Instrument_MonitorsRTDErrors)
         {
            AdjustWaterFlowWhenCirculationPumpTurnedOff();
         }
      }
      /// <summary>
      /// Closes the supply and waste valves and records Off; the circulation pump itself is not
      /// written here.
      /// </summary>
      private void AdjustWaterFlowWhenCirculationPumpTurnedOff()
      {
         try
         {
            _acoustic230Controller.SetSupplyValve(false);
            _acoustic230Controller.SetWasteValve(false);

            _logger.Info("HandleWaterLowPressure: Water values turned off.");
         }
         catch (Exception ex)
         {
            // A valve write failure sets Error, logs the board status and error strings, and
            // throws SonoLabAcousticException with the original message appended; the Off update
            // below is then skipped.
            _stateLock.ExecuteLocked("R230WaterFlowManager.HandleWaterLowPressure.1", () =>
                       {
                     _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                  });

            string logMessage = "HandleWaterLowPressure: failed to shut values." + Environment.NewLine + ex.Message;
            _logger.Error(logMessage + ", BoardStatus: " + _instrumentStatus.BoardStatusString + ", BoardErrors: " + _instrumentStatus.BoardErrorsString);

            throw new SonoLabAcousticException(logMessage);
         }

        _stateLock.ExecuteLocked("R230WaterFlowManager.HandleWaterLowPressure.2", () => 
        {
            _instrumentStatus.WaterFlowStatus = WaterFlowState.Off;
        });

      }

      /// <summary>
      /// This should be called at completion (success or error) of a water level control task or circulation off.
      /// Prevents relying on asynchronous state passed to boards hardware over HID on-error.
      /// </summary>
      public WaterFlowState InferStateFromInstrument(bool errorIfUnexpectedState = false)
      {
         // Strict mode starts from Error and non-strict from Unknown; any valve and pump
         // combination the checks below do not match keeps that starting value.
         WaterFlowState computedWaterState = errorIfUnexpectedState ? WaterFlowState.Error : WaterFlowState.Unknown;
         bool supplyValve = _acoustic230Controller.GetSupplyValve();
         bool drainValve = _acoustic230Controller.GetWasteValve();
         // Defaults to on, so a scheme missing from the switch is treated as having its
         // circulation pump running.
         bool circulationPumpOn = true;

         // Each scheme reads its own circulation pump: Pump2 for WCS3_1, the chiller pump for
         // WCS3_0, Pump1 for WCS3_05 and INTERNAL1_0. TurnCirculationOn writes the same mapping.
         switch (InstrumentConfiguration.Instrument.GetWaterControlScheme())
         {
            case WaterControlScheme.WCS3_1:
               circulationPumpOn = _acoustic230Controller.GetTurnOnPump2();
               break;
            case WaterControlScheme.WCS3_0:
               circulationPumpOn = _acoustic230Controller.GetChillerPumpOn();
               break;
            case WaterControlScheme.WCS3_05:
            case WaterControlScheme.INTERNAL1_0:
               circulationPumpOn = _acoustic230Controller.GetTurnOnPump1();
               break;
         }

         if (circulationPumpOn)
         {
            // Exactly one valve open means a fill or drain in progress, which counts as Leveling
            // only in non-strict mode. For example, pump on, supply open and waste closed gives
            // Leveling when non-strict but keeps Error when strict.
            if (supplyValve ^ drainValve)
            {
               if (!errorIfUnexpectedState)
               {
                  computedWaterState = WaterFlowState.Leveling;
               }
            }

            // Both valves closed with the pump running is circulation in either mode; both valves
            // open matches nothing and keeps the starting Error or Unknown.
            if (!supplyValve && !drainValve)
            {
               computedWaterState = WaterFlowState.Circulating;
            }

           // The pump reading is written back to the status, so each call refreshes
           // CirculationPumpOn as a side effect.
           _instrumentStatus.CirculationPumpOn = true;
         }
         else
         {
            // No level or circulation in progress
            if (!supplyValve && !drainValve)
            {
               // With the pump off only both valves closed is valid; any open valve keeps the
               // starting value.
               computedWaterState = WaterFlowState.Off;
            }

           _instrumentStatus.CirculationPumpOn = false;
         }

         // Strict failures record Other_Error and throw, so a strict caller never receives Error
         // as a return value; a non-strict Unknown is only logged and returned.
         if (computedWaterState == WaterFlowState.Error)
         {
            _logger.Error($"InferStateFromInstrument: Water Adjustment is complete, but the WaterFlowStatus is not valid. CirculationPumpOn={circulationPumpOn}, WasteValveOpen={drainValve}, SupplyValveOpen={supplyValve}");
            LastWaterAdjustResult = WaterAdjustResult.Other_Error;
            throw new SonoLabException("InferStateFromInstrument: Water Adjustment is complete, but the WaterFlowStatus is not valid");
         }

         if (computedWaterState == WaterFlowState.Unknown)
         {
            _logger.Error($"InferStateFromInstrument: Cannot set water state from instrument. WaterFlowStatus is not valid. CirculationPumpOn={circulationPumpOn}, WasteValveOpen={drainValve}, SupplyValveOpen={supplyValve}");
         }

         return computedWaterState;
      }

      /// <summary>
      /// Commands use this as their gate before writing a Requested state.
      /// </summary>
      public bool CanChangeState()
      {
         WaterFlowState waterFlowStatus = _instrumentStatus.WaterFlowStatus;
         // These four are the Requested values the commands in this class set; while one stands
         // another command is mid-transition and new commands only log.
         return !(waterFlowStatus == WaterFlowState.CirculatingRequested ||
                  waterFlowStatus == WaterFlowState.DrainingRequested ||
                  waterFlowStatus == WaterFlowState.LevelingRequested ||
                  waterFlowStatus == WaterFlowState.OffRequested);
      }

      /// <summary>
      /// Blocks the calling thread for as long as a request stands.
      /// </summary>
      public void WaitForNotRequestedState()
      {
         // Polls every 500 ms with no time limit, returning only once IsRequestedState reports
         // false.
         while (_instrumentStatus.WaterFlowStatus.IsRequestedState())
         {
            Thread.Sleep(500);
         }
      }
      #region Failure Info

      /// <summary>
      /// Gets the description of the last recorded system failure.
      /// </summary>
      /// <param name="forDisplay">true to get the description meant for display, default value = false</param>
      /// <returns>Constructed message</returns>
      private string GetWaterFlowControlErrors(bool forDisplay = false)
      {
         try
         {
            // Both branches read the most recent failure; a null entry, as when no Add230Error
            // came first, raises NullReferenceException, which becomes a fixed message. Each
            // caller in this class adds the failure through AddWaterFlowControlFailure just before
            // logging through here.
            if (forDisplay)
            {
               return _systemFailuresInfo.GetLastFailure().DisplayDescription;
            }
            else
            {
               return _systemFailuresInfo.GetLastFailure().Description;
            }
         }
         catch (NullReferenceException)
         {
            _logger.Warn("No system failure info. Code neglected to invoke _systemFailuresInfo.Add230Error before calling GetWaterFlowControlErrors");
            return "Water flow failure has not been added to system failure info";
         }
      }

      /// <summary>
      /// Captures the board's view at the moment of a failure for the system failure list.
      /// </summary>
      private void AddWaterFlowControlFailure(SonoLabAcousticException slEx, SystemFailureType type)
      {
         // The control flags go into the failure entry with its type and the exception message;
         // the error word is stored on the status so later logs show it.
         ulong detailedError = _acoustic230Controller.GetControlWaterLevelFlags();
         //Record the current board state
         _instrumentStatus.BoardErrors = _acoustic230Controller.GetErrorsWord();

         _systemFailuresInfo.Add230Error(detailedError, type, slEx.Message);
      }

      #endregion

      /// <summary>
      /// Gets the current level
      /// </summary>
      /// <returns>Water level in milliliters</returns>
      private double GetWaterLevel()
      {
         return _instrumentStatus.CurrentWaterLevel;
      }
      /// <summary>
      /// Switches the scheme's circulation pump on or off.
      /// </summary>
      private void TurnCirculationOn(bool on)
      {
         switch (InstrumentConfiguration.Instrument.GetWaterControlScheme())
         {
            case WaterControlScheme.WCS3_1:
               _acoustic230Controller.SetTurnOnPump2(on);
               break;
            case WaterControlScheme.WCS3_0:
               _acoustic230Controller.SetChillerPumpOn(on);
               // The chiller PWM setpoint is written as 100 on both on and off calls for this
               // scheme.
               _acoustic230Controller.SetChillerPumpPwmSetpoint(100);
               break;
            case WaterControlScheme.WCS3_05:
            case WaterControlScheme.INTERNAL1_0:
               _acoustic230Controller.SetTurnOnPump1(on);
               break;
         }
         // Written for every scheme, even one the switch does not handle, so the status can show a
         // pump state without any hardware write.
         _instrumentStatus.CirculationPumpOn = on;
      }




#region IWaterFlowManager

      public bool CanCirculate()
      {
         // Circulation needs a scheme that supports it and a level above the drained threshold.
         return InstrumentConfiguration.Instrument.GetWaterControlScheme().IsCirculateSupported() && !IsDrained();
      }

      public bool IsDrained()
      {
         // Drained means at or below the minimum plus tolerance: with Water_LevelMin 100 and
         // Water_LevelTolerance 20, a level of 120 counts as drained and 121 does not.
         return GetWaterLevel() <= InstrumentConfiguration.Water_LevelMin + InstrumentConfiguration.Water_LevelTolerance;
      }
      /// <summary>
      /// Sets the instrument to circulation mode.
      /// </summary>
      public void Circulate()
      {
         // The entry state drives both the abort decision and the intercepted-result mark below.
         _stateLock.ExecuteLocked("R230WaterFlowManager.Circulate.1", () =>
         {
            _previousState = _instrumentStatus.WaterFlowStatus;
         });
         _logger.Info($"R230WaterFlowManager->Circulate() Entered with WaterFlowState = {_previousState} ");

         // Already circulating returns without board writes; a pending request makes the else-if
         // fail and only logs, so neither case throws.
         if (_instrumentStatus.WaterFlowStatus == WaterFlowState.Circulating)
         {
            _logger.Info("R230WaterFlowManager->Circulate() Already circulating - just returning to caller");
         }
         else if (CanChangeState())
         {
            try
            {
               // The finally below clears IsBusy on every exit from this try.
               IsBusy = true;

               // Publishing CirculatingRequested makes CanChangeState false for other commands
               // until this one sets Circulating or Error.
               _stateLock.ExecuteLocked("R230WaterFlowManager.Circulate.2", () =>
               {
                  _instrumentStatus.WaterFlowStatus = WaterFlowState.CirculatingRequested;
               });

               // check if need to abort ongoing water-level-control task
               if (_previousState == WaterFlowState.Draining ||
                   _previousState == WaterFlowState.Leveling ||
                   _previousState == WaterFlowState.Unknown)
               {
                  if (_acoustic230Controller.WaterTaskIsRunning) // only need to signal AbortWaterLevelControl if task is running
                  {
                     _waterLevelTaskIdle.Reset();              // reset the event to detect the next state back to idle.
                     // The Reset comes before the abort so an idle report arriving between
                     // AbortWaterLevelControl and WaitOne stays signaled; resetting afterwards
                     // could erase it and force a false timeout.
                     _acoustic230Controller.AbortWaterLevelControl();
                     // wait up to 6000 ms for task completion to reset water control valves (0.0 <= liters < 5.0) seconds (1.58.XX has max 5 second fill to initiate completion)
                     if (_waterLevelTaskIdle.WaitOne(WATER_FLOW_TASK_ABORT_TIMEOUT) == false)
                     {
                        // Timed out waiting for Water Task to go back to idle state
                        _stateLock.ExecuteLocked("R230WaterFlowManager.Circulate.3", () =>
                                    {
                              _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                           });

                        // This throw is caught by the outer catch, which sets Error again and
                        // rethrows it unchanged.
                        throw new SonoLabAcousticException("Circulate: Instrument timed out " +
                                                             _previousState.ToDescription() +
                                                             " and could not start to circulate");
                     }
                  }
               }

               try
               {
                  // now we can start the circulate operation.
                  _acoustic230Controller.SetSupplyValve(false);
                  // Both valves are closed before the pump starts, so circulation runs with no
                  // fill or drain in progress.
                  _acoustic230Controller.SetWasteValve(false);

                  TurnCirculationOn(true);

                  // Interrupting a level adjustment replaces the earlier result with an
                  // intercepted mark.
                  if (_previousState.IsAdjustingLevel())
                  {
                     LastWaterAdjustResult = WaterAdjustResult.Adjust_Intercepted_By_Circulate;
                  }

                  _logger.Info("Instrument starting to circulate");
               }
               catch (Exception ex)
               {
                  _stateLock.ExecuteLocked("R230WaterFlowManager.Circulate.4", () =>
                              {
                        _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                     });

                  string msg = "Circulate: failed to start circulating.";
                  _logger.Error(msg + " " + ex.Message + ", BoardStatus: " + _instrumentStatus.BoardStatusString + ", BoardErrors: " + _instrumentStatus.BoardErrorsString);

                  // The set-value failure type is kept so callers can tell a rejected board write
                  // from other failures; both forms carry the original message.
                  if (ex is SonoLabAcousticSetValueFailedException)
                  {
                     throw new SonoLabAcousticSetValueFailedException(msg + Environment.NewLine + ex.Message);
                  }

                  throw new SonoLabAcousticException(msg + Environment.NewLine + ex.Message);
               }

               // Circulating is set only after every valve and pump write succeeded.
               _stateLock.ExecuteLocked("R230WaterFlowManager.Circulate.5", () =>
               {
                  _instrumentStatus.WaterFlowStatus = WaterFlowState.Circulating;
               });

            }
            catch
            {
               // a board that fails while the request stands leaves it in error, not requested
               _stateLock.ExecuteLocked("R230WaterFlowManager.Circulate.6", () =>
               {
                  _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
               });
               throw;
            }
            finally
            {
               IsBusy = false;
            }

         }
         else
         {
            _logger.Info(string.Format("Cannot start circulating when another water control state was already requested.{0}", _previousState));
         }
      }



      /// <summary>
      ///  Sets the instrument to Water Level adjustment mode with the given parameters.
      /// </summary>
      /// <param name="targetWaterLevelType"> One of FillUntil, DrainUntil</param>
      /// <param name="targetLevel">The target level to adjust the water to</param>
      public void AdjustLevel(TargetWaterLevelType targetWaterLevelType, double targetLevel)
      {
         // Holds the failure kind attached to the exception built on a failure path.
         AcousticExceptionType acousticExceptionType = AcousticExceptionType.None;
         // Set only when a running task was aborted and reported idle in time; the quick exit then
         // re-infers the state instead of restoring a Draining or Leveling that no longer holds.
         bool waterTaskAborted = false;
         _stateLock.ExecuteLocked("R230WaterFlowManager.AdjustLevel.1", () =>
         {
             _previousState = _instrumentStatus.WaterFlowStatus;
         });

         _logger.Info(string.Format($"Entering AdjustLevel with previousState={_previousState}, targetWaterLevelType={targetWaterLevelType}"));

         // Skipped only when already leveling toward the same setpoint; the result is then Success
         // with no board writes.
         if (_instrumentStatus.WaterFlowStatus == WaterFlowState.Leveling && _acoustic230Controller.GetWaterLevelSetpoint() == targetLevel)
         {
            _logger.Info("R230WaterFlowManager->AdjustLevel() Already adjusting to the target level- just returning to caller");
            LastWaterAdjustResult = WaterAdjustResult.Success;
         }
         else if (CanChangeState())
         {
            // Unlike Circulate, each failure path clears IsBusy itself, and a successful start
            // leaves it true for the board handler to clear.
            IsBusy = true;

            _stateLock.ExecuteLocked("R230WaterFlowManager.AdjustLevel.2", () =>
            {
                _instrumentStatus.WaterFlowStatus = WaterFlowState.LevelingRequested;
            });

            // check to see if need to stop ongoing water-level-control task
            if (_previousState == WaterFlowState.Draining ||
               _previousState == WaterFlowState.Leveling ||
               _previousState == WaterFlowState.Unknown)
            {
               // Failures during the abort, the timeout throw included, pass through the catch
               // below, which clears IsBusy, sets Error and rethrows.
               try
               {
                  if (_acoustic230Controller.WaterTaskIsRunning) // only need to signal AbortWaterLevelControl if task is running
                  {
                     _waterLevelTaskIdle.Reset();              // reset the event to detect the next state back to idle.
                     _acoustic230Controller.AbortWaterLevelControl();
                     // wait up to 6000 ms for task completion to reset water control valves (0.0 <= liters < 5.0) seconds (1.58.XX has max 5 second fill to initiate completion)
                     if (_waterLevelTaskIdle.WaitOne(WATER_FLOW_TASK_ABORT_TIMEOUT) == false)
                     {
                        // Timed out waiting for Water Task to go back to idle state
                        IsBusy = false;

                        _stateLock.ExecuteLocked("R230WaterFlowManager.AdjustLevel.3", () =>
                                    {
                              _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                           });

                        LastWaterAdjustResult = WaterAdjustResult.Timeout;
                        throw new SonoLabAcousticException("AdjustLevel: Instrument timed out " + _previousState.ToDescription() + " and could not start to adjust water level");
                     }
                     waterTaskAborted = true;
                  }
               }
               catch
               {
                  // a board that fails while the request stands leaves it in error, not requested
                  IsBusy = false;
                  _stateLock.ExecuteLocked("R230WaterFlowManager.AdjustLevel.10", () =>
                  {
                     _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                  });
                  throw;
               }
            }

            // Coming from Draining marks the result intercepted, the same value Circulate and
            // ShutOff use.
            if (_previousState == WaterFlowState.Draining)
            {
               LastWaterAdjustResult = WaterAdjustResult.Adjust_Intercepted_By_Circulate;
            }

            // quick exit if already at the target level - nothing to do
            if (targetWaterLevelType != TargetWaterLevelType.FillUntil_and_MIX_UNTIL_TIME && Math.Abs(_instrumentStatus.AverageWaterLevel - targetLevel) <= InstrumentConfiguration.Water_LevelTolerance)
            {
               // FillUntil_and_MIX_UNTIL_TIME always runs the adjustment. For other types, with
               // tolerance 5 and target 500, an average level of 498 differs by 2 and ends here
               // with Success, while 494 differs by 6 and runs the adjustment.
               WaterFlowState restoredState = waterTaskAborted ? InferStateFromInstrument() : _previousState; // the aborted task drains or levels no more
               _logger.Info($"R230WaterFlowManager->AdjustLevel() Already at the target level - Not running adjustment.  WaterFlowStatus restored to {restoredState}");
               IsBusy = false;

               _stateLock.ExecuteLocked("R230WaterFlowManager.AdjustLevel.4", () =>
                           {
                     _instrumentStatus.WaterFlowStatus = restoredState;
                  });

               LastWaterAdjustResult = WaterAdjustResult.Success;

               return;// don't run the adjustment
            }

            try
            {
               // The setpoint, narrowed to float, and the mode are written before
               // StartWaterLevelControl so the task begins with this target.
               _acoustic230Controller.SetWaterLevelSetpoint((float)targetLevel);
               _acoustic230Controller.SetWaterLevelControlMode((ushort)WaterLevelControlMode.AdjustLevel);
            }
            catch (Exception ex)
            {
               IsBusy = false;

               string msg = "AdjustLevel: failed to set water control parameters";
               _logger.Error(msg, ex);

               _stateLock.ExecuteLocked("R230WaterFlowManager.AdjustLevel.5", () =>
                           {
                     _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                  });

               // A failed parameter write is tagged ControlVoltageOutputDisabled, added to the
               // failure list with the board's flags, and recorded as Error.
               acousticExceptionType = AcousticExceptionType.ControlVoltageOutputDisabled;
               SonoLabAcousticException acousticException = new SonoLabAcousticException(msg, ex) { AcousticControllerException = acousticExceptionType };
               AddWaterFlowControlFailure(acousticException, SystemFailureType.WaterLevelController);

               this.LastWaterAdjustResult = WaterAdjustResult.Error;

               throw acousticException;
            }

            try
            {
               //now we can start for the adjustment
               var sw = new Stopwatch();
               // The start call only asks the board to begin; the loop below confirms it by
               // watching WaterLevelTask.Result on the status.
               _acoustic230Controller.StartWaterLevelControl();
               _logger.Info($"AdjustLevel: Instrument starting to change level from {_instrumentStatus.CurrentWaterLevel} to {targetLevel}");

               bool tasActiveDetected = false;
               sw.Start();
               // Polls every 10 ms for up to 1 s, about 100 checks: Active confirms the start, a
               // preconditions error fails at once, and any other result keeps waiting.
               while (sw.ElapsedMilliseconds < 1000) //wait for a maximum of 1 second to determine that the task has started properly
               {
                  InstrumentTaskResult curResult = _instrumentStatus.WaterLevelTask.Result;

                  if (curResult.IsActive())
                  {
                     tasActiveDetected = true;
                     break;
                  }
                  else if (curResult.IsPreConditionsErr())
                  {
                     const string message = "Failure occurred when starting water level adjustment.";
                     IsBusy = false;

                     _stateLock.ExecuteLocked("R230WaterFlowManager.AdjustLevel.6", () =>
                                 {
                           _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                        });

                     acousticExceptionType = AcousticExceptionType.WaterControlCouldNotStartPreConditions;
                     SonoLabAcousticException acousticException = new SonoLabAcousticException(message) { AcousticControllerException = acousticExceptionType };
                     AddWaterFlowControlFailure(acousticException, SystemFailureType.WaterLevelStartAdjustment);

                     _logger.Error($"{message}: WaterFlowControlErrors: {GetWaterFlowControlErrors()}, " +
                                    $"WaterLevelTask.Result: {curResult}, " +
                                    $"WaterFlowStatus: {_instrumentStatus.WaterFlowStatus}, " +
                                  $"BoardStatus: {_instrumentStatus.BoardStatusString}, BoardErrors: {_instrumentStatus.BoardErrorsString}");

                     // A board that refuses to start reports Preconditions_Not_Met rather than a
                     // general error.
                     LastWaterAdjustResult = WaterAdjustResult.Preconditions_Not_Met;
                     throw acousticException;
                  }
                  Thread.Sleep(10);
               }
               sw.Reset();

               if (!tasActiveDetected &&
                   _instrumentStatus.WaterLevelTask.Result != InstrumentTaskResult.Success) // no active detection, and task status is not set
               {
                  string excepMsg = "Failed to detect start of water level adjustment.";
                  IsBusy = false;

                  _stateLock.ExecuteLocked("R230WaterFlowManager.AdjustLevel.7", () =>
                              {
                        _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                     });

                  acousticExceptionType = AcousticExceptionType.WaterControlCouldNotStart;
                  SonoLabAcousticException acousticException = new SonoLabAcousticException(excepMsg) { AcousticControllerException = acousticExceptionType };
                  AddWaterFlowControlFailure(acousticException, SystemFailureType.WaterLevelController);

                  _logger.Error($"{excepMsg}: WaterFlowControlErrors: {GetWaterFlowControlErrors()}, " +
                                 $"WaterLevelTask.Result: {_instrumentStatus.WaterLevelTask.Result}, " +
                                 $"WaterFlowStatus: {_instrumentStatus.WaterFlowStatus}, " +
                               $"BoardStatus: {_instrumentStatus.BoardStatusString}, BoardErrors: {_instrumentStatus.BoardErrorsString}");

                  LastWaterAdjustResult = WaterAdjustResult.Error;
                  throw acousticException;
               }
            }
            catch (Exception ex) when (ex is SonoLabAcousticException == false)
            {
               // Exceptions already built as SonoLabAcousticException above pass through
               // unchanged; any other failure sets Error and is wrapped with the original kept as
               // inner exception.
               IsBusy = false;

               _stateLock.ExecuteLocked("R230WaterFlowManager.AdjustLevel.8", () =>
                           {
                     _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                  });

               throw new SonoLabAcousticException("AdjustLevel: failed to start Water Level adjustment\n " + ex.Message, ex);
            }

            // Leveling is written only while the task has not reported Success; a finished task's
            // state is left to the board handler.
            if (_instrumentStatus.WaterLevelTask.Result != InstrumentTaskResult.Success)
            {
                _stateLock.ExecuteLocked("R230WaterFlowManager.AdjustLevel.9", () =>
                {
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.Leveling;
                });
            }
         }
         else
         {
            _logger.Info(string.Format("Cannot start leveling when another water control state was already requested.{0}", _previousState));
         }
      }


      /// <summary>
      /// Sets the instrument to Drain mode with the given parameters.
      /// </summary>
      public void Drain()
      {
         AcousticExceptionType acousticExceptionType = AcousticExceptionType.None;

        _stateLock.ExecuteLocked("R230WaterFlowManager.Drain.0", () => 
        {
            _previousState = _instrumentStatus.WaterFlowStatus;
        });

         // Already draining counts as Success with no board writes.
         if (_instrumentStatus.WaterFlowStatus == WaterFlowState.Draining)
         {
            _logger.Info("R230WaterFlowManager->Drain() Already draining - just returning to caller");
            LastWaterAdjustResult = WaterAdjustResult.Success;
         }
         else if (CanChangeState())
         {
            IsBusy = true;

            _stateLock.ExecuteLocked("R230WaterFlowManager.Drain.1", () =>
            {
                _instrumentStatus.WaterFlowStatus = WaterFlowState.DrainingRequested;
            });

            // check to see if need to stop ongoing water-level-control task
            if (_previousState == WaterFlowState.Leveling || _previousState == WaterFlowState.Unknown)
            {
               // Only Leveling or Unknown can leave a running task here, because an entry state of
               // Draining returned above.
               try
               {
                  if (_acoustic230Controller.WaterTaskIsRunning) // only need to signal AbortWaterLevelControl if task is running
                  {
                     _waterLevelTaskIdle.Reset();              // reset the event to detect the next state back to idle.
                     _acoustic230Controller.AbortWaterLevelControl();
                     // wait up to 6000 ms for task completion to reset water control valves (0.0 <= liters < 5.0) seconds (1.58.XX has max 5 second fill to initiate completion)
                     if (_waterLevelTaskIdle.WaitOne(WATER_FLOW_TASK_ABORT_TIMEOUT) == false)
                     {
                        // Timed out waiting for Water Task to go back to idle state
                        string msg = "Drain: Instrument timed out " + _previousState.ToDescription() + " and could not start to drain";
                        IsBusy = false;

                        _stateLock.ExecuteLocked("R230WaterFlowManager.Drain.2", () =>
                                    {
                              _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                           });

                        // A timed-out abort is tagged ControlVoltageOutputDisabled with result
                        // Timeout; the throw then passes the catch below, which sets Error again
                        // and rethrows.
                        acousticExceptionType = AcousticExceptionType.ControlVoltageOutputDisabled;
                        SonoLabAcousticException acousticException = new SonoLabAcousticException(msg) { AcousticControllerException = acousticExceptionType };
                        AddWaterFlowControlFailure(acousticException, SystemFailureType.WaterLevelController);

                        _logger.Error($"{msg}: WaterFlowControlErrors: {GetWaterFlowControlErrors()}\n" +
                                       $"WaterLevelTask.Result: {_instrumentStatus.WaterLevelTask.Result}, " +
                                       $"WaterFlowStatus: {_instrumentStatus.WaterFlowStatus}, " +
                                     $"BoardStatus: {_instrumentStatus.BoardStatusString}, BoardErrors: {_instrumentStatus.BoardErrorsString}");
                        LastWaterAdjustResult = WaterAdjustResult.Timeout;
                        throw acousticException;
                     }
                  }
               }
               catch
               {
                  // a board that fails while the request stands leaves it in error, not requested
                  IsBusy = false;
                  _stateLock.ExecuteLocked("R230WaterFlowManager.Drain.8", () =>
                  {
                     _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                  });
                  throw;
               }
            }

            // An interrupted level adjustment is marked intercepted before the drain starts.
            if (_previousState == WaterFlowState.Leveling)
            {
               LastWaterAdjustResult = WaterAdjustResult.Adjust_Intercepted_By_Circulate;
            }

            try
            {
               // Draining needs no setpoint; only the mode changes before the start call.
               _acoustic230Controller.SetWaterLevelControlMode((ushort)WaterLevelControlMode.Drain);

            }
            catch (Exception ex)
            {
               IsBusy = false;

               _stateLock.ExecuteLocked("R230WaterFlowManager.Drain.3", () =>
                           {
                     _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                  });

               string msg = "Drain: failed to set water control mode";
               _logger.Error(msg, ex);

               acousticExceptionType = AcousticExceptionType.ControlVoltageOutputDisabled;
               SonoLabAcousticException acousticException = new SonoLabAcousticException(msg, ex) { AcousticControllerException = acousticExceptionType };
               AddWaterFlowControlFailure(acousticException, SystemFailureType.WaterLevelController);

               this.LastWaterAdjustResult = WaterAdjustResult.Error;

               throw acousticException;
            }
            try
            {
               //now we can start for the adjustment
               var sw = new Stopwatch();
               _acoustic230Controller.StartWaterLevelControl();
               _logger.Info("Drain: Instrument starting to drain");

               bool tasActiveDetected = false;
               sw.Start();
               // Same confirmation as AdjustLevel: about 100 polls at 10 ms, ending on Active, a
               // preconditions error, or 1 s.
               while (sw.ElapsedMilliseconds < 1000) //wait for a maximum of 1 second to determine that the task has started properly
               {
                  InstrumentTaskResult curResult = _instrumentStatus.WaterLevelTask.Result;

                  if (curResult.IsActive())
                  {
                     tasActiveDetected = true;
                     break;
                  }
                  else if (curResult.IsPreConditionsErr())
                  {
                     const string msg = "Failure occurred when starting draining.";
                     IsBusy = false;

                     _stateLock.ExecuteLocked("R230WaterFlowManager.Drain.4", () =>
                                 {
                           _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                        });

                     acousticExceptionType = AcousticExceptionType.WaterControlCouldNotStartPreConditions;
                     SonoLabAcousticException acousticException = new SonoLabAcousticException(msg) { AcousticControllerException = acousticExceptionType };
                     AddWaterFlowControlFailure(acousticException, SystemFailureType.WaterLevelStartAdjustment);

                     _logger.Error($"{msg}: WaterFlowControlErrors: {GetWaterFlowControlErrors()}, " +
                                    $"WaterLevelTask.Result: {curResult}, WaterFlowStatus: {_instrumentStatus.WaterFlowStatus}, " +
                                  $"BoardStatus: {_instrumentStatus.BoardStatusString}, BoardErrors: {_instrumentStatus.BoardErrorsString}");
                     LastWaterAdjustResult = WaterAdjustResult.Preconditions_Not_Met;
                     throw acousticException;
                  }
                  Thread.Sleep(10);
               }
               sw.Reset();

               if (!tasActiveDetected &&
                   _instrumentStatus.WaterLevelTask.Result != InstrumentTaskResult.Success) // no active detection, and task status is not set
               {
                  string msg = "Failed to detect start of draining.";
                  IsBusy = false;

                  _stateLock.ExecuteLocked("R230WaterFlowManager.Drain.5", () =>
                              {
                        _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                     });

                  acousticExceptionType = AcousticExceptionType.WaterControlCouldNotStart;
                  SonoLabAcousticException acousticException = new SonoLabAcousticException(msg) { AcousticControllerException = acousticExceptionType };
                  AddWaterFlowControlFailure(acousticException, SystemFailureType.WaterLevelController);

                  _logger.Error($"{msg}: WaterFlowControlErrors: {GetWaterFlowControlErrors()}, " +
                                 $"WaterLevelTask.Result: {_instrumentStatus.WaterLevelTask.Result}, " +
                                 $"WaterFlowStatus: {_instrumentStatus.WaterFlowStatus}, " +
                               $"BoardStatus: {_instrumentStatus.BoardStatusString}, BoardErrors: {_instrumentStatus.BoardErrorsString}");

                  // Unlike AdjustLevel, a drain that is never seen starting records Timeout rather
                  // than Error.
                  LastWaterAdjustResult = WaterAdjustResult.Timeout;
                  throw acousticException;
               }
            }
            catch (Exception ex) when (ex is SonoLabAcousticException == false)
            {
               IsBusy = false;

               _stateLock.ExecuteLocked("R230WaterFlowManager.Drain.6", () =>
                           {
                     _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                  });

               _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;

               // Non-acoustic start failures here also record Error as the result before being
               // wrapped.
               LastWaterAdjustResult = WaterAdjustResult.Error;

               throw new SonoLabAcousticException("Drain: failed to start Water Level drain\n " + ex.Message, ex);
            }

            // Draining is written only while the task has not reported Success, as in AdjustLevel.
            if (_instrumentStatus.WaterLevelTask.Result != InstrumentTaskResult.Success)
            {
                _stateLock.ExecuteLocked("R230WaterFlowManager.Drain.7", () =>
                {
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.Draining;
                });
            }
         }
         else
         {
            _logger.Info(string.Format("Cannot start draining when another water control state was already requested.{0}", _previousState));
         }

      }

      /// <summary>
      /// Turns all water flow or circulation control off, and returns the instrument to ambient level.
      /// </summary>
      public void ShutOff()
      {
         _stateLock.ExecuteLocked("R230WaterFlowManager.ShutOff.1", () =>
         {
            _previousState = _instrumentStatus.WaterFlowStatus;
         });

         // IsBusy is raised before the CanChangeState check, so even the refused case sets it
         // briefly; the finally clears it on every exit.
         IsBusy = true;

         try
         {
            // There is no already-off shortcut, so the valves and pump are written again even when
            // the state is Off.
            if (CanChangeState())
            {
               _stateLock.ExecuteLocked("R230WaterFlowManager.ShutOff.2", () =>
                           {
                     _instrumentStatus.WaterFlowStatus = WaterFlowState.OffRequested;
                  });

               // check to see if need to stop ongoing water-level-control task
               if (_previousState == WaterFlowState.Draining ||
                   _previousState == WaterFlowState.Leveling ||
                   _previousState == WaterFlowState.Unknown)
               {
                  if (_acoustic230Controller.WaterTaskIsRunning) // only need to signal AbortWaterLevelControl if task is running
                  {
                     _waterLevelTaskIdle.Reset();              // reset the event to detect the next state back to idle, didn't use WaitHandle.WaitAll since I don't want to wait forever
                     _acoustic230Controller.AbortWaterLevelControl();
                     // wait up to 6000 ms for task completion to reset water control valves (0.0 <= liters < 5.0) seconds (1.58.XX has max 5 second fill to initiate completion)
                     if (_waterLevelTaskIdle.WaitOne(WATER_FLOW_TASK_ABORT_TIMEOUT) == false)
                     {
                        // Timed out waiting for Water Task to go back to idle state
                        _stateLock.ExecuteLocked("R230WaterFlowManager.ShutOff.3", () =>
                                    {
                              _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                           });

                        throw new SonoLabAcousticException("ShutOff: Instrument timed out " + _previousState.ToDescription() + " and could not stop the water flow");
                     }
                  }
               }

               try
               {
                  // now we can start the water 'shutoff' operation.
                  _acoustic230Controller.SetSupplyValve(false);
                  _acoustic230Controller.SetWasteValve(false);

                  // With both valves closed and the pump stopped, nothing fills, drains or
                  // circulates, matching the Off state set below.
                  TurnCirculationOn(false);

                  if (_previousState.IsAdjustingLevel())
                  {
                     LastWaterAdjustResult = WaterAdjustResult.Adjust_Intercepted_By_Circulate;
                  }

                  _logger.Info("ShutOff: Instrument water flow turned off");
               }
               catch (Exception ex)
               {
                  _stateLock.ExecuteLocked("R230WaterFlowManager.ShutOff.4", () =>
                              {
                        _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
                     });

                  string msg = "ShutOff: failed to stop water flow.";
                  _logger.Error(msg + " " + ex.Message + ", BoardStatus: " + _instrumentStatus.BoardStatusString + ", BoardErrors: " + _instrumentStatus.BoardErrorsString);

                  if (ex is SonoLabAcousticSetValueFailedException)
                  {
                     throw new SonoLabAcousticSetValueFailedException(msg + Environment.NewLine + ex.Message);
                  }

                  throw new SonoLabAcousticException(msg + Environment.NewLine + ex.Message);
               }

               _stateLock.ExecuteLocked("R230WaterFlowManager.ShutOff.5", () =>
               {
                  _instrumentStatus.WaterFlowStatus = WaterFlowState.Off;
               });
            }
            else
            {
               _logger.Info(string.Format("Cannot stop water flow when another water control state was already requested.{0}", _previousState));
            }

         }
         catch
         {
            // a board that fails while the request stands leaves it in error, not requested
            _stateLock.ExecuteLocked("R230WaterFlowManager.ShutOff.6", () =>
            {
               // Reached by the timeout throw and the rethrown valve failures alike; the status is
               // set to Error once more and the exception goes out unchanged.
               _instrumentStatus.WaterFlowStatus = WaterFlowState.Error;
            });
            throw;
         }
         finally
         {
            IsBusy = false;
         }
      }


      /// <summary>
      /// Set the LowWaterPressure parameters for water level.
      /// </summary>
      public void SetLowWaterPressureParameters()
      {
         // Only an overridden low-pressure limit is sent to the board; otherwise no limit is
         // written.
         if (ConfigurationOverrides.IsOverridden(() => InstrumentConfiguration.Water_PressureLowLimit))
         {
            _acoustic230Controller.SetWaterPressure_ErrLimitLow(InstrumentConfiguration.Water_PressureLowLimit);
         }
      }
#endregion IWaterFlowManager
   }
}
