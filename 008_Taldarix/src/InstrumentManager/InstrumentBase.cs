/*
 * Provides the shared behaviour of an instrument by wrapping a motion controller, an RFID reader,
 * a water-flow manager and a shared status object, and by delegating most hardware calls to them.
 * Moves run inside ExecuteMotion, which keeps the status InMotion flag set across nested calls
 * with a depth counter. MoveTo hands the actual path to the derived class's MoveToWithRetries, and
 * the retry helpers give the Retryer predicates that decide which exceptions may be retried.
 * ScanRFIDTag repeats reads in rounds, with an optional controller reset between rounds, and then
 * validates the tag. PrepareToRunMethod saves the frequency-hopping settings and
 * PerformPostMethodAction restores them. The downholder getters wait for a stopwatch that the
 * DownholderControl setter restarts.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Unity;

using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Helpers;
using Taldarix.SonoLab.APIClient.Interfaces;
using MethodState = Taldarix.Common.Interfaces.MethodState;
using MoveResult = Taldarix.Common.Interfaces.MoveResult;
using WaterAdjustResult = Taldarix.Common.Interfaces.WaterAdjustResult;
using Taldarix.SonoLab.MethodManager;

namespace Taldarix.InstrumentManager
{
	public abstract class InstrumentBase
	{
    // The Downholder Plunger takes a few ms to change states
    private static readonly TimeSpan DOWNHOLDER_MIN_WAIT_AFTER_CONTROL = new TimeSpan(0, 0, 0, 0, 250);

    /// <summary>
    /// One logger is shared by every instance and derived class, so log lines from different
    /// instruments are not told apart here.
    /// </summary>
    private static readonly ILogger _logger = LoggerManager.GetLogger();

    protected const int MIN_TREATMENT_TIME = 1000;                // ms
    /// <summary>
    /// Used by ScanRFIDTag as the number of attempts per round when the caller passes maxRetries of
    /// zero or less.
    /// </summary>
    protected const int RFID_SCAN_MAX_RETRIES = 2;
    protected const int CHECK_MOTION_STATUS_RATE = 100;          // ms
    /// <summary>
    /// Attempt count passed to the Retryer by StartDither and StopDither.
    /// </summary>
    protected const int DITHER_MAX_RETRIES = 3;
    /// <summary>
    /// Number of extra scan rounds ScanRFIDTag allows when a tag is read but its data fails
    /// IsDataValid; with 1, an invalid tag gets one more round before it is kept as read.
    /// </summary>
    protected const int RFID_MAX_INVALID_DATA_RETRIES = 1;

    protected const int NORMAL_RECONNECT_TIME = 10000;
    protected const int FIVE_SECONDS = 5;

    protected const string RECONNECTING = "Reconnecting...";
    protected const string STILL_RECONNECTING = "Still reconnecting; is cable unplugged?";
    protected const string RECONNECT_SUCCESS = "Reconnected successfully";
    protected const string RECONNECT_FAILURE = "Reconnect failed; instrument should be power-cycled";

    /// <summary>
    /// Used in the constructor to subscribe to two status events and in ConformToInstrumentModel to
    /// publish InstrumentTypeChanged.
    /// </summary>
    protected IEventAggregator _eventAggregator;
    /// <summary>
    /// Shared status object; this class writes InMotion, SubState, IsHomingInProgress and the
    /// critical-error flags on it and reads the connection and light-curtain state from it.
    /// </summary>
    protected IInstrumentStatus _instrumentStatus;
    /// <summary>
    /// Target of nearly every motion, dither, input and soft-limit member. AmplifierGains,
    /// GetNetRFIDScanPosition and GetEncoderUseStatistics check it for null; the other members do
    /// not.
    /// </summary>
    protected IMotionController _motion;

    protected ICurrentMethodManager _currentMethodManager;

    protected IRFIDComm _rfidComm;
    protected IHandheldRFIDManager _handheldRFIDManager;

    protected IParamOperationsManager _paramOperationsManager;
    protected IWaterFlowManager _waterFlowManager;
    protected ISonoLabSettingsRepository _sonoLabSettingsRepository;
    protected IWaterControlHelper _waterControlHelper;

    /// <summary>
    /// System failure list: ScanRFIDTag adds RFID errors to it, and PerformPostMethodAction may
    /// clear and rebuild it.
    /// </summary>
    protected ISystemFailuresInfo _systemFailuresInfo;

    protected IMessageManager _messageManager;

    protected IDosageRepository _dosageRepository;

    protected MethodTimer _methodTimer;

    /// <summary>
    /// Holds the hopping excursion and period saved by SetFrequencyHoppingParameters until
    /// RestoreFrequencyHoppingParameters writes them back. Null means there is nothing to restore.
    /// </summary>
    protected FrequencyHopping _defaultFrequencyHopping;

    #region Downholder definitions
    #region Inputs
    /// <summary>
    /// Bit index in the integer returned by _motion.GetInputs(); DownholderControl returns true
    /// when this bit is set.
    /// </summary>
    private const int DOWNHOLDER_IS_OPEN_BIT = 4;
    /// <summary>
    /// Bit index read by DownholderIsPlatePresent, which reports a plate when the bit is clear.
    /// </summary>
    private const int DOWNHOLDER_IS_PLATE_PRESENT_BIT = 5;
    /// <summary>
    /// Bit index read by DownholderIsPresent, which reports a downholder when the bit is clear.
    /// </summary>
    private const int DOWNHOLDER_IS_PRESENT_BIT = 6;
    #endregion Inputs
    #endregion Downholder definitions

    /// <summary>
    /// Returns null for the AdvancedADCOther motion system and otherwise the controller's centre
    /// rounded by CoordinateHelper. The setter rounds and writes for every motion system, without
    /// that check.
    /// </summary>
    public ICoordinate CenterPosition
    {
      get
      {
        if (InstrumentConfiguration.Motion_System == MotionSystem.AdvancedADCOther)
        {
          return null;
        }
        else
        {
          return CoordinateHelper.Round(_motion.CenterPosition);
        }
      }

      set => _motion.CenterPosition = CoordinateHelper.Round(value);
    }

    /// <summary>
    /// Both directions round through CoordinateHelper, so a value read back can differ from the
    /// value written by the rounding step.
    /// </summary>
    public ICoordinate RFIDScanPosition
    {
      get
      {
        return CoordinateHelper.Round(_motion.RFIDScanPosition);
      }

      set
      {
        _motion.RFIDScanPosition = CoordinateHelper.Round(value);
      }
    }

    /// <summary>
    /// Pass-through to the motion controller; whether limits are enforced is decided there.
    /// </summary>
    public bool SoftLimitsOn
    {
      get
      {
        return _motion.SoftLimitsOn;
      }

      set
      {
        _motion.SoftLimitsOn = value;
      }
    }

    /// <summary>
    /// In user units  (CCU or Degrees or Mm)
    /// </summary>
    public List<double> ForwardSoftLimits
    {
      get
      {
        return _motion.ForwardSoftLimits;
      }

      set
      {
        _motion.ForwardSoftLimits = value;
      }
    }

    /// <summary>
    ///In user units  (CCU or Degrees or Mm)
    /// </summary>
    public List<double> ReverseSoftLimits
    {
      get
      {
        return _motion.ReverseSoftLimits;
      }

      set
      {
        _motion.ReverseSoftLimits = value;
      }
    }

    /// <summary>
    /// With no motion controller, or a null list from it, the getter returns a new empty list; the
    /// setter then does nothing, and no error is raised.
    /// </summary>
    public List<int> AmplifierGains
    {
      get => _motion?.GetAmplifierGains() ?? new List<int>();
      set
      {
        _motion?.SetAmplifierGains(value);
      }
    }

    /// <summary>
    /// manualStop is forwarded unchanged; RetryUnless_MotionUserTerminated_Or_LightCurtainBreach
    /// stops retrying when LastMoveResult is MoveStoppedManually.
    /// </summary>
    public void StopMotion(bool manualStop = false)
    {
      _motion.StopMotion(manualStop);
    }

    public void StopMotor(int motor)
    {
      _motion.StopMotor(motor);
    }

    public abstract float FreqHoppingExcursion { get; set; }

    public abstract float FreqHoppingPeriod { get; set; }

    public abstract bool DegasPumpOn { get; set; }

    /// <summary>
    /// Allowed unless the water-flow manager reports the bath drained, in which case a warning is
    /// logged. The base setter discards the value.
    /// </summary>
    public virtual bool CanOperateDegasPump
    {
      get
      {
        if (IsDrained())
        {
          _logger.Warn("Bath is drained, cannot turn on degas pump.");
          return false;
        }
        return true;
      }

      set
      {

      }
    }

    /// <summary>
    /// ScanRFIDTag clears both values at its start and sets them only when it returns Success, so
    /// they stay empty after any failed or rejected scan.
    /// </summary>
    public string RFIDLotNumber { get; protected set; } = string.Empty;
    public string RFIDSerialNumber { get; protected set; } = string.Empty;

    public Action<bool> PauseMethod { get; set; }   // method to be called by instrument when door or light-curtain issue might be resolved

    public Action<ICoordinate> DoRevalidateHolder { get; set; }     // method to be called by instrument to revalidate the location-holder-match

    public virtual string ControllerFirmwareVersion { get; }

    /// <summary>
    /// Parses only the leading digits of the version string; for example "12.3b" gives 12. A string
    /// that starts with a non-digit or is empty leaves nothing to parse, and int.Parse then throws
    /// FormatException. The base ControllerFirmwareVersion has no value unless a derived class
    /// supplies one.
    /// </summary>
    public int ControllerFirmwareVersionInt => int.Parse(new string(ControllerFirmwareVersion
                                                                    .TakeWhile(char.IsDigit)
                                                                    .ToArray()));

    public virtual bool IsControllerBoardVersionWriteable => true;

    /// <summary>
    /// Base rule: filling is required exactly when the configuration enables water-level
    /// adjustment; derived classes may override.
    /// </summary>
    public virtual bool IsFillRequired
    {
      get
      {
        return InstrumentConfiguration.Taldarix_Water_AdjustWaterLevel;
      }
    }

    /// <summary>
    /// Reads and writes the enabled flag held by the settings repository, so a change here is seen
    /// by anything else that uses that repository.
    /// </summary>
    public bool SonoLabEnabled
    {
      get => _sonoLabSettingsRepository.SonoLabEnabled;
      set => _sonoLabSettingsRepository.SonoLabEnabled = value;
    }

    public abstract void PrepareWaterControl(bool controlTemperature = true);

    public abstract void SetMinimumWaterLevel(IHolder holder, bool mustBeAutomatic = false);

    public abstract float WaterLevel { get; }

    public virtual DateTime LastClearChillerAlarms { get; set; } = DateTime.MinValue;

    /// <summary>
    /// Logs only when the value actually changes, so repeated writes of the same value stay out of
    /// the log.
    /// </summary>
    public virtual bool TreatmentRunning
    {
      get => _treatmentRunning;
      set
      {
        // selective logging
        if (_treatmentRunning != value)
        {
          _logger.Info($"Changing TreatmentRunning from {_treatmentRunning} to {value}");
        }

        _treatmentRunning = value;
      }
    }

    /// <summary>
    /// Same change-only logging as TreatmentRunning.
    /// </summary>
    public virtual bool StopAFA
    {
      get => _stopAFA;
      set
      {
        // selective logging
        if (_stopAFA != value)
        {
          _logger.Info($"Changing StopAFA from {_stopAFA} to {value}");
        }

        _stopAFA = value;
      }
    }

    /// <summary>
    /// Counts the scans that ScanRFIDTag has turned into emulated failures, across all calls. It is
    /// not reset in this class, so the configured number of emulated failures is spent once per
    /// instance rather than once per scan.
    /// </summary>
    protected int _numEmulatedFailuresSoFar = 0;

    /// <summary>
    /// Supplied by each derived instrument. MoveTo calls it inside ExecuteMotion, so the
    /// implementation runs with InMotion already set.
    /// </summary>
    protected abstract void MoveToWithRetries(
              InstrumentLocation location,
              string pauseHandlerName = "<none>",
              Action pauseHandler = null);

    protected bool _treatmentRunning = false;   // Emulator needs to know when to hop increasing area served
    protected bool _stopAFA = false;

    /// <summary>
    /// Nesting depth of ExecuteMotion and ExecuteMotionAsync. Only the change from 0 to 1, and back
    /// to 0, touches InMotion.
    /// </summary>
    private int _executeMotionDepth = 0;

    /// <summary>
    /// Restarted by the DownholderControl setter and read by WaitAfterDownholderControl before each
    /// downholder input read.
    /// </summary>
    private Stopwatch _downholderControlStopWatch = new Stopwatch();
    /// <summary>
    /// Returned by DownholderIsPresent when the motion controller is emulated; nothing in this
    /// class changes it.
    /// </summary>
    private bool _emulatedDownholderIsPresent = true;
    /// <summary>
    /// Stores the injected services and subscribes two handlers. Events published after
    /// construction reach this instance through these subscriptions.
    /// </summary>
    public InstrumentBase(
                IEventAggregator eventAggregator,
        IInstrumentStatus instrumentStatus,
        IMotionController motion,
        ICurrentMethodManager currentMethodManager,
        IRFIDComm rfidComm,
        IWaterFlowManager waterFlowManager,
        IWaterControlHelper waterControlHelper,
        ISonoLabSettingsRepository sonoLabSettingsRepository,
        IDosageRepository dosageRepository,
        IHandheldRFIDManager handheldRFIDManager,
        ISystemFailuresInfo systemFailuresInfo,
                IMessageManager messageManager,
        MethodTimer methodTimer
      )
    {
      _eventAggregator = eventAggregator;
      _instrumentStatus = instrumentStatus;
      _motion = motion;
      _currentMethodManager = currentMethodManager;
      _rfidComm = rfidComm;
      _handheldRFIDManager = handheldRFIDManager;
      _waterFlowManager = waterFlowManager;
      _sonoLabSettingsRepository = sonoLabSettingsRepository;
      _waterControlHelper = waterControlHelper;
      _systemFailuresInfo = systemFailuresInfo;
      _messageManager = messageManager;
      _dosageRepository = dosageRepository;
      _methodTimer = methodTimer;

      // A change in handheld-RFID support starts handheld initialisation, and acoustics turning
      // off stores the current water level.
      _eventAggregator.GetEvent<HandheldRFIDIsSupportedChanged>().Subscribe(HandleHandheldRFIDIsSupportedChanged);
      _eventAggregator.GetEvent<StatusAcousticsOnChanged>().Subscribe(HandleAcousticsOnChanged);

    }

    /// <summary>
    /// Maps the upper-cased model string to an instrument type and rejects an invalid type unless
    /// the instrument is configured as a standalone unit. A null model string fails at ToUpper. The
    /// supported-family list is rebuilt on every call. All later steps run only when the type
    /// differs from the configured one.
    /// </summary>
    public virtual void ConformToInstrumentModel(string instrumentModel)
    {
      InstrumentType modelConfig = InstrumentTypeHelper.InstrumentModelToType(instrumentModel.ToUpper());

      if (!modelConfig.IsValidInstrument() && !InstrumentConfiguration.Taldarix_ManField_Standalone)
      {
        throw new SonoLabAcousticException("Instrument type is not valid")
        {
          AcousticControllerException = AcousticExceptionType.InvalidInstrument
        };
      }

      // Splits the comma-separated configuration text and converts each piece as it stands,
      // without trimming; for example "A,B" yields two entries.
      List<InstrumentFamily> supportedFamilies = InstrumentConfiguration.Instrument_SupportedInstrumentFamilies
                              .Split(',')
                              .Select((ints) =>
                              {
                                return InstrumentTypeHelper.InstrumentFamilyStringToEnum(ints);
                              })
                              .ToList();

      InstrumentTypeHelper.InitialInstrumentSupportedFamilies = supportedFamilies;

      if (modelConfig != InstrumentConfiguration.Instrument)
      {
        StartupMessageHelper.SetStartupMessage("Conforming to instrument model", _logger);

        // Persists the new type through a repository resolved from the container, so the last type
        // run is stored before the configuration is rebuilt.
        InstrumentConfiguration.Instrument = modelConfig;
        ILastInstrumentTypeRunRepository lastInstrumentTypeRepo = UnityContainerSingleton.Instance.Resolve<ILastInstrumentTypeRunRepository>();
        lastInstrumentTypeRepo.SetLastInstrumentTypeRun(InstrumentConfiguration.Instrument);

        // ML230 and R230 keep the current configuration; every other type reloads the instrument
        // configuration and the tag parameter file.
        switch (modelConfig)
        {
          case InstrumentType.ML230:
          case InstrumentType.R230:
            break;

          default:
            bool isManField = InstrumentConfiguration.Taldarix_ManField_Standalone;
            InstrumentConfigurationManager.SetConfiguration(modelConfig, InstrumentConfiguration.Taldarix_EmulateAcousticController, isManField);

            // Verifies that SetConfiguration actually switched the configured type; if it did not,
            // the method stops before the parameters are loaded and before the event is published.
            if (modelConfig != InstrumentConfiguration.Instrument)
              throw new SonoLabInvalidStateException($"Instrument type incorrect. SetConfiguration({modelConfig}) called but InstrumentConfiguration.Instrument={InstrumentConfiguration.Instrument}");
            TagLookup.Singleton.LoadParametersFile();

            break;
        }

        // Published only on a real type change, after the configuration has been updated, so
        // subscribers see the new settings.
        _eventAggregator.GetEvent<InstrumentTypeChanged>().Publish(modelConfig);
      }
    }

    /// <summary>
    /// In a bypass test a thrown exception counts as the expected result and is logged as success.
    /// Otherwise each attempt logs a warning and an error is logged from attempt numTries on.
    /// ScanRFIDTag passes its cumulative tries count here. With numTries 2, tries 1 only warns and
    /// tries 2 logs an error, and after a controller reset tries 3 and 4 both log errors.
    /// </summary>
    private void LogExceptionDuringScan(bool isBypassTest, int attemptNumber, int numTries, Exception ex)
    {
      if (isBypassTest)
      {
        _logger.Info("RFID bypass test succeeded: RFID Tag was not read");
      }
      else
      {
        _logger.Warn($"Attempt #{attemptNumber} failed to scan RFID Tag");
        if (attemptNumber >= numTries)
        {
          if (ex is AggregateException aEx)
          {
            _logger.Error($"ScanRFIDTag: failed to scan RFID Tag{Environment.NewLine}{ aEx.InnerException.InnerException }", aEx.InnerException);
          }
          else
          {
            _logger.Error($"ScanRFIDTag: failed to scan RFID Tag{Environment.NewLine}{ex.Message}", ex);
          }
        }
      }
    }

    /// <summary>
    /// The warning text is initialised and passed by reference, but whatever the controller writes
    /// into it is discarded; only the bool result reaches the caller.
    /// </summary>
    public bool IsTargetInLimits(ICoordinate targets, bool threeAxisMove = false, bool logWarning = false)
    {
      string warningMsg = "Target is within limits";
      return _motion.IsTargetInLimits(targets, ref warningMsg, threeAxisMove, logWarning);
    }

    /// <summary>
    /// Runs rounds of up to numTries read attempts. After a failed round it may reset the
    /// controller once and run one more round, and then validates the tag it found. maxRetries of 0
    /// or less means RFID_SCAN_MAX_RETRIES attempts; maxRetries of 1 makes the call a bypass test,
    /// where not reading a tag is the expected outcome. The result carries the tag (null unless
    /// found) and an outcome, and most failures are also recorded in the system failure list.
    /// </summary>
    public IRFIDScanResult ScanRFIDTag(bool validateTag = false, bool validatePartNumber = true, bool resetAfterFailedReads = true, int partNumber = 0, int maxRetries = 0, Func<bool> pauseHandler = null)
    {

      IRFIDTag tag = null;

      int numTries = (maxRetries <= 0) ? RFID_SCAN_MAX_RETRIES : maxRetries;
      // Bypass mode stops the outer loop after one round, skips the controller reset and, on no
      // read, reports ScanOutcome.BypassTest.
      bool isBypassTest = numTries == 1;
      bool isScanFakeFailure = false;

      _logger.Info($"isBypassTest={isBypassTest}");

      RFIDLotNumber = string.Empty;
      RFIDSerialNumber = string.Empty;


      ScanOutcome scanOutcome = ScanOutcome.Success;
      SystemFailureErrorCodes specificFailureCode = SystemFailureErrorCodes.None;
      string failureReasonText = string.Empty;

      bool tagFound = false;
      bool resetAttempted = false;
      bool handlingPause = false;
      int tries = 0;
      int invalidDataTries = 0;
      // The outer loop repeats while no tag has been found, the call is not a bypass test and the
      // reader is connected. The breaks in the reset logic below also leave it.
      do
      {
        for (int attemptNumber = 0; attemptNumber < numTries; attemptNumber++)
        {
          // The pause handler is asked before each attempt. When it reports a pause, the attempt
          // counter is stepped back so this attempt does not use up the round's budget. tries
          // still increases, which affects the error logging in LogExceptionDuringScan.
          handlingPause = (pauseHandler != null) ? pauseHandler() : false;
          if (handlingPause)
          {
            _logger.Info("Need to rescan; decrementing loop counter");
            attemptNumber--;
          }

          tries++;

          if (isBypassTest)
          {
            _instrumentStatus.SubState = InstrumentSubState.RFIDBypassTest;
          }
          else
          {
            _logger.Info($"Attempt {tries} to ScanRFIDTag");
            _instrumentStatus.SubState = InstrumentSubState.AttemptingRFIDScan;
          }

          try
          {
            // Cleared before every attempt so that an attempt that throws or returns nothing
            // leaves tag null.
            tag = null;     // emulates what might happen if instrument doesn't fail
            isScanFakeFailure = false;
            Task<IRFIDScanResult> scanTask = _rfidComm.ScanTag();
            // Wait blocks the calling thread until the scan finishes. A fault in the scan surfaces
            // as an AggregateException, which the first catch below filters for RFID exceptions.
            scanTask.Wait();

            // Cast to the concrete result type to read Outcome and Tag. Any other implementation
            // would throw InvalidCastException, which the general catch only logs.
            RFIDScanResult scanResult = (RFIDScanResult)scanTask.Result;
            scanOutcome = scanResult.Outcome;

            if (scanOutcome == ScanOutcome.NotConnected)
            {
              _logger.Info("RFID controller is not connected. No additional attempts will be made to read the tag.");
              // Leaves the attempt loop; the NotConnected outcome also ends the outer loop and
              // bars the controller reset.
              break;
            }
            else if (scanOutcome == ScanOutcome.InvalidState)
            {
              _logger.Info("RFID controller contains all-zeros serial number. No additional attempts will be made to read the tag.");
              specificFailureCode = SystemFailureErrorCodes.RFID_DataInvalid;
              failureReasonText = "The RFID controller contains an all-zeros serial number";
              // Leaves the attempt loop only. InvalidState is not NotConnected, so the reset logic
              // below still runs: the controller can be reset once and one more round tried before
              // the scan gives up.
              break;
            }
            tag = scanResult.Tag;

            // if we pause while we are still scanning. we need to retry whatever we scanned
            if (tag != null && !String.IsNullOrEmpty(tag.Company) && !handlingPause)
            {
              // Simulate a failure. Can cause a rescan to occur
              if (_numEmulatedFailuresSoFar < InstrumentConfiguration.Taldarix_RFID_EmulatedScanFailures)
              {
                _numEmulatedFailuresSoFar++;   // emulated failure -- will cause tagFound to be false
                tagFound = false;
                tag = null;     // emulates what might happen if instrument doesn't fail
                isScanFakeFailure = true;

                _logger.Info($"Tag was read by RFID hardware, but emulating read failure: {_numEmulatedFailuresSoFar}");
              }
              else
              {
                tagFound = true;
                break;
              }
            }
          }
          catch (AggregateException aEx) when (aEx.InnerException is SonoLabRFIDException exception)
          {
            if (exception.RFIDError == SonoLabRFIDException.RFIDErrorType.InvalidData)
            {
              scanOutcome = ScanOutcome.InvalidState;
              specificFailureCode = SystemFailureErrorCodes.RFID_DataInvalid;
              failureReasonText = "The cryptohash on the tag does not match the contents of the tag fields";
            }
            else if (exception.RFIDError == SonoLabRFIDException.RFIDErrorType.PartialRead)
            {
              scanOutcome = ScanOutcome.ScanFailure;
              specificFailureCode = SystemFailureErrorCodes.RFID_ScanFailure;
              failureReasonText = "The tag data could not be properly parsed because the data sizes were not as expected";
            }
            else if (exception.RFIDError == SonoLabRFIDException.RFIDErrorType.InvalidNumberOfBytes)
            {
              scanOutcome = ScanOutcome.ScanFailure;
              specificFailureCode = SystemFailureErrorCodes.RFID_ScanFailure;
              failureReasonText = "Only some of the tag data bytes were read";
            }
            else if (exception.RFIDError == SonoLabRFIDException.RFIDErrorType.ReadFailure && exception.RFIDCommError == CommError.NotConnected)
            {
              scanOutcome = ScanOutcome.NotConnected;
              specificFailureCode = SystemFailureErrorCodes.RFID_NotConnected;
              failureReasonText = "RFID device is not communicating";
            }
            else
            {
              scanOutcome = ScanOutcome.ScanFailure;
              specificFailureCode = SystemFailureErrorCodes.RFID_NotConnected;
            }
            tag = null;     // emulates what might happen if instrument doesn't fail
            // The recorded reason is the exception message followed by its RFID error and comm
            // error, and it replaces the per-case text set above.
            failureReasonText = $"{exception.Message}{Environment.NewLine}RFIDError: {exception.RFIDError}{Environment.NewLine}RFIDCommError: {exception.RFIDCommError}";

            _logger.Error("The RFID controller is reporting an invalid state." + Environment.NewLine + exception.Message, exception);
          }
          catch (Exception ex)
          {
            LogExceptionDuringScan(isBypassTest, tries, numTries, ex);
          }
        } // for (int attemptNumber = 0; attemptNumber < numTries; attemptNumber++) 

        if (isScanFakeFailure)
        {
          _logger.Info($"Failure {_numEmulatedFailuresSoFar} emulated: isBypassTest= {isBypassTest}\tscanOutcome={scanOutcome}");
        }

        // The pause handler is asked again after a tag is found; its answer decides below whether
        // the read is reported as a cover or light-curtain interruption. A tag with invalid data
        // clears tagFound so that one more round is scanned. Once that budget is used, the invalid
        // tag is kept and, when validateTag is set, is rejected below with RFID_BadCryptoHash.
        if (tagFound)
        {
          handlingPause = (pauseHandler != null) ? pauseHandler() : false;
          if (!tag.IsDataValid())
          {
            // we are going to retry the scan for a valid read
            if (invalidDataTries < RFID_MAX_INVALID_DATA_RETRIES)
            {
              tagFound = false;
              invalidDataTries++;
            }
          }
        }
        else if (!isBypassTest && scanOutcome != ScanOutcome.NotConnected)
        {
          if (isScanFakeFailure)
          {
            _logger.Info($"Checking whether need to reset RFID controller: resetAfterFailedReads={resetAfterFailedReads}\tresetAttempted= {resetAttempted}");
            _logger.Info($"tagFound={tagFound}\tisBypassTest= {isBypassTest}\tscanOutcome={scanOutcome}");
          }

          if (!resetAfterFailedReads)
          {
            break;
          }
          else if (resetAttempted)
          {
            break;
          }
          else
          {
            resetAttempted = true;
            _logger.Info($"Resetting RFID controller...: scanOutCome={scanOutcome}");
            // A failed reset is only logged; the next round still runs.
            string maybeNot = ResetRFIDController() ? "succeeded" : "did not succeed";
            _logger.Info($"...reset of RFID controller {maybeNot}");
          }
        }

      } while (!tagFound && !isBypassTest && scanOutcome != ScanOutcome.NotConnected);
      // end of: do {...} while (!tagFound && !isBypassTest && scanOutcome != ScanOutcome.NotConnected);


      if (tagFound)
      {

        // A pause reported right after a successful read overrides validation: the read is
        // reported as a cover-open or light-curtain breach, and the text depends on whether the
        // configured cover is a door.
        if (handlingPause)
        {
          specificFailureCode = SystemFailureErrorCodes.RFID_DoorCover_Opened;
          failureReasonText = InstrumentConfiguration.Instrument_Cover.IsDoor() ? "Light curtain was breached following RFID scan." : "Cover was opened following RFID scan.";
          scanOutcome = ScanOutcome.CoverOpenOrLightCurtainBreach;
        }
        else if (validateTag)
        {
          if (!tag.IsProgrammed())
          {
            specificFailureCode = SystemFailureErrorCodes.RFID_NotProgrammed;
            scanOutcome = ScanOutcome.PlateNotProgrammed;
          }
          else if (!tag.IsDataValid())
          {
            specificFailureCode = SystemFailureErrorCodes.RFID_BadCryptoHash;
            failureReasonText = "The cryptohash on the tag was not valid";
            scanOutcome = ScanOutcome.InvalidCryptoHash;
          }
          else if (validatePartNumber && !tag.IsPartNumberValid(partNumber))
          {
            specificFailureCode = SystemFailureErrorCodes.RFID_PlateDoesNotMatch;
            failureReasonText = $"[{partNumber}]";
            scanOutcome = ScanOutcome.PartNumberMismatch;
          }
          else if (tag.IsPlateExpired())
          {
            specificFailureCode = SystemFailureErrorCodes.RFID_PlateExpired;
            scanOutcome = ScanOutcome.PlateExpired;
          }
          else
          {
            RFIDLotNumber = tag.LotNumber;
            RFIDSerialNumber = tag.SerialNumber;
            _logger.Info("RFID Tag read and validated: lot number='" + RFIDLotNumber + "'\tserial number='" + RFIDSerialNumber + "'");
            return new RFIDScanResult(tag, ScanOutcome.Success, string.Empty);
          }
        }
        else
        {
          RFIDLotNumber = tag.LotNumber;
          RFIDSerialNumber = tag.SerialNumber;
          _logger.Info("RFID Tag read: lot number='" + RFIDLotNumber + "'\tserial number='" + RFIDSerialNumber + "'");
          return new RFIDScanResult(tag, ScanOutcome.Success, string.Empty);
        } // else of: if (validateTag) {...}
      } // if (tagFound)

      else     // !tagFound
      {
        // In a bypass test with no read, the most recent entry is removed from the system failure
        // list and the outcome becomes BypassTest.
        if (isBypassTest)  // bypass the scan
        {
          _systemFailuresInfo.RemoveLastFailure();
          scanOutcome = ScanOutcome.BypassTest;
        }
        else if (isScanFakeFailure)
        {
          scanOutcome = ScanOutcome.TagNotFound;
        }
      }

      // A failure is added only when a specific failure code was set. Plain no-read rounds that
      // raised no RFID exception leave the failure list untouched.
      if (specificFailureCode != SystemFailureErrorCodes.None)
      {
        _systemFailuresInfo.AddRFIDError(specificFailureCode, failureReasonText);
      }

      // failed to read the tag or encountered an error given timeout
      return new RFIDScanResult(tag, scanOutcome, string.Empty);
    }

    /// <summary>
    /// Starts the move to the RFID scan position, waits for motion to stop with the same pause
    /// handler, and updates the sub-state before and after. It returns true only when the
    /// controller's last move result is MoveSucceeded; exceptions from the move or the wait
    /// propagate to the caller.
    /// </summary>
    public bool MoveToRFIDAndWait(string handlePausingRFIDName = "<none>", Action handlePausingRFID = null)
    {
      _logger.Info("Initiating MoveTo RFIDScan...");
      _instrumentStatus.SubState = InstrumentSubState.MoveToRFIDStarted;
      MoveTo(InstrumentLocation.RFIDScan, handlePausingRFIDName, handlePausingRFID);

      _logger.Info("...MoveTo RFIDScan initiated, waiting for it to complete...");
      WaitTillNotMoving(handlePausingRFIDName, handlePausingRFID);
      _instrumentStatus.SubState = InstrumentSubState.MoveToRFIDCompleted;
      _logger.Info("MoveTo RFIDScan completed");

      // checks if the motion controller sent the MOTION_MOTION_COMPLETE
      return LastMoveResult == MoveResult.MoveSucceeded;
    }

    /// <summary>
    /// Returns null when there is no motion controller instead of throwing.
    /// </summary>
    public ICoordinate GetNetRFIDScanPosition()
    {
      return _motion?.GetNetRFIDScanPosition();
    }

    /// <summary>
    /// Turns any exception from the reset into false, so ScanRFIDTag can log the result and still
    /// run its next round.
    /// </summary>
    public bool ResetRFIDController()
    {
      try
      {
        return _rfidComm.TryResetController();
      }
      catch (Exception ex)
      {
        _logger.Error($"Exception while trying to reset RFID controller:{Environment.NewLine}{ex}");
        return false;
      }
    }

    /// <summary>
    /// The info read through the out parameter is not used; the text comes from the reader's
    /// ControllerInfo property after a successful read.
    /// </summary>
    public string GetRFIDControllerInfo()
    {
      IAbxControllerInfo controlInfo;
      if (_rfidComm.TryReadControllerInfo(out controlInfo))
        return _rfidComm.ControllerInfo.ToString();
      else
        return "Unable to read RFID controller info";
    }

    /// <summary>
    /// These readers return fixed failure text instead of null or an exception, so callers get a
    /// display string in both cases.
    /// </summary>
    public string GetRFIDConfiguration()
    {
      string controlInfo;
      if (_rfidComm.TryReadControllerConfig(out controlInfo))
        return controlInfo;
      else
        return "Unable to read RFID controller config";
    }

    public string GetRFIDTagID()
    {
      string controlInfo;
      if (_rfidComm.TryReadTagID(out controlInfo))
        return controlInfo;
      else
        return "Unable to read RFID tag ID";
    }

    public string GetRFIDTagData()
    {
      string controlInfo;
      if (_rfidComm.TryReadTagData(out controlInfo))
        return controlInfo;
      else
        return "Unable to read RFID tag data";
    }

    /// <summary>
    /// Throws when RFID is not supported by the configuration, and returns null when the read
    /// fails, unlike the string readers above.
    /// </summary>
    public virtual string GetRFIDSerialNumber()
    {
      if (!InstrumentConfiguration.RFID_Supported) throw new SonoLabException("RFID not supported on this type of instrument");

      if (_rfidComm.TryReadControllerInfo(out IAbxControllerInfo controlInfo))
        return controlInfo.ProcessorSerialNumber;
      else
        return null;
    }

    /// <summary>
    /// Only the outermost call sets InMotion true, and only its exit clears it, so nested moves
    /// keep the flag set throughout. For example, EstablishHome calling MoveTo goes through depth
    /// 0→1 (flag set), 1→2, 2→1 (flag still set) and 1→0 (flag cleared). The finally block keeps
    /// the count correct when the action throws.
    /// </summary>
    public void ExecuteMotion(Action action, string label = null)
    {
      string labelText = string.IsNullOrEmpty(label) ? "" : "Label=" + label + ", ";
      _logger.Info($"Enter ExecuteMotion {labelText}InMotion={_instrumentStatus.InMotion}, _executeMotionDepth={_executeMotionDepth}");
      try
      {
        if (_executeMotionDepth == 0)
        {
          _instrumentStatus.InMotion = true;
        }
        _executeMotionDepth++;
        action();
      }
      finally
      {
        _executeMotionDepth--;
        if (_executeMotionDepth == 0)
        {
          _instrumentStatus.InMotion = false;
        }
        _logger.Info($"Exit ExecuteMotion {labelText}InMotion={_instrumentStatus.InMotion}, _executeMotionDepth={_executeMotionDepth}, current position:{_instrumentStatus.Position}");
      }
    }

    /// <summary>
    /// Runs work that must not count as motion while a move is in progress. It clears InMotion and
    /// sets the depth to 0, so an ExecuteMotion inside starts fresh, and then restores both
    /// afterwards, even if the action throws. When the action throws, the exit log line is skipped.
    /// </summary>
    public void ExecuteNonmotion(Action action, string label = null)
    {
      string labelText = string.IsNullOrEmpty(label) ? "" : "Label=" + label + ", ";
      _logger.Info($"Enter ExecuteNonmotion {labelText}InMotion={_instrumentStatus.InMotion}, _executeMotionDepth={_executeMotionDepth}");

      var wasInMotion = _instrumentStatus.InMotion;
      var tempDepth = _executeMotionDepth;
      try
      {
        if (wasInMotion)
        {
          _instrumentStatus.InMotion = false;
          _executeMotionDepth = 0;
        }
        action();
      }
      finally
      {
        if (wasInMotion)
        {
          _executeMotionDepth = tempDepth;
          _instrumentStatus.InMotion = true;
        }
      }
      _logger.Info($"Exit ExecuteNonmotion {labelText}InMotion={_instrumentStatus.InMotion}, _executeMotionDepth={_executeMotionDepth}");
    }

    /// <summary>
    /// Shares the depth counter with ExecuteMotion, so synchronous and asynchronous moves nest
    /// together. Unlike the synchronous version, the exit log is written after the finally block,
    /// so it is skipped when the action throws.
    /// </summary>
    public async Task ExecuteMotionAsync(Func<Task> action, string label = null)
    {
      string labelText = string.IsNullOrEmpty(label) ? "" : "Label=" + label + ", ";
      _logger.Info($"Enter ExecuteMotionAsync {labelText}InMotion={_instrumentStatus.InMotion}, _executeMotionDepth={_executeMotionDepth}");
      try
      {
        if (_executeMotionDepth == 0)
        {
          _instrumentStatus.InMotion = true;
        }
        _executeMotionDepth++;
        await action();
      }
      finally
      {
        _executeMotionDepth--;
        if (_executeMotionDepth == 0)
        {
          _instrumentStatus.InMotion = false;
        }
      }
      _logger.Info($"Exit ExecuteMotionAsync {labelText}InMotion={_instrumentStatus.InMotion}, _executeMotionDepth={_executeMotionDepth}, current position:{_instrumentStatus.Position}");
    }

    /// <summary>
    /// Latches the current light-curtain state and runs homing as one motion scope. The sequence is
    /// an optional confirmation prompt, homing, waiting for motion to stop, opening a
    /// remote-openable cover, and restoring normal speed. Accelerations are reset and the homing
    /// flag cleared in every case, and a move to Load may follow.
    /// </summary>
    public virtual void EstablishHome(bool suppressDialogs = false)
    {
      _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;

      ExecuteMotion(() =>
      {
        // this try finally block is so we can re-enable the motor speeds 
        // if there is a exception
        try
        {
          if (InstrumentConfiguration.Motion_PromptToEmptySampleHolderBeforeHoming && !suppressDialogs)
          {
            // Shown only when the configuration asks for it and the caller does not suppress
            // dialogs. Cancel returns from the lambda, so neither homing nor the move to Load
            // runs, although the finally block still resets the accelerations.
            var result = StaticDialogBoxManager.ShowMessage(
                                                    "Please empty the sample holder before homing",
                                                    "About to Home",
                                                    MessageBoxButton.OKCancel,
                                                    MessageBoxImage.Information,
                                                    0,
                                                    MessageBoxResult.OK,
                                                    null,
                                                    null,
                                                    null
                                          );
            if (result == MessageBoxResult.Cancel)
            {
              UILogger.LogCommand(UICommand.CancelHome);
              return; // Cancel Homing
            }
          }

          // Set just before homing and cleared in the finally block, so it cannot stay true after
          // a failed homing.
          _instrumentStatus.IsHomingInProgress = true;

          _motion.EstablishHome();

          WaitTillNotMoving();

          if (InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable() && _instrumentStatus.IsHomeEstablished)
          {
            // For a remote-openable cover on an established home, moves only the cover axis by
            // minus the configured open value under the homing accelerations.
            // CreateCoordinateOfLength supplies the other axes. The move is retried unless the
            // controller reports FailedToConnect (MotionNotUserTerminated), with a wait for motion
            // to stop passed as the last argument.
            Retryer.DoWithRetries(
                  $"{nameof(_motion)}.{nameof(_motion.MoveRelative)}",
                  () =>
                  {
                    var move = Coordinate.CreateCoordinateOfLength(InstrumentConfiguration.Motion_NumberOfAxes);
                    move[InstrumentConfiguration.Motion_CoverAxis] = -1 * InstrumentConfiguration.Instrument_CoverOpenValue;
                    _motion.SetAccelerations(InstrumentConfiguration.Motion_HomeAccelerations);
                    _motion.MoveRelative(move, false, true);
                    WaitTillNotMoving();
                  },
                  5,
                  50,
                  1.0,
                  MotionNotUserTerminated,
                  () => WaitTillNotMoving());
          }
          // Reached only when homing completes without an exception; the normal speed is not
          // restored in the finally block.
          SetMotionSpeed(MotionSpeed.Normal);
        }
        catch (SonoLabMotionException ex)
        {
          // Not an error if we hit a SW or hard limit yet still end up in homed state
          // IF we are ON PLUS and the cover is NOT REMOTE OPENABLE, and the cover is OPEN
          // IF THIS IS THE CASE WE WANT TO RAISE A DIALOG EXPLAINING WHAT HAPPENED
          if ((ex.MotionControllerError == MotionErrorType.TargetBeyondSoftLimit
              || ex.MotionControllerError == MotionErrorType.InterlockFailure)
            && !InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable()
            && _instrumentStatus.DoorOrCoverOpen)
          {
            throw new SonoLabException("Cannot home while cover is open", ex);
          }
          else
          {
            throw;
          }
        }
        finally
        {
          _instrumentStatus.IsHomingInProgress = false;
          _motion.SetAccelerations(InstrumentConfiguration.Motion_Accelerations);
        }
        // Move To Load after Homing
        if (InstrumentConfiguration.Motion_MoveToLoadAfterHoming && _instrumentStatus.IsHomeEstablished)
        {
          _logger.Info("Moving to load position after homing");
          MoveTo(InstrumentLocation.Load);
        }
      }, $"{nameof(InstrumentBase)}.{nameof(EstablishHome)}");
    }

    /// <summary>
    /// Wraps the derived class's MoveToWithRetries in ExecuteMotion, so InMotion is set for the
    /// move and the pause handler reaches the retry logic.
    /// </summary>
    public virtual void MoveTo(InstrumentLocation location, string pauseHandlerName = "<none>", Action pauseHandler = null)
    {
      _logger.Info($"MoveTo instrument location: {location}");
      // Establish the motion Sequence

      ExecuteMotion(() => MoveToWithRetries(location, pauseHandlerName, pauseHandler), $"{nameof(InstrumentBase)}.{nameof(MoveTo)}");
    }

    /// <summary>
    /// Maps 0 to Normal, 1 to Fast, 2 to Slow and 3 to Slowest; any other value, negative ones
    /// included, falls back to Normal.
    /// </summary>
    public void SetMotionSpeed(int speedLevel)
    {
      List<double> speeds = new List<double>();
      switch (speedLevel)
      {
        case 0:
          SetMotionSpeed(MotionSpeed.Normal);
          break;
        case 1: // 2x the running speed
          SetMotionSpeed(MotionSpeed.Fast);
          break;
        case 2: // Home Slow Speed
          SetMotionSpeed(MotionSpeed.Slow);
          break;
        case 3: // 1/8 of home slow speed
          SetMotionSpeed(MotionSpeed.Slowest);
          break;
        default:
          SetMotionSpeed(MotionSpeed.Normal);
          break;
      }
    }

    /// <summary>
    /// Fast doubles each configured movement speed; for example [10, 20] becomes [20, 40]. Slow and
    /// Slowest send the configured homing lists unchanged. The chosen list is sent to the
    /// controller in a single call.
    /// </summary>
    public void SetMotionSpeed(MotionSpeed speedLevel)
    {
      List<double> speeds = new List<double>();
      switch (speedLevel)
      {
        case MotionSpeed.Normal:
          speeds = InstrumentConfiguration.Motion_MovementSpeeds;
          break;
        case MotionSpeed.Fast: // 2x the running speed
          speeds = InstrumentConfiguration.Motion_MovementSpeeds.Select((d) => d * 2.0).ToList();
          break;
        case MotionSpeed.Slow: // Home Slow Speed
          speeds = InstrumentConfiguration.Motion_HomeSlowSpeed;
          break;
        case MotionSpeed.Slowest: // 1/8 of home slow speed
          speeds = InstrumentConfiguration.Motion_HomeSlowestSpeed;
          break;
        default:
          speeds = InstrumentConfiguration.Motion_MovementSpeeds;
          break;
      }
      _motion.SetSpeeds(speeds);
    }

    /// <summary>
    /// Returns true only for a motion exception whose error is not TargetBeyondSoftLimit; every
    /// other exception, non-motion ones included, returns false and logs that the retry was
    /// cancelled.
    /// </summary>
    protected bool TargetNotBeyondLimits(Exception ex)
    {
      bool retry = false;
      if (ex is SonoLabMotionException motionException)
      {
        retry = motionException.MotionControllerError != MotionErrorType.TargetBeyondSoftLimit;
      }

      if (!retry)
      {
        _logger.Info("Retry cancelled, because target is beyond soft limits.");
      }

      return retry;
    }

    /// <summary>
    /// When _motion.MoveAbsolute() throws an exception, it may be an intentional motion stop, which we wouldn't want to Retry 
    /// </summary>
    /// <param name="ex"></param>
    /// <returns></returns>
    protected bool MotionNotUserTerminated(Exception ex)
    {
      if (!(ex is SonoLabMotionException motionEx))     // it was not a SonoLabMotionException
      {
        return true;     // we can retry if we want to
      }
      else
      {
        SonoLabMotionException motionException = ex as SonoLabMotionException;
        return (motionException == null) ? true : motionException.MotionControllerError != MotionErrorType.FailedToConnect;
      }
    }

    /// <summary>
    /// Three checks in order. A last move result that records a light-curtain breach or a manual
    /// stop stops retrying. A crossed light curtain stops retrying. Otherwise a motion exception is
    /// retried unless its error is FailedToConnect or LightCurtainBreach, and any other exception
    /// is retried.
    /// </summary>
    protected bool RetryUnless_MotionUserTerminated_Or_LightCurtainBreach(Exception ex)
    {
      switch (LastMoveResult)
      {
        case MoveResult.LCBreachRejectRetryToLoad:     // means that a Motion_RETRY_TO_LOAD is not attempted following LC breach
        case MoveResult.LCBreachAcceptRetryToLoad:
        case MoveResult.MoveStoppedManually:
        case MoveResult.LCBreachDuringAccelerationRejectRetryToLoad:
          return false;
      }

      if (_instrumentStatus.LightCurtainCrossed)    // stop trying because some routine has pre-checked for door or light-curtain closed
      {
        return false;
      }

      if (!(ex is SonoLabMotionException motionEx))     // it was not a SonoLabMotionException
      {
        return true;     // we can retry if we want to
      }
      else
      {
        SonoLabMotionException motionException = ex as SonoLabMotionException;
        return (motionException == null) ? true :
          (motionException.MotionControllerError != MotionErrorType.FailedToConnect
            & motionException.MotionControllerError != MotionErrorType.LightCurtainBreach);
      }
    }

    protected void MoveAbsoluteWithRetries(ICoordinate coordinate, bool threeAxisMotion = false, bool IgnoreDEncoderCheck = false, bool checkCoordinates = true, string pauseHandlerName = "<none>", Action pauseHandler = null)
    {
      try
      {
        // Retries the absolute move through the interlock-checking Retryer. The controller's own
        // predicate decides whether a retry is worth making, and each retry is preceded by a wait
        // for motion to stop that can call the pause handler.
        Retryer.DoWithRetries_CheckInterlocks(
            $"{nameof(_motion)}.{nameof(_motion.MoveAbsolute)}",
            () =>
        {
          _motion.MoveAbsolute(coordinate, threeAxisMotion, IgnoreDEncoderCheck, checkCoordinates);
        },
            5,
            50,
            1.0,
            _motion.RetryUnless_RetryWillAlwaysFail,
            innerAction => WaitTillNotMoving(pauseHandlerName, pauseHandler), pauseHandlerName, pauseHandler);
      }
      catch (Exception ex)
      {
        // all we want to do is to avoid forcibly stopping the motor if the parent catch is expecting that the  motor
        // is already stopped.
        if (LastMoveResult == MoveResult.LCBreachRejectRetryToLoad)
        {
          WaitTillNotMoving(pauseHandlerName, pauseHandler);    // Ensure it puts us in the correct state for any potential pause
        }
        else throw ex;
      }
    }

    /// <summary>
    /// Retries the relative move unless the target is beyond the soft limits, waiting for motion to
    /// stop between attempts. This variant does no interlock checking and takes no pause handler.
    /// </summary>
    protected void MoveRelativeWithRetries(ICoordinate coordinate, bool threeAxisMotion, bool IgnoreDEncoderCheck = false, bool checkCoordinates = true)
    {
      Retryer.DoWithRetries(
          $"{nameof(_motion)}.{nameof(_motion.MoveRelative)}",
          () =>
          {
            _motion.MoveRelative(coordinate, threeAxisMotion, IgnoreDEncoderCheck, checkCoordinates);
          },
          5,
          50,
          1.0,
          TargetNotBeyondLimits,
          () => WaitTillNotMoving());
    }

    /// <summary>
    /// After the retries, a last move result of LCBreachRejectRetryToLoad stops motion and raises a
    /// light-curtain exception, so callers must clear the breach before moving again.
    /// </summary>
    protected void MoveSingleAxisRelativeWithRetries(Axis axis, double distance, double speed)
    {
      Retryer.DoWithRetries(
          $"{nameof(_motion)}.{nameof(_motion.MoveSingleAxisRelative)}",
          () => _motion.MoveSingleAxisRelative(axis, distance, speed),
          5,
          50,
          1.0,
          _motion.RetryUnless_RetryWillAlwaysFail,
          () => WaitTillNotMoving());

      if (LastMoveResult == MoveResult.LCBreachRejectRetryToLoad)
      {
        // Ensure it puts us in the correct state for any potential pause
        StopMotion();

        // we need to clear Light Curtain so that the user can move to load
        throw new SonoLabMotionException("Light curtain breached while trying to perform SingleAxisAbsoluteMove",
                                        MotionErrorType.LightCurtainBreach);
      }
    }

    /// <summary>
    /// Same post-retry light-curtain handling as the relative single-axis move, applied to an
    /// absolute single-axis target.
    /// </summary>
    protected void MoveSingleAxisAbsoluteWithRetries(Axis axis, double target, bool checkCoordinates = true)
    {
      Retryer.DoWithRetries(
          $"{nameof(_motion)}.{nameof(_motion.SingleAxisAbsoluteMove)}",
          () => _motion.SingleAxisAbsoluteMove(axis, target, checkCoordinates),
          5,
          50,
          1.0,
          _motion.RetryUnless_RetryWillAlwaysFail,
          () => WaitTillNotMoving());

      if (LastMoveResult == MoveResult.LCBreachRejectRetryToLoad)
      {
        // Ensure it puts us in the correct state for any potential pause
        StopMotion();

        // we need to clear Light Curtain so that the user can move to load
        throw new SonoLabMotionException("Light curtain breached while trying to perform SingleAxisAbsoluteMove",
                                        MotionErrorType.LightCurtainBreach);
      }
    }

    /// <summary>
    /// Waits for the controller to stop moving. A light-curtain breach raised while waiting is
    /// caught: without a handler it is absorbed and the method returns; with a handler, the handler
    /// is run and the method returns once it finishes or throws the resume exception. Motion faults
    /// are rethrown, and other exceptions pass through uncaught. Only a named handler produces the
    /// entry and exit log lines.
    /// </summary>
    public void WaitTillNotMoving(string stopHandlerName = "<none>", Action stopHandler = null, bool longTimeout = false)
    {
      if (string.Compare(stopHandlerName, "<none>") != 0)
      {
        _logger.Info($"Invoking _motion.WaitTillNotMoving({stopHandlerName})");
      }

      bool invokeStopHandler;
      do
      {
        invokeStopHandler = false;
        try
        {
          _motion.WaitTillNotMoving(stopHandler, longTimeout);
        }
        catch (SonoLabMotionException mEx) when (mEx.MotionControllerError == MotionErrorType.LightCurtainBreach)
        {
          // The breach exception is not rethrown, so the caller learns about the breach only
          // through the status or LastMoveResult.
          invokeStopHandler = stopHandler != null;
        }
        catch (SonoLabMotionException mEx) when (mEx.MotionControllerError == MotionErrorType.MotionFault)
        {
          // if the downholder failures happen, we don't want to wait for door recovery because we've already planned the path to recovery here:
          throw;
        }

        if (invokeStopHandler)
        {
          try
          {
            invokeStopHandler = false;
            _logger.Info($"Invoking {stopHandlerName}");
            stopHandler();        // let instrument continuing revalidate if indicated
          }
          catch (ResumeFollowingDoorOrLightCurtainInterlockException)
          {
            _logger.Info($"WaitTillNotMoving: Resuming revalidate holder after a Door or LightCurtain failure");
          }
        }
      } while (invokeStopHandler);

      if (string.Compare(stopHandlerName, "<none>") != 0)
      {
        _logger.Info($"..._motion.WaitTillNotMoving({stopHandlerName}) returned");
      }
    }

    public void WaitTilNotDithering(Action stopHandler = null)
    {
      _motion.WaitTilNotDithering(stopHandler);
    }

    public void SetSoftLimits()
    {
      _motion.SetSoftLimits();
    }

    public void SetEncodersInstalled(List<double> installed, bool updateConfiguration = true)
    {
      _motion.SetEncodersInstalled(installed, updateConfiguration);
    }

    /// <summary>
    /// Builds the text for the critical-error dialog. A critical motion error returns early with
    /// its own fixed text and ignores msg. Otherwise the first matching water problem (adjust
    /// timeout, level sensor, chiller flow, low pressure) sets the heading and the next step; if
    /// none matches, lost connection and a board settings mismatch can each add text.
    /// </summary>
    public string CreateCriticalErrorMessage(string msg = "")
    {
      string separator = Environment.NewLine + Environment.NewLine;
      StringBuilder sb = new StringBuilder();
      string nextStep = string.Empty;
      if (!string.IsNullOrEmpty(_instrumentStatus.CriticalMotionError))
      {
        sb.Append($"Critical Error Occurred: {_instrumentStatus.CriticalMotionError}" +
                  $".{Environment.NewLine}Please restart SonoLab and Home the instrument.{Environment.NewLine}");
        sb.Append($"{Environment.NewLine}If the issue persists, contact Taldarix Service.");
        return sb.ToString();
      }
      else
      {
        if (_instrumentStatus.WaterAdjustTimeout)
        {
          sb.Append($"Critical Error Occurred: Water Adjust Timeout{Environment.NewLine}");
          // Both hints depend on whether the water control scheme has separate supply and waste
          // reservoirs, so the advice matches the plumbing.
          string fillBottleText = InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported() ? "Check if SUPPLY bottle is empty." : "Check water supply.";
          string troubleShootText = InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported() ? "verify water supply is properly connected" : "verify hose connections to WCS and onDeck are correct";
          nextStep = fillBottleText + " Also " + troubleShootText + "." + // Just below displays the text depending on instrument type "Check if SUPPLY bottle is empty. Also verify water supply is properly connected." OR "Check water supply. Also verify hose connections to WCS and onDeck are correct."
                    $"{Environment.NewLine}Once resolved, this error can be reset from the System Status dialog.";
        }
        else if (_instrumentStatus.BadWaterLevelSensor)
        {
          sb.Append("Critical Error Occurred: Water Level Sensor fault" + separator);
          nextStep = "The Water Level Sensor in the bath appears to be malfunctioning.";
        }
        else if (_instrumentStatus.CriticalChillerError)
        {
          sb.Append($"Critical Error Occurred: Low circulation flow detected, circulation pump turned off.{Environment.NewLine}");
        }
        else if (_instrumentStatus.WaterPressureTooLow)
        {
          // Pressure is shown to two decimals; for example 3.456 prints as "3.46 psi".
          sb.Append($"Critical Error Occurred: Low water pressure detected " + $"[{_instrumentStatus.CurrentWaterPressure:F2} psi], circulation pump turned off.{Environment.NewLine}");
          string troubleShootText = InstrumentConfiguration.Instrument.GetWaterControlScheme().AreSupplyAndWasteReservoirsSupported() ? "verify water supply is properly connected" : "verify hose connections to WCS and onDeck are correct";
          nextStep = troubleShootText + "." + $"{Environment.NewLine}Once resolved, this error can be reset from the System Status dialog.";
        }
        else
        {
          if (!_instrumentStatus.MotionConnected.MotionSubsystemConnected() || !_instrumentStatus.AcousticsConnected)
          {
            sb.Append("Lost connection to instrument." + separator);
            nextStep = "Check all cables connecting to instrument";
          }

          if (_instrumentStatus.BoardSettingsMismatch)
          {
            sb.Append("Critical Instrument Parameters have changed." + "\n" +
                    "Contact Taldarix Service");
          }

        }

        sb.Append(msg + separator);
        if (!string.IsNullOrEmpty(nextStep))
        {
          sb.Append(nextStep + separator);
        }

        // Adds "and WCS " to the power-cycle advice only when the water control scheme supports a
        // chiller.
        string wcsText = InstrumentConfiguration.Instrument.GetWaterControlScheme().IsChillerSupported() ? "and WCS " : string.Empty;
        // The power-cycle advice is left out for errors that are reset from the System Status
        // dialog (water adjust timeout, chiller flow, low pressure) and for a settings mismatch.
        // The final contact line is always appended.
        if (!_instrumentStatus.BoardSettingsMismatch && !_instrumentStatus.WaterAdjustTimeout && !_instrumentStatus.CriticalChillerError && !_instrumentStatus.WaterPressureTooLow)
        {
          sb.Append("To clear the error, please cycle power to the instrument " + wcsText + "and restart SonoLab.");
        }
        sb.Append(Environment.NewLine + "If the issue persists, contact Taldarix Service.");

        return sb.ToString();
      }
    }

    public virtual void ClearNonCriticalErrors()
    {
      // Default no-op
    }

    /// <summary>
    /// Clears only these four flags; the critical motion error, the bad level sensor and the
    /// settings-mismatch flags are left as they are.
    /// </summary>
    public virtual void ClearCriticalErrors()
    {
      _logger.Info("Clearing Critical errors.");
      _instrumentStatus.CriticalChillerError = false;
      _instrumentStatus.WaterAdjustTimeout = false;
      _instrumentStatus.WaterPressureTooLow = false;
      _instrumentStatus.CriticalError = false;
    }

    public bool CanCirculate()
    {
      // checks the desired water flow int against the circulation supported flag
      return _waterFlowManager.CanCirculate();
    }

    public bool IsDrained()
    {
      return _waterFlowManager.IsDrained();
    }

    public void WaitForWaterFlowNotRequestedState()
    {
      _waterFlowManager.WaitForNotRequestedState();
    }

    public bool CanChangeWaterState()
    {
      return _waterFlowManager.CanChangeState();
    }

    public virtual string CheckChillerErrors() => string.Empty;

    public virtual void PurgeDegasPump()
    {
      // Default no-op
    }

    public virtual void CirculateWater()
    {
      // Default no-op
    }

    /// <summary>
    /// The base version returns true or throws; it never returns false, so callers treat an
    /// exception as the failure signal.
    /// </summary>
    public virtual bool TryCirculateWater()
    {
      // Exceptions indicate water circulation errors that the user must correct
      CirculateWater();
      return true;
    }

    /// <summary>
    /// Latches the light-curtain state first, so a door that was open at start-up does not trigger
    /// an immediate rehome. When auto-fill is supported, the minimum level is set for the current
    /// holder in automatic-only mode and the method waits for the adjustment. PrepareWaterControl
    /// runs in every case.
    /// </summary>
    public virtual void FillBathOnStartup()
    {
      // latch the presence of the door being open so we don't immediately re-establish home when SonoLab starts.
      _instrumentStatus.LatchedLightCurtainCrossed = _instrumentStatus.LightCurtainCrossed;
      
      if (InstrumentConfiguration.Water_AutoFillIsSupported)
      {
        SetMinimumWaterLevel(_currentMethodManager.CurrentHolder, true);// don't try to drain or fill just because user selected instrument that usually is auto

        WaitForWaterAdjustmentToComplete(null, false);
      }

      PrepareWaterControl();
    }

    public virtual void SetWaterAdjustmentTimeout(WaterFlowControlType waterFlowControlType = WaterFlowControlType.None)
    {
      // Default no-op
    }

    public virtual void WaitForWaterAdjustmentToComplete(Action pauseHandler = null, bool exitWhenMethodStarts = false)
    {
      // Default no-op
    }

    public void SetDitherParameters(
        float aDitherRadius,
        float bDitherRadius,
        float cDitherRadius,
        float ditherSpeed,
        uint ditherPauseDuration = 0)
    {
      // Forwards all radii, the speed and the pause duration unchanged; a pause of 0 is the
      // default.
      _motion.SetDitherParameters(aDitherRadius, bDitherRadius, cDitherRadius, ditherSpeed, ditherPauseDuration);
    }

    /// <summary>
    /// Attempts to terminate dithering if the exception is a Hardware Watchdog Timeout.
    /// Reports any problems encountered as an exception to allow the Method to abort.
    /// </summary>
    /// <param name="ex">Exception encountered during a Retryable motion operation</param>
    /// <returns>always returns true so that the calling retryable action can proceed 
    /// with its specific retry logic</returns>
    protected bool RetryAlways_StopDitherIfTimeout(Exception ex)
    {
      // Stops dithering only when the exception is a motion fault. An exception from StopDither
      // escapes this predicate and reaches the Retryer that called it.
      _logger.Info($"RetryAlways_StopDitherIfTimeout exception", ex);
      bool watchdog;
      SonoLabMotionException motionEx = ex as SonoLabMotionException;
      watchdog = motionEx != null && motionEx.MotionControllerError == MotionErrorType.MotionFault;
      if (watchdog)
      {
        try
        {
          _motion.StopDither();
        }
        catch (Exception)
        {
          // Might be a problem without a good workaround 
          // This might not be a critical error though. 
          throw;
        }
      }
      return true;
    }

    /// <summary>
    /// Does nothing on the AdvancedADCOther motion system; otherwise starts dithering with up to
    /// DITHER_MAX_RETRIES attempts, stopping dither after a motion fault before the next attempt.
    /// </summary>
    public void StartDither()
    {
      if(InstrumentConfiguration.Motion_System == MotionSystem.AdvancedADCOther)
      {
        return;
      }

      Retryer.DoWithRetries(
          $"{nameof(_motion)}.StartDither()",
          () =>
          {
            _logger.Info($"Retryer: StartDither");
            _motion.StartDither();
          },
          DITHER_MAX_RETRIES,
          50,
          1.0,
          RetryAlways_StopDitherIfTimeout);
    }

    /// <summary>
    /// Same system check as StartDither, but the Retryer is given no retry predicate.
    /// </summary>
    public void StopDither()
    {
      if (InstrumentConfiguration.Motion_System == MotionSystem.AdvancedADCOther)
      {
        return;
      }

      Retryer.DoWithRetries(
          $"{nameof(_motion)}.StopDither()",
          () =>
          {
            _motion.StopDither();
          },
          DITHER_MAX_RETRIES,
          50,
          1.0);
    }

    public void ResetDither()
    {
      _motion.ResetDitherFailure();
    }

    protected static bool PausedBy(Func<bool> pauseHandler)
    {
      // A null handler counts as not paused.
      return pauseHandler?.Invoke() ?? false;
    }

    public virtual bool IsCheckDoorInterlockNeeded() => true;

    public virtual bool IsCheckLowWaterInterlockNeeded() => true;

    /// <summary>
    /// Gets encoder-use statistics, which have been accumulated asynchronously by the motion-controller
    /// </summary>
    /// <returns>a string describing how much each encoder was used during the current motor-power-session</returns>
    public string GetEncoderUseStatistics()
    {
      if (InstrumentConfiguration.Taldarix_EmulateMotionController) return "Emulated encoder statistics";
      if (_motion == null) return "Motion system is not connected or responding";
      return _motion.GetEncoderUseStatistics();
    }

    public string GetMotionControllerSerialNumber()
    {
      // Throws for instrument types without motion, before the controller is used.
      if (!InstrumentConfiguration.Instrument.SupportsMotion()) throw new SonoLabException("Motion not supported on this type of instrument");

      return _motion.GetSerialNumber();
    }

    /// <summary>
    /// Only plate-based instruments are affected, and the holder is cast to Plate, so a holder of
    /// another type throws here. Only plates that use frequency hopping change the hopping
    /// parameters.
    /// </summary>
    public virtual void PrepareToRunMethod(IHolder holder)
    {
      if (InstrumentConfiguration.Instrument.UsesPlates())
      {
        Plate plate = (Plate)holder;
        if (plate.UseFrequencyHopping)
        {
          SetFrequencyHoppingParameters(plate);
        }
      }
    }

    /// <summary>
    /// Runs at the end of a method. With motion connected, it stops dithering and motion and may
    /// move to Load, logging any errors instead of throwing. With acoustics connected, it restores
    /// the hopping defaults and restarts circulation if the water is not circulating; exceptions
    /// from TryCirculateWater propagate.
    /// </summary>
    public virtual void PerformPostMethodAction(bool launchedFromAPI, MethodState finalState)
    {
      _logger.Info($"base PerformPostMethodAction({launchedFromAPI}, {finalState})");

      if (_instrumentStatus.MotionConnected.MotionSubsystemConnected())
      {
        ///////////////////////////////////////////////////////
        // Stop any Motion that may be occurring at method end
        // and reset dither.
        ///////////////////////////////////////////////////////

        try
        {
          if (_instrumentStatus.Dithering)
          {
            StopDither();
            WaitTilNotDithering();
          }
          ResetDither();
          StopMotion();
        }
        catch (Exception ex)
        {
          ExceptionHandler.LogException(ex, _logger, $"Exception while stopping motion and dither:{Environment.NewLine}{ex}");
        };

        // The last failure is captured before the move to Load, so that if the move fails the list
        // can be cleared and only that earlier failure put back, discarding entries added by the
        // failed move.
        ISystemFailureInfo failure = _systemFailuresInfo.GetLastFailure();

        try
        {
          if (_instrumentStatus.MoveToLoadAtMethodEnd)
          {
            // The move to Load is made only after a completed method, and only when the status
            // requests it.
            if (finalState == MethodState.Completed)
            {
              MoveTo(InstrumentLocation.Load);
            }
            else
            {
              _logger.Info("Move to Load skipped when method did not succeed");
            }
          }
        }
        catch (Exception ex)
        {
          // The dialog appears only for runs started from the user interface; runs started through
          // the API are only logged.
          if (!launchedFromAPI)
          {
            StaticDialogBoxManager.ShowMessage("Move to Load Position at the end of the Method run failed." + Environment.NewLine + Environment.NewLine + ex.Message + ".", "Move To Load Position Failed", MessageBoxButton.OK, MessageBoxImage.Error);
          }

          ExceptionHandler.LogException(ex, _logger, $"Exception while moving to load at the end of the method run:{ex}");

          if (failure != null)
          {
            _systemFailuresInfo.ClearSystemFailures();
            _systemFailuresInfo.AddFailure(failure);
          }
        }
      }

      if (_instrumentStatus.AcousticsConnected)
      {
        RestoreFrequencyHoppingParameters();
        
        // Exceptions indicate water circulation errors that the user must correct
        if (_instrumentStatus.WaterFlowStatus != WaterFlowState.Circulating)
        {
          TryCirculateWater();
        }
      }
      else
      {
        // With acoustics disconnected the saved defaults stay in _defaultFrequencyHopping, so a
        // later restore can still apply them.
        if (_defaultFrequencyHopping != null)
        {
          _logger.Warn("PerformPostMethodAction: Could not restore default frequency hopping parameters. (acoustic controller is not connected)");
        }
      }
    }

    /// <summary>
    /// Saves the current excursion and period before overwriting them with the plate's values. Each
    /// call must be paired with RestoreFrequencyHoppingParameters: a second call before restoring
    /// would save the first plate's values as the defaults.
    /// </summary>
    protected virtual void SetFrequencyHoppingParameters(Plate currentPlate)
    {
      _defaultFrequencyHopping = new FrequencyHopping(FreqHoppingExcursion, FreqHoppingPeriod);

      FreqHoppingExcursion = (float)currentPlate.FreqHoppingExcursion;
      _logger.Info($"Changed Frequency Hopping Excursion from default value of {FreqHoppingExcursion} to the value in the plate file of {currentPlate.FreqHoppingExcursion}");

      FreqHoppingPeriod = (float)currentPlate.FreqHoppingPeriod;
      _logger.Info($"Changed Frequency Hopping Period from default value of {FreqHoppingPeriod} to the value in the plate file of {currentPlate.FreqHoppingPeriod}");
    }

    /// <summary>
    /// Clears the saved defaults after restoring them, so a second call does nothing.
    /// </summary>
    protected virtual void RestoreFrequencyHoppingParameters()
    {
      if (_defaultFrequencyHopping != null)
      {
        FreqHoppingExcursion = _defaultFrequencyHopping.FreqHoppingExcursion;
        _logger.Info($"Restored default value of Frequency Hopping Excursion to {_defaultFrequencyHopping.FreqHoppingExcursion}");

        FreqHoppingPeriod = _defaultFrequencyHopping.FreqHoppingPeriod;
        _logger.Info($"Restored default value of Frequency Hopping Period to {_defaultFrequencyHopping.FreqHoppingPeriod}");

        _defaultFrequencyHopping = null;
      }
    }

    /// <summary>
    /// Returns the exception text instead of throwing, so a caller gets either the controller reply
    /// or an error description as a string.
    /// </summary>
    public string SendGalilMessage(string message)
    {
      try
      {
        return _motion.SendWithoutVerify(message);
      }
      catch (Exception ex)
      {
        return ex.ToString();
      }
    }

    public string ReadGalilMessage()
    {
      // Unlike SendGalilMessage, exceptions from the controller read are not caught.
      return _motion.ReadGMessage();
    }


    /// <summary>
    /// Value holder for the saved hopping settings; the multi-stepped flag defaults to false and
    /// SetFrequencyHoppingParameters does not set it.
    /// </summary>
    public class FrequencyHopping
    {
      public FrequencyHopping(float excursion, float period, bool multiStepped = false)
      {
        FreqHoppingExcursion = excursion;
        FreqHoppingPeriod = period;
        FreqHoppingMultiStepped = multiStepped;
      }

      public float FreqHoppingExcursion { get; set; }

      public float FreqHoppingPeriod { get; set; }

      public bool FreqHoppingMultiStepped { get; set; }
    }

    /// <summary>
    /// The getter waits out the settle time and then reports bit DOWNHOLDER_IS_OPEN_BIT of the
    /// controller inputs. The base setter sends nothing to the hardware; it only restarts the
    /// stopwatch the getters use to delay reads.
    /// </summary>
    public virtual bool DownholderControl
    {
      get
      {
        // The Downholder Plunger takes a few ms to change states
        // IF we just recently indicated we wanted it to change, then
        //  we need to wait a moment and read it
        //  so that we aren't interogating against a stale state
        WaitAfterDownholderControl();

        int in2 = _motion.GetInputs();
        bool open = in2.IsBitSet(DOWNHOLDER_IS_OPEN_BIT);
        return open;
      }

      set
      {
        // whatever they wanted to do, it was recorded
        // the actual setting is open up to the motion controller
        // start tick timer
        _downholderControlStopWatch.Restart();
      }
    }

    /// <summary>
    /// Sleeps the full settle time, not the remainder. For example, a read 100 ms after a set
    /// sleeps 250 ms, so the input is read about 350 ms after the set.
    /// </summary>
    private void WaitAfterDownholderControl()
    {
      if (_downholderControlStopWatch.Elapsed < DOWNHOLDER_MIN_WAIT_AFTER_CONTROL)
      {
        Thread.Sleep(DOWNHOLDER_MIN_WAIT_AFTER_CONTROL);
      }
    }

    /// <summary>
    /// Waits for the plunger to settle like DownholderControl, then reports a plate when the plate
    /// bit is clear; a set bit means no plate.
    /// </summary>
    public virtual bool DownholderIsPlatePresent
    {
      get
      {
        // The Downholder Plunger takes a few ms to change states
        // IF we just recently indicated we wanted it to change, then
        //  we need to wait a moment and read it
        //  so that we aren't interogating against a stale state
        WaitAfterDownholderControl();

        int in2 = _motion.GetInputs();
        bool plate = !in2.IsBitSet(DOWNHOLDER_IS_PLATE_PRESENT_BIT);  // switch is grounded? therefore we read a false value for plate present
        return plate;
      }
    }

    /// <summary>
    /// Returns false for the AdvancedADCOther system and for a disconnected motion subsystem, and
    /// the emulated flag under emulation. Only a connected real controller is read. Unlike the
    /// other downholder getters, it does not wait for the plunger to settle.
    /// </summary>
    public virtual bool DownholderIsPresent
    {
      get
      {
        if (InstrumentConfiguration.Motion_System == MotionSystem.AdvancedADCOther)
        {
          return false;
        }
        else if (InstrumentConfiguration.Taldarix_EmulateMotionController)
        {
          return _emulatedDownholderIsPresent;
        }
        else if (!_instrumentStatus.MotionConnected.MotionSubsystemConnected())
        {
          return false;
        }
        int in2 = _motion.GetInputs();
        bool present = !in2.IsBitSet(DOWNHOLDER_IS_PRESENT_BIT); // switch is grounded? therefore we read a false value for present
        return present;
      }
    }

    /// <summary>
    /// Probes for a handheld scanner only when the handheld is supported and available to this
    /// process. The discovery result is not used, and every exception raised by the probe is logged
    /// rather than thrown, so start-up continues without a handheld.
    /// </summary>
    protected async Task InitHandheldRFID()
    {
      if (_handheldRFIDManager.IsSupported)
      {
        if (_handheldRFIDManager.HandheldRFID_Available)
        {
          StartupMessageHelper.SetStartupMessage("Initializing handheld RFID", _logger);

          try
          {

            IHandheldDiscoveryResult discoveryResult = await _handheldRFIDManager.TestForHandheld("");
          }
          catch (AggregateException aEx)
          {
            _logger.Error("Exception while trying to detect handheld RFID scanner:" + Environment.NewLine + aEx.InnerException.ToString(), aEx);
          }
          catch (SonoLabRFIDException rfidEx)
          {
            _logger.Error("Exception while trying to detect handheld RFID scanner:" + Environment.NewLine + rfidEx.ToString(), rfidEx);
          }
          catch (Exception ex)
          {
            _logger.Error("SonoLab unable to connect to handheld RFID", ex);
          }
        }
        else
        {
          _logger.Info("Handheld RFID not initialized: another instance of SonoLab has captured it");
        }
      }
      else
      {
        _logger.Info("Handheld RFID not initialized: HandheldRFID_Detected=false");
      }
    }

    /// <summary>
    /// Runs as an async void event handler; only a change to supported starts initialisation, and a
    /// change to unsupported does nothing.
    /// </summary>
    private async void HandleHandheldRFIDIsSupportedChanged(bool handheldRFIDIsSupported)
    {
      if (handheldRFIDIsSupported)
      {
        await InitHandheldRFID();
      }
    }

    /// <summary>
    /// Stores the last water level reading when acoustics are switched off.
    /// </summary>
    private void HandleAcousticsOnChanged(bool acousticsOn)
    {
      // after ACOUSTICS have been turned off
      // we want to store the last known water level
      if (!acousticsOn)
      {
        _instrumentStatus.CurrentWaterLevel = WaterLevel;
      }
    }

    /// <summary>
    /// Returns an empty string for the AdvancedADCOther system instead of querying the controller.
    /// </summary>
    public virtual string GetMotionFirmwareVersion()
    {
      return InstrumentConfiguration.Motion_System == MotionSystem.AdvancedADCOther ? string.Empty : _motion.GetFirmwareVersion();
    }
    /// <summary>
    /// Indicates whether  last attempt to move ended in a MotionComplete, MotionStopped or some kind of MotionError
    /// </summary>
    public MoveResult LastMoveResult { get => _motion.LastMoveResult; }

    /// <summary>
    /// Read straight from the water-flow manager each time; this class does not cache it.
    /// </summary>
    public WaterAdjustResult LastWaterAdjustResult { get => _waterFlowManager.LastWaterAdjustResult; }

    /// <summary>
    /// No-op in the base class.
    /// </summary>
    public virtual void SetLowWaterPressureParameters()
    {
      // Default as no-op - only IATS is supported
    }

    /// <summary>
    /// Starts the reconnect on a thread-pool task and returns at once. The task's result is
    /// discarded, and exceptions inside it are only logged as warnings, so the caller cannot tell
    /// whether the reconnect worked.
    /// </summary>
    public void ForceMotionControllerReconnect()
    {
      Task.Run(() =>
        {
          try
          {
            return _motion.DropConnectionAndReconnect();
          }
          catch (Exception e)
          {
            _logger.Warn("Exception while forcing motion controller to reconnect", e);
            return false;
          }
        });
    }
  }
}
