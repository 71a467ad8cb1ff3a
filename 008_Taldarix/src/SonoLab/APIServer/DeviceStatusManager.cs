/*
 * Builds the status snapshot that the API server returns. It reads instrument status, method,
 * motion, water, degas, power and schedule data at the moment GetDeviceStatus is called. Event
 * handlers keep three pieces of local state between calls: the water state, a water-adjustment
 * failure flag and a treatment-power message. ComputeMessages turns the flag, the power message
 * and several instrument faults into text. Those handlers run only between Enable and Disable.
 * While a manual fill is in progress, two more events are subscribed until the fill is satisfied
 * or aborted. RunMotionAction marks the device as moving for as long as its action runs.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;
using Taldarix.SonoLab.MethodManager;
using Taldarix.SonoLab.Scheduler;
using Prism.Events;
using System;
using System.Text;

namespace Taldarix.SonoLab.APIServer
{
  public class DeviceStatusManager : IDeviceStatusManager
  {
    private static readonly ILogger _logger = LoggerManager.GetLogger();

    /// <summary>
    /// Reported as the device Name in every status, because no name is read from any source.
    /// </summary>
    private const string NOT_APPLICABLE = "N/A";

    private readonly IEventAggregator _eventAggregator;
    private readonly ICurrentMethodManager _currentMethodManager;
    private readonly IMethodRunner _methodRunner;
    private readonly IRemainingRunTimeManager _remainingTreatmentTimeManager;
    private readonly IDegasTimeManager _degasManager;
    private readonly IInstrumentStatus _instrumentStatus;
    private readonly IInstrument _instrument;
    private readonly IScheduleRepository _scheduleRepository;
    private readonly ISystemStatusManager _systemStatusManager;
    private readonly IMotionController _motionController;
    private readonly IPowerDisplayManager _powerDisplayManager;
    /// <summary>
    /// True only while RunMotionAction is running an action. GetDeviceStatus ORs it with the motion
    /// controller's own flag.
    /// </summary>
    private bool _inMotion = false;
    /// <summary>
    /// The water state that GetDeviceStatus reports. It stays at MANUAL_WATER_FILL from a
    /// manual-fill request until that fill is satisfied or aborted, whatever flow events arrive in
    /// between.
    /// </summary>
    private WaterState _waterState;
    /// <summary>
    /// The mapping of the most recent flow-state event, recorded even during a manual fill. It
    /// becomes _waterState again when the manual fill ends.
    /// </summary>
    private WaterState _lastWaterStateReported;
    private string _sonoLabVersion;

    /// <summary>
    /// Set when a water adjustment fails while no method is executing. It is cleared by the next
    /// flow-state event other than Unknown, as long as no manual fill is in progress.
    /// </summary>
    private bool _waterAdjustmentFailure = false;
    /// <summary>
    /// Holds the latest treatment-power warning until GetDeviceStatus sees the method state READY
    /// or IDLE.
    /// </summary>
    private string _treatmentPowerOutOfRangeMsg = string.Empty;

    public DeviceStatusManager(
      IEventAggregator eventAggregator,
      IInstrumentStatus instrumentStatus ,
      IMethodRunner methodRunner ,
      ICurrentMethodManager currentMethodManager,
      IRemainingRunTimeManager remainingTreatmentTimeManager,
      IDegasTimeManager remainingDegasManager,
      IInstrument instrument,
      IScheduleRepository scheduleRepository,
      ISystemStatusManager systemStatusManager,
      IMotionController motionController,
      IPowerDisplayManager powerDisplayManager)
    {
      _eventAggregator = eventAggregator;
      _instrumentStatus = instrumentStatus;
      _methodRunner = methodRunner;
      _currentMethodManager = currentMethodManager;
      _remainingTreatmentTimeManager = remainingTreatmentTimeManager;
      _degasManager = remainingDegasManager;
      _instrument = instrument;
      _scheduleRepository = scheduleRepository;
      _systemStatusManager = systemStatusManager;
      _motionController = motionController;
      _powerDisplayManager = powerDisplayManager;
      // The version is read once here and reused by every status.
      _sonoLabVersion = Standards.Instance.ApplicationVersionFull;
      _powerDisplayManager = powerDisplayManager;
    }

    /// <summary>
    /// The same handler references must reach Subscribe here and Unsubscribe in Disable, so that
    /// Disable can remove exactly these subscriptions.
    /// </summary>
    public void Enable()
    {
      _eventAggregator.GetEvent<StatusWaterFlowStateChanged>().Subscribe(HandleStatusWaterManagerStateChanged);
      _eventAggregator.GetEvent<StatusWaterManualFillRequired>().Subscribe(HandleManualFillRequired);
      _eventAggregator.GetEvent<StatusWaterAdjustmentFailed>().Subscribe(HandleWaterAdjustmentFailed);
      _eventAggregator.GetEvent<TreatmentOutputOutOfRange>().Subscribe(HandleTreatmentOutOfRange);
    }

    public void Disable()
    {
      _eventAggregator.GetEvent<StatusWaterFlowStateChanged>().Unsubscribe(HandleStatusWaterManagerStateChanged);
      _eventAggregator.GetEvent<StatusWaterManualFillRequired>().Unsubscribe(HandleManualFillRequired);
      _eventAggregator.GetEvent<StatusWaterAdjustmentFailed>().Unsubscribe(HandleWaterAdjustmentFailed);
      _eventAggregator.GetEvent<TreatmentOutputOutOfRange>().Unsubscribe(HandleTreatmentOutOfRange);
    }

    /// <summary>
    /// A null tag gives an empty string, so the caller writes a blank line for it.
    /// </summary>
    private string FormatRFIDTagInfo(IScannedTag scannedTag, bool formattingSerialNumber)
    {
      if (scannedTag == null)
        return string.Empty;

      if (formattingSerialNumber)
        return scannedTag.FormatSerialNumber();

      return scannedTag.FormatLotNumber();
    }

    /// <summary>
    /// AppendLine puts each tag's text on its own line, newline included. With two tags the result
    /// is "lot1", a newline, "lot2" and a newline. A null or empty tag list gives an empty string.
    /// </summary>
    private string FormatScannedTags(bool formattingSerialNumber)
    {
      if (_instrumentStatus.ScannedTags == null || _instrumentStatus.ScannedTags.Count == 0)
        return string.Empty;

      StringBuilder sb = new StringBuilder();

      foreach (IScannedTag scannedTag in _instrumentStatus.ScannedTags)
      {
        sb.AppendLine(FormatRFIDTagInfo(scannedTag, formattingSerialNumber));
      }

      return sb.ToString();
    }

    /// <summary>
    /// The whole snapshot is built inside LogIfExcessiveDuration, which logs under this method's
    /// name if building takes longer than expectedMaxDuration.
    /// </summary>
    public SonoLab.APIClient.Interfaces.DeviceStatus GetDeviceStatus()
    {
      return ExcessiveDurationHelper.LogIfExcessiveDuration<SonoLab.APIClient.Interfaces.DeviceStatus>(
        () =>
        {
        SonoLab.APIClient.Interfaces.DeviceStatus deviceStatus = new SonoLab.APIClient.Interfaces.DeviceStatus();

        deviceStatus.SonoLabVersion = _sonoLabVersion;
        deviceStatus.Model = _instrument.InstrumentModel;
        deviceStatus.SerialNumber = _instrument.InstrumentSerialNumber;
        deviceStatus.Name = NOT_APPLICABLE;
        deviceStatus.CurrentMethod = _currentMethodManager.CurrentMethodName ?? "";
        // This conversion throws SonoLabInvalidStateException for a state that has no API name,
        // and the exception leaves GetDeviceStatus.
        var methodState = GetAPIClientMethodState();
        deviceStatus.MethodState = methodState;

        string errMsg = _methodRunner.MethodErrorMessage;
        // Pauses are reported to clients as a stopped method. When the runner records a pause, the
        // state reads as stopped and no error text exists, a fixed explanation takes the place of
        // the empty failure info.
        if (_methodRunner.MethodWasPaused && methodState.IsStopped() && string.IsNullOrEmpty(errMsg))
        {
          errMsg = "The method was paused during the run";
        }
        deviceStatus.MethodFailureInfo = errMsg;

        deviceStatus.RFIDLotNumber = FormatScannedTags(false);
        deviceStatus.RFIDSerialNumber = FormatScannedTags(true);

        deviceStatus.RemainingTreatmentTime = _remainingTreatmentTimeManager.RemainingRunTime;

        // The device counts as moving during a RunMotionAction call or whenever the motion
        // controller reports motion.
        deviceStatus.InMotion = _inMotion || _motionController.IsInMotion();
        // Moving is allowed only when nothing is in motion and the internal method state is not
        // executing.
        deviceStatus.CanMove = !deviceStatus.InMotion && _instrumentStatus.CurrentMethodState.IsntExecuting();
        deviceStatus.LastMoveResult = ToAPIMoveResult(_instrument.LastMoveResult);

        deviceStatus.CurrentBathTemp = _instrumentStatus.CurrentWaterTemp;
        deviceStatus.CurrentPower = _powerDisplayManager.CurrentPower;
        deviceStatus.WaterLevel = _instrumentStatus.CurrentWaterLevel;
        deviceStatus.IsConnected = _instrumentStatus.AcousticsConnected;
        deviceStatus.IsHomed = _instrumentStatus.IsHomeEstablished;
        deviceStatus.LightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
        deviceStatus.TemperatureSetpoint = _instrumentStatus.TempSetpoint;
        deviceStatus.IsWaterDegassed = _instrumentStatus.WaterIsDegassed;
        deviceStatus.IsCoverOpen = _instrumentStatus.DoorOrCoverOpen;
        deviceStatus.IsLightOn = _instrumentStatus.LightOn;
        deviceStatus.IsDegasPumpOn = _instrumentStatus.DegasPumpOn;
        deviceStatus.IsUVLightOk = !_instrumentStatus.UvDetectFault;
        deviceStatus.IsDegasOverridden = _instrumentStatus.OverrideDegas;
        deviceStatus.IsTempOverridden = _instrumentStatus.OverrideTemp;
        // This is the final value: an overridden degas counts as degassed, and it replaces the
        // plain reading assigned above.
        deviceStatus.IsWaterDegassed = deviceStatus.IsDegasOverridden || _instrumentStatus.WaterIsDegassed;
        // When the temperature is overridden, it counts as OK. Otherwise it must be neither too
        // high nor too low for the method, and temperature control must have no fault.
        deviceStatus.WaterTempOk = deviceStatus.IsTempOverridden ||
          (!_instrumentStatus.MethodWaterTempTooHigh && !_instrumentStatus.MethodWaterTempTooLow && !_instrumentStatus.TemperatureControlFault);

        // The level is OK only when it is neither too high nor too low and no water-adjust timeout
        // is flagged.
        deviceStatus.WaterLevelOk = !_instrumentStatus.WaterLevelTooHigh && !_instrumentStatus.WaterLevelTooLow && !_instrumentStatus.WaterAdjustTimeout;
        deviceStatus.WaterState = _waterState;
        // The value is converted by enum name, so Enum.Parse throws ArgumentException if the
        // internal result has no API member with the same name.
        deviceStatus.LastWaterAdjustResult = (APIClient.Interfaces.WaterAdjustResult)Enum.Parse(typeof(APIClient.Interfaces.WaterAdjustResult), _instrument.LastWaterAdjustResult.ToString());

        // The cast drops fractional seconds, so 90.9 seconds remaining is reported as 90.
        deviceStatus.DegasTimeRemaining = (int)_degasManager.DegasTimeRemaining.TotalSeconds;

        deviceStatus.AutoFillIsEnabled = _scheduleRepository.PeriodicFillIsEnabled;
        deviceStatus.ScheduleIsEnabled = _scheduleRepository.ScheduleIsEnabled;

        // A method may run only when system status is not Error, acoustics are connected and
        // CanMove holds. CanMove means nothing is moving and no method is executing. There must
        // also be no temperature-control fault and no consumable-based method selection.
        deviceStatus.IsMethodAllowedToRun = _systemStatusManager.SystemStatus != OkWarningError.Error &&
          deviceStatus.IsConnected &&
          deviceStatus.CanMove &&
          !_instrumentStatus.TemperatureControlFault &&
          !_instrumentStatus.ConsumableBasedMethodSelection;
        // The messages are computed before the power message is cleared below. A poll that first
        // sees READY or IDLE therefore still carries the warning, and the next poll does not,
        // unless a new out-of-range event arrives.
        deviceStatus.Messages = ComputeMessages();


        if(methodState == APIClient.Interfaces.MethodState.READY || methodState == APIClient.Interfaces.MethodState.IDLE)
        {
          _treatmentPowerOutOfRangeMsg = string.Empty;
        }
        
        // The type, state and origin are read from CurrentActivityManager.CurrentActivity in three
        // separate reads.
        deviceStatus.ActivityType = CurrentActivityManager.CurrentActivity.Type.ToString();
        deviceStatus.ActivityState = CurrentActivityManager.CurrentActivity.State.ToString();
        deviceStatus.ActivityOrigin = CurrentActivityManager.CurrentActivity.Origin.ToString();

        return deviceStatus;
        }, nameof(DeviceStatusManager) + ".GetDeviceStatus", _logger, expectedMaxDuration: 10000);
    }

    /// <summary>
    /// Appends one text for each active condition in a fixed order: encoders, water pressure,
    /// chiller, water-fill failure, then treatment power. The encoder, pressure and chiller texts
    /// each end with '|'. With no active condition the result is an empty string.
    /// </summary>
    private string ComputeMessages()
    {
      string msgs = "";

      // The axes reported out of tolerance are inserted into the text.
      if (_instrumentStatus.EncoderStates.HasAxisOutOfTolerance())
      {
        msgs +=
          "The encoders of the following axes are out of tolerance and have been disabled: " +
          _instrumentStatus.EncoderStates.GetAxesOutOfTolerance() +
          Environment.NewLine +
          "The instrument can be used, but please contact Taldarix Service to address the issue.|";
      }

      if (_instrumentStatus.WaterPressureTooLow)
      {
        msgs +=
          "Critical Error Occurred:Low water pressure detected detected, circulation pump has been shut off." +
          Environment.NewLine +
          "Once resolved, this error can be reset from the System Status dialog, if the issue persists, contact Taldarix Service.|";
      }

      if (_instrumentStatus.CriticalChillerError)
      {
        msgs +=
          "Critical Error Occurred: Low circulation flow detected, circulation pump has been turned off." +
          Environment.NewLine +
          "Once resolved, this error can be reset from the System Status dialog, if the issue persists, contact Taldarix Service.|";

      }

      // The flag is set by HandleWaterAdjustmentFailed and cleared in
      // HandleStatusWaterManagerStateChanged.
      if (_waterAdjustmentFailure)
      {
        msgs += "The system has detected a problem with the water fill function, " +
          "If the issue persists, contact Taldarix Service. " +
          "Ensuring Periodic Fill is turned off. " +
          "It can be turned on by the SonoLab admin from the Schedule Tab";
      }

      if (!string.IsNullOrEmpty(_treatmentPowerOutOfRangeMsg))
      {
        msgs += _treatmentPowerOutOfRangeMsg;
      }

      return msgs;
    }

    /// <summary>
    /// Any state other than the two pause states must have an API member of exactly the same name.
    /// A state without one raises SonoLabInvalidStateException.
    /// </summary>
    private APIClient.Interfaces.MethodState GetAPIClientMethodState()
    {
      Common.Interfaces.MethodState internalMethodState = _instrumentStatus.CurrentMethodState;
      Taldarix.SonoLab.APIClient.Interfaces.MethodState convertedMethodState;

      // The internal method state can be either STATE_PAUSE or STATE_PAUSE_PENDING, and ServiceController converts them both into MethodState.STOPPED
      if (internalMethodState == Common.Interfaces.MethodState.Paused || internalMethodState == Common.Interfaces.MethodState.PauseRequested)
      {
        convertedMethodState = Taldarix.SonoLab.APIClient.Interfaces.MethodState.STOPPED;
      }
      else
      {
        string methodStateString = internalMethodState.ToString();
        if (Enum.TryParse(methodStateString, out Taldarix.SonoLab.APIClient.Interfaces.MethodState apiClientMethodState))
        {
          convertedMethodState = apiClientMethodState;
        }
        else
        {
          throw new SonoLabInvalidStateException("Can't convert internal method state " + methodStateString + " to APIClient.Interfaces.MethodState");
        }
      }

      return convertedMethodState;
    }

    /// <summary>
    /// Groups internal move results into the smaller set of API results. For example, a
    /// light-curtain breach, an open cover or door, a manual stop and an aborted activity all
    /// become EmergencyStop.
    /// </summary>
    private static APIClient.Interfaces.MoveResult ToAPIMoveResult(Common.Interfaces.MoveResult moveResult)
    {
      switch (moveResult)
      {
        case Common.Interfaces.MoveResult.MoveSucceeded:
        case Common.Interfaces.MoveResult.EncoderDifferencesIgnored:
          return APIClient.Interfaces.MoveResult.MoveCompleted;
        case Common.Interfaces.MoveResult.MoveNotStarted:
        case Common.Interfaces.MoveResult.CannotMoveToStartNotEnoughWater:
          return APIClient.Interfaces.MoveResult.MoveBlocked;
        case Common.Interfaces.MoveResult.MoveStoppedByLimit:
          return APIClient.Interfaces.MoveResult.TargetNotReachable;
        case Common.Interfaces.MoveResult.LightCurtainBreachStoppedMove:
        case Common.Interfaces.MoveResult.CoverOrDoorOpenedStoppedMove:
        case Common.Interfaces.MoveResult.MoveStoppedManually:
        case Common.Interfaces.MoveResult.ActivityAborted:
          return APIClient.Interfaces.MoveResult.EmergencyStop;
        case Common.Interfaces.MoveResult.OtherMoveFailure:
          return APIClient.Interfaces.MoveResult.ActuatorFailure;
        default:
          // None, MoveInProgress, MoveNotRequired: the same name in both
          return (APIClient.Interfaces.MoveResult)Enum.Parse(typeof(APIClient.Interfaces.MoveResult), moveResult.ToString());
      }
    }

    /// <summary>
    /// The finally block clears the flag even when the action throws. The flag is a single bool and
    /// not a count, so the first call to finish clears it.
    /// </summary>
    public void RunMotionAction(Action action)
    {
      try
      {
        _inMotion = true;
        action.Invoke();
      }
      finally
      {
        _inMotion = false;
      }
    }

    private void HandleStatusWaterManagerStateChanged(WaterFlowState state)
    {
      // This is recorded before the manual-fill check, so that ending a manual fill restores the
      // newest reported state and not the one from before the fill.
      _lastWaterStateReported = WaterFlowStateToWaterState(state);

      // Once manual water fill mode has started don't overwrite the state.
      if (_waterState == WaterState.MANUAL_WATER_FILL)
        return;

      // States not listed here leave _waterState unchanged. WaterFlowStateToWaterState differs,
      // because it maps unlisted states to UNKNOWN.
      switch(state)
      {
        case WaterFlowState.FillInterrupted:
          _waterState = WaterState.UNAVAILABLE;
          break;

        case WaterFlowState.LevelingRequested:
        case WaterFlowState.Leveling:
        case WaterFlowState.Filling:
        case WaterFlowState.FillingRequested:
          _waterState = WaterState.ADJUSTING;
          break;

        case WaterFlowState.Circulating:
          _waterState = WaterState.SATISFIED;
          break;

        case WaterFlowState.Error:
          _waterState = WaterState.ERROR;
          break;

        case WaterFlowState.Unknown:
          _waterState = WaterState.UNKNOWN;
          break;
      }

      // Clear the water adjustment failure message
      if(state != WaterFlowState.Unknown)
      {
        _waterAdjustmentFailure = false;
      }
    }

    /// <summary>
    /// Used only to record _lastWaterStateReported. Any state not listed maps to UNKNOWN.
    /// </summary>
    private WaterState WaterFlowStateToWaterState(WaterFlowState state)
    {
      switch (state)
      {
        case WaterFlowState.FillInterrupted:
          return WaterState.UNAVAILABLE;

        case WaterFlowState.LevelingRequested:
        case WaterFlowState.Leveling:
        case WaterFlowState.Filling:
        case WaterFlowState.FillingRequested:
          return WaterState.ADJUSTING;

        case WaterFlowState.Circulating:
          return WaterState.SATISFIED;

        case WaterFlowState.Error:
          return WaterState.ERROR;

        default:
          return WaterState.UNKNOWN;
      }
    }

    private void HandleWaterAdjustmentFailed()
    {
      // Ignore any failures while a method is running
      if (_instrumentStatus.CurrentMethodState.IsntExecuting())
      {
        _waterAdjustmentFailure = true;
      }
    }

    private void HandleTreatmentOutOfRange(TreatmentOutputOutOfRangeEventArg eventArg)
    {
      // For PowerTooHigh true and DelayedPause false the result is "Treatment power consistently
      // above acceptable target AIP range.Method will pause. If the issue persists, contact
      // Taldarix Service". Each event replaces the previous text.
      string msg = eventArg.PowerTooHigh ? "Treatment power consistently above acceptable target AIP range." :
        "Treatment power consistently below acceptable target AIP range.";

      if (eventArg.DelayedPause)
      {
        msg += "Current scan will finish before pausing.";
      }
      else
      {
        msg += "Method will pause.";
      }

      msg += " If the issue persists, contact Taldarix Service";

      _treatmentPowerOutOfRangeMsg = msg;
    }

    private void HandleManualFillRequired(ManualFillRequirements requirements)
    {
      // The state is held at MANUAL_WATER_FILL until one of the two handlers subscribed here
      // restores _lastWaterStateReported and removes both subscriptions.
      _waterState = WaterState.MANUAL_WATER_FILL;
      _eventAggregator.GetEvent<StatusWaterManualFillSatisfied>().Subscribe(HandleManualFillSatisfied);
      _eventAggregator.GetEvent<StatusWaterManualFillAborted>().Subscribe(HandleManualFillAborted);
    }

    private void HandleManualFillSatisfied(bool manualFillSatisfied)
    {
      // A false value is ignored, so the manual-fill state and both subscriptions remain.
      if(manualFillSatisfied)
      {
        _eventAggregator.GetEvent<StatusWaterManualFillSatisfied>().Unsubscribe(HandleManualFillSatisfied);
        _eventAggregator.GetEvent<StatusWaterManualFillAborted>().Unsubscribe(HandleManualFillAborted);
        _waterState = _lastWaterStateReported;
      }
    }

    private void HandleManualFillAborted()
    {
      // An abort always ends the manual fill, with no condition checked.
      _eventAggregator.GetEvent<StatusWaterManualFillSatisfied>().Unsubscribe(HandleManualFillSatisfied);
      _eventAggregator.GetEvent<StatusWaterManualFillAborted>().Unsubscribe(HandleManualFillAborted);
      _waterState = _lastWaterStateReported;
    }
  }
}
