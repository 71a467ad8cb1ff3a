/*
 * Drives one instrument through an acoustic controller, a motion controller and an RFID link,
 * turning property gets and sets into controller parameter reads and writes and copying many of
 * them into the shared instrument status object. Pump, valve and temperature members choose
 * controller parameters by the configured water control scheme, which DetermineWaterControlScheme
 * reads from the controller when configuration leaves it Unknown. DoTreatment and DoScan start a
 * controller treatment, poll the status object's treatment task result, handle pauses, door-open
 * restarts and timeouts, then add the treatment timer's elapsed time to a running total and record
 * a dosage reading. Init connects acoustics, motion and RFID in that order, sets up water flow,
 * and starts a reconnect timer that retries lost motion and RFID links up to a configured maximum
 * wait. Constructor event subscriptions feed connection-loss flags and method changes into this
 * logic.
 */
using Taldarix.AcousticManager;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Enums;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using Taldarix.MotionController;
using Taldarix.SonoLab.MethodManager;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Taldarix.InstrumentManager
{
    /// <summary>
    /// Implements IInstrument, IInstrument230 and IDoorOrCoverFaultHandling on top of
    /// InstrumentBase. Most state lives in the injected controllers and the shared status object.
    /// The fields kept here are the product-info caches, the treatment timing and loop flags, the
    /// cover request, the two door handlers and the reconnect state.
    /// </summary>
    public class Instrument230 : InstrumentBase, IInstrument, IInstrument230, IDoorOrCoverFaultHandling
    {
        private const float TREATMENT_TIME_MARGIN = 1.0f;

        /// <summary>
        /// Used both as a seconds-to-milliseconds multiplier and directly as a one-second value,
        /// for example the sleep after clearing chiller alarms and the retry delay passed to
        /// Retryer.
        /// </summary>
        private const int SECONDS_TO_MILLISECONDS = 1000;

        /// <summary>
        /// Method temperature error limits that PrepareWaterControl writes when no method is
        /// loaded.
        /// </summary>
        private const float DEFAULT_METHOD_MIN_WATER_TEMP = 15.0f;
        private const float DEFAULT_METHOD_MAX_WATER_TEMP = 25.0f;

        /// <summary>
        /// Generic texts for the display form of GetRunTreatmentErrors. They stand in place of the
        /// per-bit hardware descriptions, which appear only in the log form.
        /// </summary>
        private const string HARDWARE_WATCHDOG_ERROR = "Hardware Watchdog error";
        private const string HARDWARE_INTERNAL_TEMPERATURE_ERROR = "Hardware internal temperature error";
        private const string HARDWARE_INTERNAL_VOLTAGE_ERROR = "Hardware internal voltage error";

        /// <summary>
        /// Firmware threshold compared against the leading digits of ControllerFirmwareVersion. At
        /// or below it, watchdog faults are described from error-word bits. Above it, they are
        /// described from trip counters read from the controller.
        /// </summary>
        private const int OLD_WATCHDOG_FIRMWARE_VERSION = 10510;

        /// <summary>
        /// Init zeroes both start ramp-up times only when ControllerFirmwareVersionInt is at least
        /// this value.
        /// </summary>
        private const int RAMPUP_MIN_FIRMWARE_VERSION = 10827;

        // Factor to compute estimated time to wait for treatment status to go Success
        private const int TREATMENT_TIMEOUT_FACTOR = 125 * 20;

        // Time to wait for treatment status to go Success, in addition to treatment time
        private const int TREATMENT_TIMEOUT_COMM_OVERHEAD = 5 * 1000;

        /// <summary>
        /// Relative file name read by WriteConfigParametersToInstrument. Its non-blank lines that
        /// do not start with # are parameter keys. Any key listed there is written with the third
        /// SetParameterValue argument set to true.
        /// </summary>
        private const string PARAMETERS_RESTORE_IGNORE_ERRORS_FILE = @"ParameterIgnoreErrors.txt";

        /// <summary>
        /// Value in seconds, assigned to Water_WaitAfterFillFromEmpty by ConformToInstrumentModel
        /// for WCS3_05 and WCS3_1 unless configuration overrides it.
        /// WaitForWaterAdjustmentToComplete later multiplies it by SECONDS_TO_MILLISECONDS.
        /// </summary>
        protected const int DEFAULT_WCS_3_1_WAIT_AFTER_FILL_FROM_EMPTY = 120;

        /// <summary>
        /// Seconds without a motion status update before IsMotionControllerStatusUpdating reports
        /// false. The reconnect tick then forces a motion reconnect.
        /// </summary>
        private const int MOTION_STATUS_UPDATE_TIMEOUT = 120;

        /// <summary>
        /// Handler name passed to the motion and wait helpers whenever no pause handler is
        /// supplied. It always travels together with a null handler.
        /// </summary>
        private const string LOG_PAUSING_NO_HANDLER = "<none>";

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Acoustic board controller, set once in the constructor. Almost every property below is a
        /// direct get/set over it, and subclasses can reach it because it is protected.
        /// </summary>
        protected IAcoustic230Controller _acoustic230Controller;

        #region Public Methods

        #region Constructors
        /// <summary>
        /// Stores the acoustic controller and subscribes to four events. An acoustics connection
        /// change may disconnect everything, motion and RFID connection changes set the
        /// reconnect-required flag, and a method change reprograms water control.
        /// </summary>
        public Instrument230(IEventAggregator eventAggregator, IInstrumentStatus instrumentStatus, IMotionController motion, ICurrentMethodManager currentMethodManager, IRFIDComm rfidComm, IWaterFlowManager waterFlowManager, IAcoustic230Controller acoustic230Controller, ISonoLabSettingsRepository sonoLabSettingsRepository, IWaterControlHelper waterControlHelper, IHandheldRFIDManager handheldRFIDManager, IDosageRepository dosageRepository, ISystemFailuresInfo systemFailuresInfo, IMessageManager messageManager, MethodTimer methodTimer)
            : base(eventAggregator, instrumentStatus, motion, currentMethodManager, rfidComm, waterFlowManager, waterControlHelper, sonoLabSettingsRepository, dosageRepository, handheldRFIDManager, systemFailuresInfo, messageManager, methodTimer)
        {
            _acoustic230Controller = acoustic230Controller;
            _eventAggregator.GetEvent<StatusAcousticsConnectedChanged>().Subscribe(HandleAcousticsConnectedChanged);
            // Motion connection events carry a connection state. Reducing it to a bool lets motion
            // and RFID share HandleConnectionLost.
            _eventAggregator.GetEvent<StatusMotionConnectedChanged>().Subscribe(state => HandleConnectionLost(state.MotionSubsystemConnected()));
            _eventAggregator.GetEvent<StatusRFIDConnectedChanged>().Subscribe(HandleConnectionLost);
            _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Subscribe(HandleMethodChanged);
        }

        /// <summary>
        /// Runs on every current-method change and reapplies the method's temperature setpoint,
        /// limits and pumps through PrepareWaterControl. It does so only when acoustics are
        /// connected and the standalone flag is off, and wraps the call in
        /// ExecuteLogAndDisplayException with an error title and LogAction.Error.
        /// </summary>
        private void HandleMethodChanged(IMethod method)
        {
            if (_instrumentStatus.AcousticsConnected)
            {
                if (!InstrumentConfiguration.Taldarix_ManField_Standalone)
                {
                    ExceptionHandler.ExecuteLogAndDisplayException(() => { this.PrepareWaterControl(true); }, 
                                                                   _logger, 
                                                                   "SonoLab Error", 
                                                                   LogAction.Error);
                }
            }
        }
        #endregion Constructors

        #region Treatment Errors

        /// <summary>
        /// Builds newline-separated error text from two controller words: the run-treatment flags
        /// decide which groups of Acoustic230Errors bits get described. With forDisplay false, the
        /// text starts with the raw flags in binary and includes per-bit hardware and watchdog
        /// detail for the log. With forDisplay true, hardware faults collapse into generic "see
        /// log" lines. For example, flags with only UserAborted set give just its description plus
        /// ".\n" for display, and the binary prefix followed by that line for the log.
        /// </summary>
        private string GetRunTreatmentErrors(bool forDisplay = false)
        {
            string errors = string.Empty;
            var acoustic230Errors = (Acoustic230Errors)_acoustic230Controller.GetErrorsWord();
            var runTreatmentFlags = (RunTreatmentFlags)_acoustic230Controller.GetRunTreatmentFlags();
            if (!forDisplay)
            {
                // The log form starts with the whole flags word in binary, so set bits that have
                // no description below still show up.
                errors = "[RunTreatmentErrors Parm = " + Conversions.ConvertToBinaryString((ulong)(int)runTreatmentFlags) + "] ";
            }
            // Each flag is tested on its own, so several groups can append to the same text,
            // always in this fixed order.
            if (runTreatmentFlags.HasFlag(RunTreatmentFlags.ArgParamOutOfRange))
            {
                errors = CheckForTreatmentParameterErrors(errors, acoustic230Errors);
            }
            if (runTreatmentFlags.HasFlag(RunTreatmentFlags.AcousticsInhibited))
            {
                errors = CheckForAcousticsInhibitedErrors(forDisplay, errors, acoustic230Errors);
            }
            // Either watchdog flag, or both, produces a single watchdog section.
            if (runTreatmentFlags.HasFlag(RunTreatmentFlags.RfWatchdogError) || runTreatmentFlags.HasFlag(RunTreatmentFlags.AcousticsWatchdogError))
            {
                if (forDisplay)
                {
                    errors += HARDWARE_WATCHDOG_ERROR + ", see log for details.\n";
                }
                else
                {
                    // Parses only the leading run of digits. A version string "10510abc" yields
                    // 10510 and takes the error-bit path. A string starting with a non-digit gives
                    // an empty string, which int.Parse rejects with FormatException.
                    string firmwareDigits = new string(ControllerFirmwareVersion.TakeWhile(char.IsDigit).ToArray());
                    if (int.Parse(firmwareDigits) <= OLD_WATCHDOG_FIRMWARE_VERSION)
                    {
                        errors = CheckForOldWatchdogErrors(errors, acoustic230Errors);
                    }
                    else
                    {
                        errors = CheckForNewWatchdogErrors(errors, acoustic230Errors);
                    }
                }
            }
            if (runTreatmentFlags.HasFlag(RunTreatmentFlags.UserAborted))
            {
                errors += RunTreatmentFlags.UserAborted.ToDescription() + ".\n";
            }
            if (runTreatmentFlags.HasFlag(RunTreatmentFlags.PeakPowerLimitExceeded))
            {
                errors += RunTreatmentFlags.PeakPowerLimitExceeded.ToDescription() + ".\n";
            }
            if (runTreatmentFlags.HasFlag(RunTreatmentFlags.AveragePowerLimitExceeded))
            {
                errors += RunTreatmentFlags.AveragePowerLimitExceeded.ToDescription() + ".\n";
            }
            // The placeholder line exists only in the log form. A display caller gets an empty
            // string when nothing is flagged.
            if (string.IsNullOrEmpty(errors) && !forDisplay)
            {
                errors = "No Run Treatment Errors were flagged\n";
            }
            return errors;
        }

        /// <summary>
        /// Appends the inhibit causes (door or cover open, low water level, the EStop bit) the same
        /// way in both forms. The two over-temperature bits and the critically low 48 V bit then
        /// appear either as one generic line per group for display or as one "Hardware error (...)"
        /// line per bit for the log. So both over-temperature bits set give one display line but
        /// two log lines.
        /// </summary>
        private string CheckForAcousticsInhibitedErrors(bool forDisplay, string errors, Acoustic230Errors acoustic230Errors)
        {
            if (acoustic230Errors.HasFlag(Acoustic230Errors.DoorOrCoverOpenFault))
            {
                errors = errors + Acoustic230Errors.DoorOrCoverOpenFault.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.AWaterlevelLowFault))
            {
                errors = errors + Acoustic230Errors.AWaterlevelLowFault.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.EStop_NotImplemented))
            {
                errors = errors + Acoustic230Errors.EStop_NotImplemented.ToDescription() + ".\n";
            }
            if (forDisplay)
            {
                if (acoustic230Errors.HasFlag(Acoustic230Errors.OvertempU40Vadj) || acoustic230Errors.HasFlag(Acoustic230Errors.OvertempU39Hbridge))
                {
                    errors += HARDWARE_INTERNAL_TEMPERATURE_ERROR + ", see log for details.\n";
                }
            }
            else
            {
                if (acoustic230Errors.HasFlag(Acoustic230Errors.OvertempU40Vadj))
                {
                    errors = errors + "Hardware error (" + Acoustic230Errors.OvertempU40Vadj.ToDescription() + ").\n";
                }
                if (acoustic230Errors.HasFlag(Acoustic230Errors.OvertempU39Hbridge))
                {
                    errors = errors + "Hardware error (" + Acoustic230Errors.OvertempU39Hbridge.ToDescription() + ").\n";
                }
            }
            if (forDisplay)
            {
                if (acoustic230Errors.HasFlag(Acoustic230Errors.Voltage48vCriticallyLow))
                {
                    errors += HARDWARE_INTERNAL_VOLTAGE_ERROR + ", see log for details.\n";
                }
            }
            else
            {
                if (acoustic230Errors.HasFlag(Acoustic230Errors.Voltage48vCriticallyLow))
                {
                    errors = errors + "Hardware error (" + Acoustic230Errors.Voltage48vCriticallyLow.ToDescription() + ").\n";
                }
            }
            return errors;
        }

        /// <summary>
        /// Appends one description per out-of-range treatment parameter bit, seven checks in fixed
        /// order. It is called only when ArgParamOutOfRange is flagged, and both forms use the same
        /// text.
        /// </summary>
        private string CheckForTreatmentParameterErrors(string errors, Acoustic230Errors acoustic230Errors)
        {
            if (acoustic230Errors.HasFlag(Acoustic230Errors.PipTooHigh))
            {
                errors = errors + Acoustic230Errors.PipTooHigh.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.DutyFactorTooLow))
            {
                errors = errors + Acoustic230Errors.DutyFactorTooLow.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.DutyFactorTooHigh))
            {
                errors = errors + Acoustic230Errors.DutyFactorTooHigh.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.CyclesPerBurstTooLow))
            {
                errors = errors + Acoustic230Errors.CyclesPerBurstTooLow.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.CyclesPerBurstTooHigh))
            {
                errors = errors + Acoustic230Errors.CyclesPerBurstTooHigh.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.FrequencyTooLow))
            {
                errors = errors + Acoustic230Errors.FrequencyTooLow.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.FrequencyTooHigh))
            {
                errors = errors + Acoustic230Errors.FrequencyTooHigh.ToDescription() + ".\n";
            }
            return errors;
        }

        /// <summary>
        /// Describes watchdog faults from four error-word bits. It is chosen for firmware at or
        /// below OLD_WATCHDOG_FIRMWARE_VERSION and is static because it makes no controller calls.
        /// </summary>
        private static string CheckForOldWatchdogErrors(string errors, Acoustic230Errors acoustic230Errors)
        {
            if (acoustic230Errors.HasFlag(Acoustic230Errors.WatchdogErrorSlow_DEPRECATED))
            {
                errors = errors + "Hardware error (" + Acoustic230Errors.WatchdogErrorSlow_DEPRECATED.ToDescription() + ").\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.WatchdogErrorFast_DEPRECATED))
            {
                errors = errors + "Hardware error (" + Acoustic230Errors.WatchdogErrorFast_DEPRECATED.ToDescription() + ").\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.WatchdogError_DEPRECATED))
            {
                errors = errors + "Hardware error (" + Acoustic230Errors.WatchdogError_DEPRECATED.ToDescription() + ").\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.WatchdogPowerUpTestFailed))
            {
                errors = errors + "Hardware error (" + Acoustic230Errors.WatchdogPowerUpTestFailed.ToDescription() + ").\n";
            }
            return errors;
        }

        /// <summary>
        /// For newer firmware, performs four controller reads: slow, fast and other trip counts
        /// plus the trip list. It formats them into two log lines.
        /// </summary>
        private string CheckForNewWatchdogErrors(string errors, Acoustic230Errors acoustic230Errors)
        {
            uint slowTrips = _acoustic230Controller.GetRfWatchdogTripsDuringTreatmentSlow();
            uint fastTrips = _acoustic230Controller.GetRfWatchdogTripsDuringTreatmentFast();
            uint otherTrips = _acoustic230Controller.GetRfWatchdogTripsDuringTreatmentNone();
            string tripList = _acoustic230Controller.GetRfWatchdogTripsDuringTreatmentList();
            errors += string.Format("Watchdog trip details: Slow trips={0},  Fast trips={1} Other trips={2}.\n", slowTrips, fastTrips, otherTrips);
            errors = errors + "Watchdog trip list = [" + tripList + "]\n";
            return errors;
        }

        #endregion Treatment Errors

        #region Connectivity

        /// <summary>
        /// True when the injected controller is the emulator type. CoverOpen then only sets the
        /// status flag instead of moving the cover axis.
        /// </summary>
        public bool IsAcousticsEmulated
        {
            get { return _acoustic230Controller is Acoustic230ControllerEmulator; }
        }

        /// <summary>
        /// Type test on the injected motion controller.
        /// </summary>
        public bool IsMotionEmulated
        {
            get { return _motion is MotionControllerEmulator; }
        }

        #endregion Connectivity

        #region Working Parameters

        /// <summary>
        /// After the base clearing, passes the WaterAdjustTimeout bit to SetErrorsWordMaskClear.
        /// WaitForWaterAdjustmentToComplete calls this when a reservoir fault comes with a pending
        /// water adjust timeout.
        /// </summary>
        public override void ClearCriticalErrors()
        {
            base.ClearCriticalErrors();
            _acoustic230Controller.SetErrorsWordMaskClear((ulong)Acoustic230Errors.WaterAdjustTimeout);
        }

        #endregion Working Parameters

        #region General Instrument Control

        /// <summary>
        /// Throws NullReferenceException with its own message when there is no controller.
        /// Otherwise it sends the clear-alarms command and blocks the caller for one second before
        /// returning. Controller exceptions are logged in full and rethrown unchanged.
        /// </summary>
        public void ClearChillerAlarms()
        {
            if (_acoustic230Controller == null) throw new NullReferenceException("Unable to clear chiller alarms; no reference to acoustic controller.");
            try
            {
                _acoustic230Controller.SetChillerClearAlarms(true);
                Thread.Sleep(SECONDS_TO_MILLISECONDS);
            }
            catch (Exception ex)
            {
                _logger.Error("Exception while performing clear chiller alarms" + Environment.NewLine + ex.ToString(), ex);
                throw;
            }
        }

        /// <summary>
        /// Same guard and logging pattern as ClearChillerAlarms, but there is no wait after the
        /// reset command.
        /// </summary>
        public void ResetChiller()
        {
            if (_acoustic230Controller == null) throw new NullReferenceException("Unable to reset chiller; no reference to acoustic controller.");
            try
            {
                _acoustic230Controller.SetChillerReset(true);
            }
            catch (Exception ex)
            {
                _logger.Error("Exception while performing chiller reset(true):" + Environment.NewLine + ex.ToString(), ex);
                throw;
            }
        }

        /// <summary>
        /// Logs a warning and sends the system reset inside ExecuteAndIgnoreAllExceptions, passing
        /// true as its second argument. Any exception from the command therefore does not reach the
        /// caller.
        /// </summary>
        public void ResetControllerBoard()
        {
            ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
            {
                _logger.Warn("Sending System Reset command to controller board, this will disconnect the instrument");
                _acoustic230Controller.SetSystemReset(true);
            }, true);
        }

        /// <summary>
        /// Exception test handed to Retryer.DoWithRetries by the degas and temperature-control
        /// setters. It returns true only for the set-value-failed exception type, and false for
        /// null or any other type.
        /// </summary>
        private bool TestForSetValueRejected(Exception ex)
        {
            if (ex == null) return false;
            return (ex is SonoLabAcousticSetValueFailedException);
        }

        #endregion General Instrument Control

        #region Degas control

        /// <summary>
        /// Maps the degas pump onto controller parameters by water control scheme. WCS3_0 and
        /// INTERNAL1_0 use pump 1. WCS3_1 and WCS3_05 report the circulation pump state through
        /// CirculationPumpOn. Any other scheme, including Unknown, logs and throws an acoustic
        /// exception.
        /// </summary>
        public override bool DegasPumpOn
        {
            get
            {
                switch (InstrumentConfiguration.Water_ControlScheme)
                {
                    case WaterControlScheme.WCS3_0:
                    case WaterControlScheme.INTERNAL1_0:
                        return _acoustic230Controller.GetTurnOnPump1();
                    case WaterControlScheme.WCS3_1:
                    case WaterControlScheme.WCS3_05:
                        return CirculationPumpOn;
                    default:
                        string warningMessage = string.Format("Can't get degas pump status, invalid Water Control Scheme [{0}]", InstrumentConfiguration.Water_ControlScheme);
                        _logger.Error(warningMessage);
                        throw new SonoLabAcousticException(warningMessage);
                }
            }
            set
            {
                // Skips the write when the value equals the status object's cached DegasPumpOn;
                // the controller itself is not read for this comparison.
                if (value == _instrumentStatus.DegasPumpOn)
                {
                    return;
                }
                try
                {
                    switch (InstrumentConfiguration.Water_ControlScheme)
                    {
                        case WaterControlScheme.WCS3_0:
                        case WaterControlScheme.INTERNAL1_0:
                            // The write is retried through Retryer with TestForSetValueRejected
                            // classifying exceptions. The cached status below is updated only if
                            // this returns without throwing.
                            Retryer.DoWithRetries(
                                String.Format("SetTurnOnPump1({0})", value),
                                () => _acoustic230Controller.SetTurnOnPump1(value),
                                3, SECONDS_TO_MILLISECONDS, 1, TestForSetValueRejected);
                            break;
                        case WaterControlScheme.WCS3_1:
                        case WaterControlScheme.WCS3_05:
                            // WCS3_1 and WCS3_05 write nothing to the controller here, yet still
                            // fall through and update the cached status value.
                            break;
                        default:
                            string warningMessage = string.Format("Can't set degas pump status, invalid Water Control Scheme [{0}]", InstrumentConfiguration.Water_ControlScheme);
                            _logger.Error(warningMessage);
                            throw new SonoLabAcousticException(warningMessage);
                    }
                    // Reached only when no exception escaped the switch, so the cache changes only
                    // after a successful write or a no-write scheme.
                    _instrumentStatus.DegasPumpOn = value;
                }
                catch (SonoLabAcousticSetValueFailedException ex)
                {
                    // Could not turn on pump because something else conflicts with it
                    if (_instrumentStatus.CurrentMethodState.IsExecuting())
                    {
                        // While a method is executing, a rejected write is rewrapped as an
                        // acoustic exception tagged SetValueRejected, with the original as its
                        // inner exception.
                        string desiredState = value ? "on" : "off";
                        throw new SonoLabAcousticException("Problem turning degas pump control " + desiredState, ex)
                        {
                            AcousticControllerException = AcousticExceptionType.SetValueRejected
                        };
                    }
                    // Outside method execution, the set-value-failed exception propagates
                    // unchanged.
                    throw;
                }
            }
        }

        /// <summary>
        /// The getter follows the same scheme mapping as DegasPumpOn. The setter writes pump 1 only
        /// for WCS3_0 and INTERNAL1_0 and does nothing for every other scheme, including the two
        /// whose getter reads the circulation setpoint.
        /// </summary>
        public float DegasPumpSetpoint
        {
            get
            {
                switch (InstrumentConfiguration.Water_ControlScheme)
                {
                    case WaterControlScheme.WCS3_0:
                    case WaterControlScheme.INTERNAL1_0:
                        return _acoustic230Controller.GetSpeedSetpointPump1();
                    case WaterControlScheme.WCS3_1:
                    case WaterControlScheme.WCS3_05:
                        return CirculationPumpSetpoint;
                    default:
                        string warningMessage = string.Format("Can't get degas pump setpoint, invalid Water Control Scheme [{0}]", InstrumentConfiguration.Water_ControlScheme);
                        _logger.Error(warningMessage);
                        throw new SonoLabAcousticException(warningMessage);
                }
            }
            set
            {
                switch (InstrumentConfiguration.Water_ControlScheme)
                {
                    case WaterControlScheme.WCS3_0:
                    case WaterControlScheme.INTERNAL1_0:
                        _acoustic230Controller.SetSpeedSetpointPump1(value);
                        break;
                }
            }
        }

        /// <summary>
        /// Measured speed can be read only on WCS3_0 and INTERNAL1_0; other schemes throw
        /// not-supported. Setting this property writes the setpoint, not a speed, by delegating to
        /// DegasPumpSetpoint.
        /// </summary>
        public float DegasPumpSpeed
        {
            get
            {
                switch (InstrumentConfiguration.Water_ControlScheme)
                {
                    case WaterControlScheme.WCS3_0:
                    case WaterControlScheme.INTERNAL1_0:
                        return _acoustic230Controller.GetSpeedPump1();
                    default:
                        throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED;
                }
            }
            set
            {
                this.DegasPumpSetpoint = value;
            }
        }
        #endregion Degas control

        #region Circulation control

        /// <summary>
        /// The circulation pump is pump 2 on INTERNAL1_0, the chiller pump on WCS3_0, and pump 1 on
        /// WCS3_1 and WCS3_05. That last mapping is why DegasPumpOn reads this property for those
        /// two schemes.
        /// </summary>
        public bool CirculationPumpOn
        {
            get
            {
                switch (InstrumentConfiguration.Water_ControlScheme)
                {
                    case WaterControlScheme.INTERNAL1_0:
                        return _acoustic230Controller.GetTurnOnPump2();
                    case WaterControlScheme.WCS3_0:
                        return _acoustic230Controller.GetChillerPumpOn();
                    case WaterControlScheme.WCS3_1:
                    case WaterControlScheme.WCS3_05:
                        return _acoustic230Controller.GetTurnOnPump1();
                    default:
                        string warningMessage = string.Format("Can't get circulation pump status, invalid Water Control Scheme [{0}]", InstrumentConfiguration.Water_ControlScheme);
                        _logger.Error(warningMessage);
                        throw new SonoLabAcousticException(warningMessage);
                }
            }
            // Unlike the getter, the setter ignores an unmapped scheme without logging or
            // throwing.
            set
            {
                switch (InstrumentConfiguration.Water_ControlScheme)
                {
                    case WaterControlScheme.INTERNAL1_0:
                        _acoustic230Controller.SetTurnOnPump2(value);
                        break;
                    case WaterControlScheme.WCS3_0:
                        _acoustic230Controller.SetChillerPumpOn(value);
                        break;
                    case WaterControlScheme.WCS3_1:
                    case WaterControlScheme.WCS3_05:
                        _acoustic230Controller.SetTurnOnPump1(value);
                        break;
                }
            }
        }

        /// <summary>
        /// Pump 1 on WCS3_1 and WCS3_05, pump 2 on INTERNAL1_0. WCS3_0 and any unknown scheme throw
        /// not-supported on both get and set.
        /// </summary>
        public float CirculationPumpSetpoint
        {
            get
            {
                switch (InstrumentConfiguration.Water_ControlScheme)
                {
                    case WaterControlScheme.WCS3_1:
                    case WaterControlScheme.WCS3_05:
                        return _acoustic230Controller.GetSpeedSetpointPump1();
                    case WaterControlScheme.INTERNAL1_0:
                        return _acoustic230Controller.GetSpeedSetpointPump2();
                    case WaterControlScheme.WCS3_0:
                    default:
                        throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED;
                }
            }
            set
            {
                switch (InstrumentConfiguration.Water_ControlScheme)
                {
                    case WaterControlScheme.WCS3_1:
                    case WaterControlScheme.WCS3_05:
                        _acoustic230Controller.SetSpeedSetpointPump1(value);
                        break;
                    case WaterControlScheme.INTERNAL1_0:
                        _acoustic230Controller.SetSpeedSetpointPump2(value);
                        break;
                    case WaterControlScheme.WCS3_0:
                    default:
                        throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED;
                }
            }
        }

        /// <summary>
        /// Read-only measured speed with the same scheme mapping and not-supported cases as
        /// CirculationPumpSetpoint.
        /// </summary>
        public float CirculationPumpSpeed
        {
            get
            {
                switch (InstrumentConfiguration.Water_ControlScheme)
                {
                    case WaterControlScheme.WCS3_1:
                    case WaterControlScheme.WCS3_05:
                        return _acoustic230Controller.GetSpeedPump1();
                    case WaterControlScheme.INTERNAL1_0:
                        return _acoustic230Controller.GetSpeedPump2();
                    case WaterControlScheme.WCS3_0:
                    default:
                        throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED;
                }
            }
        }

        /// <summary>
        /// Unconditional pass-through with no scheme check.
        /// </summary>
        public uint ChillerPumpPwmSetpoint
        {
            get
            {
                return _acoustic230Controller.GetChillerPumpPwmSetpoint();
            }
            set
            {
                _acoustic230Controller.SetChillerPumpPwmSetpoint(value);
            }
        }

        #endregion Circulation control

        #region Temperature control

        /// <summary>
        /// The getter reads the controller. The setter skips the write when the value exactly
        /// equals the status object's cached setpoint, and updates that cache only after the
        /// controller write returns.
        /// </summary>
        public float TempSetpoint
        {
            get { return _acoustic230Controller.GetMethodTemperatureSetpoint(); }
            set
            {
                if (value == _instrumentStatus.TempSetpoint) return;
                _acoustic230Controller.SetMethodTemperatureSetpoint(value);
                _instrumentStatus.TempSetpoint = value;
            }
        }

        /// <summary>
        /// Method running limits that PrepareWaterControl writes from the loaded method, or 15 and
        /// 25 when no method is loaded. Neither setter compares against a cache.
        /// </summary>
        public float MinMethodTemp
        {
            get { return _acoustic230Controller.GetMethodWaterTemp_ErrLimitLow(); }
            set
            {
                _acoustic230Controller.SetMethodWaterTemp_ErrLimitLow(value);
            }
        }

        public float MaxMethodTemp
        {
            get { return _acoustic230Controller.GetMethodWaterTemp_ErrLimitHigh(); }
            set
            {
                _acoustic230Controller.SetMethodWaterTemp_ErrLimitHigh(value);
            }
        }

        /// <summary>
        /// The getter returns the configured minimum, while the setter writes the controller's
        /// water temperature low error limit. A set followed by a get can therefore return
        /// different values; TempFaultLowLimit reads back what was written.
        /// </summary>
        public float MinCriticalTemp
        {
            get { return (float)InstrumentConfiguration.Water_TemperatureMin; }
            set
            {
                _acoustic230Controller.SetWaterTemperature_ErrLimitLow(value);
            }
        }

        /// <summary>
        /// Same split as MinCriticalTemp: the getter returns configuration, the setter writes the
        /// controller high error limit, and TempFaultHighLimit reads it back.
        /// </summary>
        public float MaxCriticalTemp
        {
            get { return (float)InstrumentConfiguration.Water_TemperatureMax; }
            set
            {
                _acoustic230Controller.SetWaterTemperature_ErrLimitHigh(value);
            }
        }

        public float CurrentTemp
        {
            get { return _acoustic230Controller.GetWaterTemperature(); }
        }

        public float TempFaultHighLimit
        {
            get { return _acoustic230Controller.GetWaterTemperature_ErrLimitHigh(); }
        }

        public float TempFaultLowLimit
        {
            get { return _acoustic230Controller.GetWaterTemperature_ErrLimitLow(); }
        }

        public float Humidity
        {
            get { return _acoustic230Controller.GetHumidity(); }
        }

        /// <summary>
        /// Schemes without chiller support always report true, and sets on them do nothing and
        /// leave the status untouched. With a chiller, the setter retries through Retryer, updates
        /// ChillerTempControlOn only on success, and rewraps a rejection during method execution as
        /// SetValueRejected, as DegasPumpOn does.
        /// </summary>
        public bool TemperatureControlOn
        {
            get
            {
                if (InstrumentConfiguration.Water_ControlScheme.IsChillerSupported())
                    return _acoustic230Controller.GetChillerTemperatureControlOn();
                else
                    return true;
            }
            set
            {
                try
                {
                    if (InstrumentConfiguration.Water_ControlScheme.IsChillerSupported())
                    {
                        Retryer.DoWithRetries(
                            String.Format("SetChillerTemperatureControlOn({0})", value),
                            () => _acoustic230Controller.SetChillerTemperatureControlOn(value),
                            3, SECONDS_TO_MILLISECONDS, 1, TestForSetValueRejected);
                        _instrumentStatus.ChillerTempControlOn = value;
                    }
                }
                catch (SonoLabAcousticSetValueFailedException ex)
                {
                    // Could not set something because its tied to our current method
                    if (_instrumentStatus.CurrentMethodState.IsExecuting())
                    {
                        throw new SonoLabAcousticException("Problem setting temperature control", ex)
                        {
                            AcousticControllerException = AcousticExceptionType.SetValueRejected
                        };
                    }
                    throw;
                }
            }
        }

        #endregion Temperature control

        #region Water control

        /// <summary>
        /// Pass-throughs to the controller's filling and emptying water level target offsets, with
        /// no caching.
        /// </summary>
        public float WaterLevelFillingOffset
        {
            get
            {
                return _acoustic230Controller.GetWaterLevelTargetOffsetFilling();
            }
            set
            {
                _acoustic230Controller.SetWaterLevelTargetOffsetFilling(value);
            }
        }
        public float WaterLevelEmptyingOffset
        {
            get
            {
                return _acoustic230Controller.GetWaterLevelTargetOffsetEmptying();
            }
            set
            {
                _acoustic230Controller.SetWaterLevelTargetOffsetEmptying(value);
            }
        }

        /// <summary>
        /// Stored in the motion controller, not the acoustic one.
        /// </summary>
        public int HomeOffset
        {
            get { return _motion.HomeOffset; }
            set { _motion.HomeOffset = value; }
        }

        /// <summary>
        /// The valve and light setters share one pattern: skip when the value equals the cached
        /// status flag, write the controller, then update the cache. The getters always read the
        /// controller, so they can differ from the cached flag.
        /// </summary>
        public bool SupplyValve
        {
            get { return _acoustic230Controller.GetSupplyValve(); }
            set
            {
                if (value == _instrumentStatus.SupplyValveOpen) return;
                _acoustic230Controller.SetSupplyValve(value);
                _instrumentStatus.SupplyValveOpen = value;
            }
        }

        public bool WasteValve
        {
            get { return _acoustic230Controller.GetWasteValve(); }
            set
            {
                if (value == _instrumentStatus.WasteValveOpen) return;
                _acoustic230Controller.SetWasteValve(value);
                _instrumentStatus.WasteValveOpen = value;
            }
        }

        public bool BypassValve
        {
            get { return _acoustic230Controller.GetBypassValve(); }
            set
            {
                if (value == _instrumentStatus.BypassValveOpen) return;
                _acoustic230Controller.SetBypassValve(value);
                _instrumentStatus.BypassValveOpen = value;
            }
        }

        public bool Light
        {
            get { return _acoustic230Controller.GetLightControl(); }
            set
            {
                if (value == _instrumentStatus.LightOn) return;
                _acoustic230Controller.SetLightControl(value);
                _instrumentStatus.LightOn = value;
            }
        }

        /// <summary>
        /// Overrides the base water level with a direct controller reading on every access.
        /// </summary>
        public override float WaterLevel
        {
            get { return _acoustic230Controller.GetWaterLevel(); }
        }

        public float WaterPressure
        {
            get { return _acoustic230Controller.GetWaterPressure(); }
        }


        #endregion Water control

        #region Transducer Control

        public float CurrentPower
        {
            get { return _acoustic230Controller.GetPowerLevel(); }
        }

        /// <summary>
        /// Holds the last value read or written. The getter refreshes it from the controller on
        /// every read, so the setter's equality check compares against the most recent read or
        /// write, not against the status object.
        /// </summary>
        private float _transducerAcousticEfficiency;
        public float TransducerAcousticEfficiency
        {
            get
            {
                _transducerAcousticEfficiency = _acoustic230Controller.GetAcousticEfficiency();
                return _transducerAcousticEfficiency;
            }
            set
            {
                // Skips redundant writes. For example, reading 0.8 and then setting 0.8 sends
                // nothing and leaves the status object's AcousticEfficiency untouched.
                if (_transducerAcousticEfficiency == value) return;
                _transducerAcousticEfficiency = value;
                _acoustic230Controller.SetAcousticEfficiency(_transducerAcousticEfficiency);
                _instrumentStatus.AcousticEfficiency = _transducerAcousticEfficiency;
            }
        }

        public float TransducerCenterFrequency
        {
            get { return _acoustic230Controller.GetTransducerCenterFrequency(); }
            set { _acoustic230Controller.SetTransducerCenterFrequency(value); }
        }

        public float TransducerImpedance
        {
            get { return _acoustic230Controller.GetTransducerImpedance(); }
            set { _acoustic230Controller.SetTransducerImpedance(value); }
        }
        public string TransducerModel
        {
            get { return _acoustic230Controller.GetTransducerModel(); }
            set { _acoustic230Controller.SetTransducerModel(value); }
        }
        public string TransducerSerialNumber
        {
            get { return _acoustic230Controller.GetTransducerSerialNumber(); }
            set { _acoustic230Controller.SetTransducerSerialNumber(value); }
        }
        /// <summary>
        /// Returns a constant without contacting the controller.
        /// </summary>
        public int TransducerOnTime
        {
            get
            {
                return 999999;//SHOULD BE ALWAYS 999,999
            }
        }

        #endregion Transducer Control

        #region UV Control

        public bool UVControl
        {
            get { return _acoustic230Controller.GetUvControlOn(); }
            set { _acoustic230Controller.SetUvControlOn(value); }
        }

        /// <summary>
        /// The controller stores the period as uint. A negative int cast to uint wraps (-1 becomes
        /// 4294967295), and a stored value above int.MaxValue reads back negative.
        /// </summary>
        public int UVTotalPeriod
        {
            get { return (int)_acoustic230Controller.GetUvMod_TotalPeriod(); }
            set { _acoustic230Controller.SetUvMod_TotalPeriod((uint)value); }
        }

        public float UVDutyCycle
        {
            get { return _acoustic230Controller.GetUvMod_DutyCycleOn(); }
            set { _acoustic230Controller.SetUvMod_DutyCycleOn(value); }
        }

        public float UVLightCurrent
        {
            get { return _acoustic230Controller.GetUvLampCurrent(); }
        }

        #endregion UV Control

        #region Cover/Door Control

        /// <summary>
        /// The last requested cover state. The getter returns this request, not a sensor reading.
        /// </summary>
        private bool _coverOpen;
        public bool CoverOpen
        {
            get { return _coverOpen; }
            set
            {
                // Does nothing at all, not even recording the request, when the configured cover
                // type cannot be opened remotely.
                if (!InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable()) return;

                _coverOpen = value;
                // Recording the request clears the motion-manually-stopped flag before any
                // movement. With emulated acoustics only DoorOrCoverOpen is set; otherwise the
                // cover axis is driven inside ExecuteMotion.
                _instrumentStatus.MotionManuallyStopped = false;

                if (IsAcousticsEmulated)
                {
                    _instrumentStatus.DoorOrCoverOpen = _coverOpen;
                }
                else
                {
                    ExecuteMotion(() =>
                    {
                        if (_coverOpen)
                        {
                            var state = _instrumentStatus.AxisStates[InstrumentConfiguration.Motion_CoverAxis];
                            // Opening moves only while the cover axis state has
                            // ForwardLimitInactive set; otherwise no move is made.
                            if (state.HasFlag(AxisState.ForwardLimitInactive))
                            {
                                // home established above limit
                                if (_instrumentStatus.IsHomeEstablished)
                                {
                                    // move to open position
                                    var target = _instrumentStatus.Position.Copy();
                                    // With home established, the first move is absolute and slow.
                                    // It goes to the initial open coordinate, keeping every other
                                    // axis at its copied current position.
                                    target[InstrumentConfiguration.Motion_CoverAxis] = InstrumentConfiguration.Instrument_InitialCoverOpenCoord;
                                    SetMotionSpeed(MotionSpeed.Slow);
                                    MoveAbsoluteWithRetries(target, false, false, true, LOG_PAUSING_NO_HANDLER, null);
                                    WaitTillNotMoving(LOG_PAUSING_NO_HANDLER, null, false);
                                    // move past limit switch less slowly
                                    target = Coordinate.CreateCoordinateOfLength(InstrumentConfiguration.Motion_NumberOfAxes);
                                    // The second move is relative on a coordinate built by
                                    // CreateCoordinateOfLength, with only the cover axis assigned
                                    // Instrument_CoverOpenValue. It runs at Normal speed.
                                    target[InstrumentConfiguration.Motion_CoverAxis] = InstrumentConfiguration.Instrument_CoverOpenValue;
                                    SetMotionSpeed(MotionSpeed.Normal);
                                    MoveRelativeWithRetries(target, false, true, true);
                                }
                                // home not established, move over limit slowly
                                else
                                {
                                    // Without home, a single relative move of Axis.D at half its
                                    // configured movement speed (for example 10 becomes 5). The
                                    // axis is Axis.D here rather than Motion_CoverAxis.
                                    MoveSingleAxisRelativeWithRetries(Axis.D, InstrumentConfiguration.Instrument_CoverOpenValue, InstrumentConfiguration.Motion_MovementSpeeds.Select(s => s / 2.0).ToList()[(int)Axis.D]);
                                }
                                WaitTillNotMoving(LOG_PAUSING_NO_HANDLER, null, false);
                                // Every cover move that runs leaves motion speed set to Slow.
                                SetMotionSpeed(MotionSpeed.Slow);
                            }
                        }
                        else
                        {
                            var state = _instrumentStatus.AxisStates[InstrumentConfiguration.Motion_CoverAxis];
                            // Closing moves only while the cover axis state has
                            // ReverseLimitInactive set.
                            if (state.HasFlag(AxisState.ReverseLimitInactive))
                            {
                                // home established below limit
                                if (_instrumentStatus.IsHomeEstablished)
                                {
                                    // raise holder above plate carrier if necessary
                                    if (_instrumentStatus.Position[InstrumentConfiguration.Motion_ZAxis] > InstrumentConfiguration.Motion_HolderClearOfCoverHeight)
                                    {
                                        var clearOfCoverTarget = _instrumentStatus.Position.Copy();
                                        clearOfCoverTarget[InstrumentConfiguration.Motion_ZAxis] = InstrumentConfiguration.Motion_HolderClearOfCoverHeight;
                                        SetMotionSpeed(MotionSpeed.Slow);
                                        MoveAbsoluteWithRetries(clearOfCoverTarget, true, false, true, LOG_PAUSING_NO_HANDLER, null);
                                        WaitTillNotMoving(LOG_PAUSING_NO_HANDLER, null, false);
                                    }
                                    // move to close position
                                    var target = _instrumentStatus.Position.Copy();
                                    target[InstrumentConfiguration.Motion_CoverAxis] = InstrumentConfiguration.Instrument_InitialCoverCloseCoord;
                                    SetMotionSpeed(MotionSpeed.Slow);
                                    MoveAbsoluteWithRetries(target, false, false, true, LOG_PAUSING_NO_HANDLER, null);
                                    WaitTillNotMoving(LOG_PAUSING_NO_HANDLER, null, false);
                                    // move past limit switch less slowly
                                    target = Coordinate.CreateCoordinateOfLength(InstrumentConfiguration.Motion_NumberOfAxes);
                                    // The closing counterpart of the open sequence: an absolute
                                    // move to the initial close coordinate, then a relative move
                                    // of minus Instrument_CoverOpenValue on the cover axis.
                                    target[InstrumentConfiguration.Motion_CoverAxis] = -1.0 * InstrumentConfiguration.Instrument_CoverOpenValue;
                                    SetMotionSpeed(MotionSpeed.Normal);
                                    MoveRelativeWithRetries(target, false, true, true);
                                }
                                // home not established, move over limit slowly
                                else
                                {
                                    // Without home, moves Axis.D by minus
                                    // Instrument_CoverOpenValue at half its configured speed.
                                    MoveSingleAxisRelativeWithRetries(Axis.D, -1.0 * InstrumentConfiguration.Instrument_CoverOpenValue, InstrumentConfiguration.Motion_MovementSpeeds.Select(s => s / 2.0).ToList()[(int)Axis.D]);
                                }
                                WaitTillNotMoving(LOG_PAUSING_NO_HANDLER, null, false);
                                SetMotionSpeed(MotionSpeed.Slow);
                            }
                        }
                    }, "Instrument230.CoverOpen");
                    // Waits again outside ExecuteMotion, so the setter returns only after motion
                    // has stopped.
                    WaitTillNotMoving(LOG_PAUSING_NO_HANDLER, null, false);
                }
            }
        }

        #endregion Cover/Door Control

        #region Status

        #region Product Info

        /// <summary>
        /// Read once from the controller and cached. On that first read, the model is mapped to an
        /// instrument type that must be in the configured instrument's family; otherwise an
        /// unsupported-instrument exception is thrown. The model is assigned to the cache before
        /// that check, so a later read returns it without checking again.
        /// </summary>
        public string InstrumentModel
        {
            get
            {
                if (_instrumentModel == null)
                {
                    _instrumentModel = _acoustic230Controller.GetInstrumentModel();
                    InstrumentType type = InstrumentTypeHelper.InstrumentModelToType(_instrumentModel);
                    if (!InstrumentConfiguration.Instrument.IsInSameFamily(type))
                    {
                        throw new SonoLabUnsupportedInstrumentException();
                    }

                }
                return _instrumentModel;
            }
            // Writes the cache and then the controller. There is no family check on this path.
            set
            {
                _instrumentModel = value;
                _acoustic230Controller.SetInstrumentModel(value);
            }
        }
        private string _instrumentModel = null;

        /// <summary>
        /// The serial number properties share one lazy cache: null means not yet read. A setter
        /// writes the cache first and then the controller.
        /// </summary>
        public string InstrumentSerialNumber
        {
            get
            {
                if (_instrumentSerialNumber == null)
                {
                    _instrumentSerialNumber = _acoustic230Controller.GetInstrumentSerialNumber();
                }
                return _instrumentSerialNumber;
            }
            set
            {
                _instrumentSerialNumber = value;
                _acoustic230Controller.SetInstrumentSerialNumber(value);
            }
        }
        private string _instrumentSerialNumber = null;

        public string OnDeckSerialNumber
        {
            get
            {
                if (_onDeckSerialNumber == null)
                {
                    _onDeckSerialNumber = _acoustic230Controller.GetSerialNumberOnDeck();
                }
                return _onDeckSerialNumber;
            }
            set
            {
                _onDeckSerialNumber = value;
                _acoustic230Controller.SetSerialNumberOnDeck(value);
            }
        }
        private string _onDeckSerialNumber = null;

        public string EBoxSerialNumber
        {
            get
            {
                if (_eBoxSerialNumber == null)
                {
                    _eBoxSerialNumber = _acoustic230Controller.GetSerialNumberEBox();
                }
                return _eBoxSerialNumber;
            }
            set
            {
                _eBoxSerialNumber = value;
                _acoustic230Controller.SetSerialNumberEBox(value);
            }
        }
        private string _eBoxSerialNumber = null;

        public string WscSerialNumber
        {
            get
            {
                if (_wcsSerialNumber == null)
                {
                    _wcsSerialNumber = _acoustic230Controller.GetSerialNumberWcs30();
                }
                return _wcsSerialNumber;
            }
            set
            {
                _wcsSerialNumber = value;
                _acoustic230Controller.SetSerialNumberWcs30(value);
            }
        }
        private string _wcsSerialNumber = null;

        /// <summary>
        /// Not cached, unlike the serial numbers above, so every access is a controller call.
        /// </summary>
        public string ControllerSerialNumber
        {
            get { return _acoustic230Controller.GetBoardSerialNumber(); }
            set { _acoustic230Controller.SetBoardSerialNumber(value); }
        }

        public string ControllerBoardVersion
        {
            get { return _acoustic230Controller.GetControllerBoardVersion(); }
            set { _acoustic230Controller.SetControllerBoardVersion(value); }
        }

        /// <summary>
        /// An empty string means not yet read. An empty reply from the controller is requested
        /// again on every access until a non-empty one is cached.
        /// </summary>
        private string _controllerFirmwareVersion = "";
        /// <summary>
        /// GetRunTreatmentErrors parses the leading digits of this value to choose the watchdog
        /// report format.
        /// </summary>
        public override string ControllerFirmwareVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_controllerFirmwareVersion))
                {
                    _controllerFirmwareVersion = _acoustic230Controller.GetSccsRevision();
                }
                return _controllerFirmwareVersion;
            }
        }

        public float CalibrationImpedance
        {
            get { return _acoustic230Controller.GetCalibrationImpedance(); }
            set { _acoustic230Controller.SetCalibrationImpedance(value); }
        }
        #endregion Product Info

        #region Pump Control/Health Info

        public string DegasPumpSerialNumber
        {
            get { return _acoustic230Controller.GetSerialNumberPump1(); }
            set { _acoustic230Controller.SetSerialNumberPump1(value); }
        }

        public string CirculationPumpSerialNumber
        {
            get { return _acoustic230Controller.GetSerialNumberPump2(); }
            set { _acoustic230Controller.SetSerialNumberPump2(value); }
        }

        public string ChillerPumpSerialNumber
        {
            get { return (_acoustic230Controller.GetChillerPumpSerialNumber()); }
        }
        #endregion Pump Control/Health Info

        #endregion Status

        #region Diagnostics
        public ulong StatusWord
        {
            get { return _acoustic230Controller.GetStatusWord(); }
        }

        public ulong ErrorsWord { get { return _acoustic230Controller.GetErrorsWord(); } }

        /// <summary>
        /// Highest numeric value among Acoustic230Commands, found by casting Enum.GetValues to int.
        /// For example, members valued 1, 7 and 42 give 42.
        /// </summary>
        public int LargestGUIx => Enum.GetValues(typeof(Acoustic230Commands)).Cast<int>().Max();

        /// <summary>
        /// Writes only when value is non-empty, then always reads back. An empty or null value
        /// therefore makes this a plain read of the named parameter.
        /// </summary>
        public string SendDirectMessage(string command, string value)
        {
            if (!string.IsNullOrEmpty(value)) _acoustic230Controller.SetParameterValue(command, value);
            return _acoustic230Controller.GetParameterValue(command);
        }

        /// <summary>
        /// The calibration gains and offsets from here through the ramp-up times are direct
        /// controller pass-throughs with no caching or range checks.
        /// </summary>
        public float IntensityScaleGain
        {
            get { return _acoustic230Controller.GetIntensityScalingGain(); }
            set { _acoustic230Controller.SetIntensityScalingGain(value); }
        }

        public float IntensityScaleOffset
        {
            get { return _acoustic230Controller.GetIntensityScalingOffset(); }
            set { _acoustic230Controller.SetIntensityScalingOffset(value); }
        }

        public float ISquaredADCGain
        {
            get { return _acoustic230Controller.GetISquaredAdcVoltageGain(); }
            set { _acoustic230Controller.SetISquaredAdcVoltageGain(value); }
        }

        public float ISquaredADCOffset
        {
            get { return _acoustic230Controller.GetISquaredAdcVoltageOffset(); }
            set { _acoustic230Controller.SetISquaredAdcVoltageOffset(value); }
        }

        public float RfPowerADCGain
        {
            get { return _acoustic230Controller.GetRfPowerAdcVoltageGain(); }
            set { _acoustic230Controller.SetRfPowerAdcVoltageGain(value); }
        }

        public float RfPowerADCOffset
        {
            get { return _acoustic230Controller.GetRfPowerAdcVoltageOffset(); }
            set { _acoustic230Controller.SetRfPowerAdcVoltageOffset(value); }
        }

        public float VoltageAdjustAdcGain
        {
            get { return _acoustic230Controller.GetVadjAdcVoltageGain(); }
            set { _acoustic230Controller.SetVadjAdcVoltageGain(value); }
        }

        public float VoltageAdjustAdcOffset
        {
            get { return _acoustic230Controller.GetVadjAdcVoltageOffset(); }
            set { _acoustic230Controller.SetVadjAdcVoltageOffset(value); }
        }

        public float VoltageAdjustDacGain
        {
            get { return _acoustic230Controller.GetVoltageDacScalingGain(); }
            set { _acoustic230Controller.SetVoltageDacScalingGain(value); }
        }
        public float VoltageAdjustDacOffset
        {
            get { return _acoustic230Controller.GetVoltageDacScalingOffset(); }
            set { _acoustic230Controller.SetVoltageDacScalingOffset(value); }
        }

        /// <summary>
        /// Init writes 0 to both ramp-up times when firmware is at least
        /// RAMPUP_MIN_FIRMWARE_VERSION.
        /// </summary>
        public float StartRampupTimeDF
        {
            get { return _acoustic230Controller.GetStartRampupTimeDF(); }
            set { _acoustic230Controller.SetStartRampupTimeDF(value); }
        }
        public float StartRampupTimePIP
        {
            get { return _acoustic230Controller.GetStartRampupTimePIP(); }
            set { _acoustic230Controller.SetStartRampupTimePIP(value); }
        }
        #endregion Diagnostics

        #region Configuration


        /// <summary>
        /// After base conformance, settles the water control scheme. For WCS3_05 and WCS3_1 it then
        /// sets the wait-after-fill to 120 seconds unless the configuration file explicitly
        /// overrides it. InitAcoustics calls this, so the scheme is known before
        /// SetInitialWaterFlowState uses any pump property.
        /// </summary>
        public override void ConformToInstrumentModel(string instrumentModel)
        {
            base.ConformToInstrumentModel(instrumentModel);
            DetermineWaterControlScheme();
            if (InstrumentConfiguration.Water_ControlScheme == WaterControlScheme.WCS3_05 || InstrumentConfiguration.Water_ControlScheme ==WaterControlScheme.WCS3_1)
            {
                // By default, force configuration of WaterWaitAfterFillFromEmpty unless explicitly overridden by configuration file 
                if (!ConfigurationOverrides.IsOverridden(() => InstrumentConfiguration.Water_WaitAfterFillFromEmpty))
                {
                    InstrumentConfiguration.Water_WaitAfterFillFromEmpty = DEFAULT_WCS_3_1_WAIT_AFTER_FILL_FROM_EMPTY;
                }
            }
        }
        /// <summary>
        /// Asks the controller only when configuration says Unknown; a configured scheme is kept
        /// and logged as an override. The circulation pump number selects the scheme, and Pump1
        /// further depends on the bath temperature sensor. Example: Pump1 with sensor 1 gives
        /// WCS3_05, and Pump1 with sensor 0 gives WCS3_1.
        /// </summary>
        private void DetermineWaterControlScheme()
        {
            if (InstrumentConfiguration.Water_ControlScheme == WaterControlScheme.Unknown)
            {
                uint pump = _acoustic230Controller.GetWaterSystemPumpCirc();
                switch (pump)
                {
                    case (uint)Acoustic230Pumps.Pump1:
                        var sensor = _acoustic230Controller.GetBathTemperatureSensor();
                        InstrumentConfiguration.Water_ControlScheme = (sensor == 1) ? WaterControlScheme.WCS3_05 : WaterControlScheme.WCS3_1;
                        break;
                    case (uint)Acoustic230Pumps.Pump2:
                        InstrumentConfiguration.Water_ControlScheme = WaterControlScheme.INTERNAL1_0;
                        break;
                    case (uint)Acoustic230Pumps.Pump3:
                        InstrumentConfiguration.Water_ControlScheme = WaterControlScheme.WCS3_0;
                        break;
                    // Any pump number other than the three known ones logs and throws.
                    // Water_ControlScheme then stays Unknown, and the scheme-mapped properties
                    // throw for it.
                    default:
                        string warningMessage = string.Format("Invalid Water System circulation pump number [pump={0}] returned by instrument", pump);
                        _logger.Error(warningMessage);
                        throw new SonoLabAcousticException(warningMessage);
                }
                _logger.Info(string.Format("Water control scheme set to {0} per Instrument parameter", InstrumentConfiguration.Water_ControlScheme));
            }
            else
            {
                _logger.Info(string.Format("Overriding Water control scheme to {0} per configuration file", InstrumentConfiguration.Water_ControlScheme));
            }
        }

        /// <summary>
        /// Turns water flow control on in the status object, optionally shuts water off with errors
        /// only logged, then either starts circulation and degas or forces degas off. The second
        /// branch runs when the bath cannot circulate or the standalone flag is set. Exceptions
        /// from CirculateWater and the DegasPumpOn setter are not caught here.
        /// </summary>
        public void SetInitialWaterFlowState(bool turnOffWaterOnStartup = true)
        {
            _instrumentStatus.WaterFlowControlOn = true;
            if (turnOffWaterOnStartup)
            {
                _logger.Info("Shutting off water to make sure to cancel any water adjust task that are running on the instrument");
                ExceptionHandler.ExecuteAndLogException(() => this.ShutOffWater(), _logger, logAction: LogAction.Error);
            }
            if (this.CanCirculate() && !InstrumentConfiguration.Taldarix_ManField_Standalone)
            {
                _logger.Info("Turning on Circulation and Degas");
                // sets temperature control to ON
                this.CirculateWater();
                // sets degas to ON
                this.DegasPumpOn = true;
            }
            else
            {
                _logger.Info("Bath is drained, making sure Degas is off.");
                this.DegasPumpOn = false;
            }
        }

        /// <summary>
        /// Only motion status polling is started or stopped here; acoustic parameter polling has
        /// its own Restart/Stop pair below.
        /// </summary>
        public void StartStatusUpdates()
        {
            _motion.StartStatusUpdates();
        }

        public void StopStatusUpdates()
        {
            _motion.StopStatusUpdates();
        }

        public void RestartParameterUpdates()
        {
            _acoustic230Controller.RestartParameterUpdates();
        }

        public void StopParameterUpdates()
        {
            _acoustic230Controller.StopParameterUpdates();
        }

        /// <summary>
        /// Restore options from Instrument into Instrument, to be used optionally by service when replacing chiller
        /// Needs to be sent before coming out of service
        /// </summary>
        /// <param name="parmsToWrite"></param>
        public void WriteConfigParametersToInstrument(Dictionary<string, string> parmsToWrite)
        {
            // An empty dictionary returns before the ignore file is opened, so that file is needed
            // only when there is something to write.
            if (parmsToWrite.Count == 0)
            {
                _logger.Warn("WriteConfigParameters: List of configuration parameters to write to instrument was empty");
                return;
            }

            // Reads the ignore file on every call. Lines blank after trimming or starting with #
            // are dropped, but kept lines are not trimmed, so keys match only exactly.
            // File.ReadLines throws if the file is missing, before any parameter is written.
            List<string> ignoreList = File.ReadLines(PARAMETERS_RESTORE_IGNORE_ERRORS_FILE)
                                          .Where(l => !string.IsNullOrEmpty(l.Trim()) && (!l.StartsWith("#"))).ToList();

            foreach (KeyValuePair<string, string> pair in parmsToWrite)
            {
                // Keys must be decimal command numbers, and Convert.ToInt32 throws FormatException
                // otherwise, after earlier keys have already been written. The parsed number is
                // used only for the log description; the raw key string is what gets sent.
                Acoustic230Commands cmdnum = (Acoustic230Commands)Convert.ToInt32(pair.Key);
                _logger.Info("WriteConfigParameters: Writing " + cmdnum.ToDescription() + " = " + pair.Value + "]");
                _acoustic230Controller.SetParameterValue(pair.Key, pair.Value, ignoreList.Contains(pair.Key));
            }
        }

        /// <summary>
        /// Save a cross section of options in Instrument for backup, to be used optionally by service before replacing chiller
        /// Needs to be called as part of entry to service, but after IO Diagnostics has run which puts the system into water adjust
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="parms"></param>
        public void SaveConfigParametersFromInstrument(string filename, List<string> parms)
        {
            // An empty list only warns, and no backup file is created.
            if (parms.Count == 0)
            {
                _logger.Warn("SaveConfigParametersToInstrument: List of configuration parameters to write to instrument was empty");
                return;
            }

            // All values are read before the file is opened, so a read failure leaves any existing
            // backup file untouched.
            Dictionary<string, string> config_info = new Dictionary<string, string>();

            try
            {
                foreach (string parm in parms)
                {
                    // Indexer assignment means a parameter listed twice is read twice but written
                    // to the file once.
                    config_info[parm] = _acoustic230Controller.GetParameterValue(parm);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("SaveConfigParametersFromInstrument: Error reading list of parameters from Instrument", ex);
                throw;
            }

            try
            {
                // File.CreateText overwrites an existing file. The layout is three header lines
                // starting with #, then one key-tab-value line per parameter.
                using (StreamWriter sw = File.CreateText(filename))
                {
                    sw.WriteLine("# SonoLab Instrument Parameter Backup $");
                    sw.WriteLine("# $Instrument: " + InstrumentModel + "  $");
                    sw.WriteLine(string.Format("# $Date: {0} $", DateTime.Now));

                    foreach (var pair in config_info)
                    {
                        sw.WriteLine(pair.Key + "\t" + pair.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("SaveConfigParametersFromInstrument: Error saving list of parameters to backup file", ex);
                throw;
            }
        }

        public override void PrepareWaterControl(bool controlTemperatureOn = true)
        {
            // Returns before writing anything when the scheme needs a chiller that is not
            // connected.
            if (InstrumentConfiguration.Water_ControlScheme.IsChillerSupported() && !_instrumentStatus.ConnectedToChiller)
            {
                _logger.Info("Cannot PrepareWaterControl: not connected to chiller");
                return;
            }
            _logger.Info("Start PrepareWaterControl");

            // Direct cast: any other IMethod implementation throws InvalidCastException here,
            // while null falls through to the defaults below.
            var method = (Method)_currentMethodManager.CurrentMethod;
            var tempSetpoint = (method == null) ? InstrumentConfiguration.Water_DefaultTemperatureSetpoint : method.TempSetpoint;
            var maxMethodTemp = (method == null) ? DEFAULT_METHOD_MAX_WATER_TEMP : method.MaxRunningTemp;
            var minMethodTemp = (method == null) ? DEFAULT_METHOD_MIN_WATER_TEMP: method.MinRunningTemp;
            var tempOffset = (method == null) ? 0 : method.ActualTempOffset;

            // For example, a setpoint of 37 with ActualTempOffset 0.5 writes 37.5. TempSetpoint
            // skips that write if the cached status already holds 37.5.
            tempSetpoint = tempSetpoint + tempOffset;
            this.TempSetpoint = tempSetpoint;
            this.MaxMethodTemp = maxMethodTemp;
            this.MinMethodTemp = minMethodTemp;

            // Pumps and temperature control are changed only when the bath can circulate;
            // otherwise only the temperature values above were written.
            if (this.CanCirculate())
            {
                string moreConditions = "";
                bool circulationPumpCmd = true;
                this.CirculationPumpOn = circulationPumpCmd;
                this.TemperatureControlOn = controlTemperatureOn;
                // Degas is turned on when no method is loaded or the method asks for it, and is
                // never turned off here. The log mentions it only for schemes that have a degas
                // pump.
                if (method == null || method.RunDegas)
                {
                    this.DegasPumpOn = true;
                    if (InstrumentConfiguration.Water_ControlScheme.IsDegasPumpSupported())
                    {
                        moreConditions = ", DegasPumpOn=true";
                    }
                }
                _logger.Info(string.Format("Done PrepareWaterControl CirculationPumpOn={0}, TemperatureControlOn={1}, TempSetpoint={2}, MaxMethodTemp={3}, MinMethodTemp={4}{5}", circulationPumpCmd, controlTemperatureOn, tempSetpoint, maxMethodTemp, minMethodTemp, moreConditions));
            }
            else
            {
                _logger.Info(string.Format("Done PrepareWaterControl: No water in bath, pumps and temp control skipped,  TempSetpoint={0}, MaxMethodTemp={1}, MinMethodTemp={2}.", tempSetpoint, maxMethodTemp, minMethodTemp));
            }
        }

        /// <summary>
        /// Saves the controller's current multi-stepped setting into the defaults object the base
        /// filled, then applies the plate's value. The save must come before the overwrite, or the
        /// original setting would be lost.
        /// </summary>
        protected override void SetFrequencyHoppingParameters(Plate currentPlate)
        {
            base.SetFrequencyHoppingParameters(currentPlate);
            _defaultFrequencyHopping.FreqHoppingMultiStepped = FreqHoppingMultiStepped;
            // Always set SonoLab multistepped frequency hopping parameter from plate
            FreqHoppingMultiStepped = currentPlate.FreqHoppingMultiStepped.Value;
        }

        /// <summary>
        /// Reverses the steps of SetFrequencyHoppingParameters: the multi-stepped setting is
        /// restored first, then the base restores the rest. The first step is skipped when no
        /// defaults were saved.
        /// </summary>
        protected override void RestoreFrequencyHoppingParameters()
        {
            if (_defaultFrequencyHopping != null)
            {
                FreqHoppingMultiStepped = _defaultFrequencyHopping.FreqHoppingMultiStepped;
            }
            base.RestoreFrequencyHoppingParameters();
        }

        #endregion Configuration

        #endregion Public Methods
        /// <summary>
        /// Exceptions from the RFID converter reset are logged as errors, not thrown.
        /// </summary>
        public void ResetBitConverterBox()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                _rfidComm.ResetBitConverterBox();
            }, _logger, logAction: LogAction.Error);
        }
        #region Treatment
        /// <summary>
        /// Accumulates active treatment time. DoTreatment stops it during pauses and starts it
        /// again on resume, and AddDosageReading and TotalTreatmentTime read it. DoTreatment and
        /// DoScan share it and each reset it when they start.
        /// </summary>
        private Stopwatch _treatmentTimer = new Stopwatch();
        /// <summary>
        /// Outer-loop flags for DoTreatment. Both are true on entry and cleared at the top of each
        /// pass. The door-open diagnosis sets one of them again, to restart at full duration or
        /// continue with the remaining time, and CheckForPausedTreatment can clear both.
        /// </summary>
        private bool _needToRestartTreatment = true;
        private bool _needToContinueTreatment = true;

        /// <summary>
        /// Sum of treatment timer time across successful treatments and completed scans, until
        /// ClearMethodTimers resets it.
        /// </summary>
        public TimeSpan TotalTreatmentTime { get; private set; } = TimeSpan.Zero;

        /// <summary>
        /// Starts a controller treatment, then loops. Each pass waits up to 5 s for the task to go
        /// active, then for it to finish within a duration-scaled timeout while honouring pauses.
        /// On failure it decides whether an open door on a cover that is not remotely openable
        /// should pause and restart or continue the treatment. Other failures end in an acoustic
        /// exception with the failure type and display-form error text. On success the elapsed time
        /// is added to the total and a dosage reading is recorded.
        /// </summary>
        public void DoTreatment(float peakIncidentPower, uint cyclesPerBurst, float dutyFactor, float treatmentDuration, Func<bool> pauseHandler = null, Action resumeHandler = null)
        {
            #region Method preparation and do treatment start
            _needToRestartTreatment = true;
            _needToContinueTreatment = true;
            // While TreatmentRunning is true, IsCheckDoorInterlockNeeded returns false, which the
            // door diagnosis below requires.
            TreatmentRunning = true;
            AcousticExceptionType AcousticControllerException = AcousticExceptionType.None;
            string msg = string.Empty;
            bool coverWasOpened = false;
            var timeoutTimer = new Stopwatch();
            _treatmentTimer.Reset();
            // Starts as whatever result the status object held before this treatment. It appears
            // in error logs if the first pass fails before the completion wait.
            InstrumentTaskResult treatmentResult = _instrumentStatus.TreatmentTaskResult;
            try
            {
                _acoustic230Controller.DoTreatment(peakIncidentPower, cyclesPerBurst, dutyFactor, treatmentDuration);
                _logger.Info(String.Format("Treatment Started: duration={0} peakIncidentPower={1} cyclesPerBurst={2} dutyFactor={3}%",
                                           treatmentDuration, peakIncidentPower, cyclesPerBurst, dutyFactor));
            }
            catch (Exception ex)
            {
                // A start failure clears TreatmentRunning and throws a new acoustic exception.
                // That exception keeps the original's acoustic type, or None for other exception
                // types, and carries only the original message text.
                TreatmentRunning = false;
                msg = "DoTreatment: failed to send Start Treatment to instrument\n " + ex.Message;
                AcousticExceptionType exceptionType = ex is SonoLabAcousticException ? (ex as SonoLabAcousticException).AcousticControllerException : AcousticExceptionType.None;
                throw new SonoLabAcousticException(msg)
                {
                    AcousticControllerException = exceptionType
                };
            }
            #endregion Method preparation and do treatment start
            #region Recovery from acoustic fault handling
            // Normally a single pass. More passes happen only when the diagnosis in the catch
            // block sets a restart or continue flag.
            while (_needToRestartTreatment || _needToContinueTreatment)
            {
                _logger.Info(string.Format("DoTreatment: _needToRestartTreatment={0}  _needToContinueTreatment={1}", _needToRestartTreatment, _needToContinueTreatment));
                _needToRestartTreatment = false;
                _needToContinueTreatment = false;
                try
                {
                    bool taskStarted = false;
                    timeoutTimer.Restart();
                    // Start-detection window of TREATMENT_TIMEOUT_COMM_OVERHEAD (5000 ms), polled
                    // every 100 ms. A pause with a resume handler resets the window, so it counts
                    // again from zero after resumeHandler returns; without a resume handler the
                    // window keeps running.
                    while (timeoutTimer.ElapsedMilliseconds < TREATMENT_TIMEOUT_COMM_OVERHEAD)
                    {
                        var taskStatus = _instrumentStatus.TreatmentTaskResult;
                        if (taskStatus.IsActive())
                        {
                            _logger.Info("Treatment task successfully changed to active, starting treatment timer");
                            _treatmentTimer.Start();
                            taskStarted = true;
                            break;  // We know its completed, break and assume success
                        }
                        if (taskStatus.IsPreConditionsErr())
                        {
                            coverWasOpened = _instrumentStatus.DoorOrCoverOpen;
                            msg = "Failure occurred when starting treatment:";
                            AcousticControllerException = AcousticExceptionType.TreatmentCouldNotStartPreConditions;
                            // Thrown into this pass's own catch block, which runs the door
                            // diagnosis. The details travel in msg and
                            // AcousticControllerException, not in the exception itself.
                            throw new SonoLabAcousticException();
                        }
                        if (PausedBy(pauseHandler))
                        {
                            if (resumeHandler != null)
                            {
                                timeoutTimer.Reset();
                                resumeHandler();
                                timeoutTimer.Start();
                            }
                        }

                        Thread.Sleep(100); // Wait a little and let the instrument catch up before we time out
                    }
                    timeoutTimer.Stop();
                    _logger.Info(String.Format("DoTreatment: After waiting for treatment to go active, InstrumentStatus.TreatmentTaskResult = {0} taskStarted={1} timeoutTimer elapsed ms = {2}",
                                                _instrumentStatus.TreatmentTaskResult, taskStarted, timeoutTimer.ElapsedMilliseconds));
                    // If we didn't catch the change to active, double check that the task is supposed to be running and looks like it should be
                    if (!taskStarted &&
                        _instrumentStatus.TreatmentTaskResult != InstrumentTaskResult.Success &&
                        !_instrumentStatus.TreatmentTaskResult.IsActive())
                    {
                        // Reached when the window closed without seeing Active and the result is
                        // neither Success nor Active. TreatmentDidNotRun checks the controller's
                        // own flags; if they show a run, the status is forced to Active so the
                        // completion wait below proceeds.
                        if (TreatmentDidNotRun())
                        {
                            msg = "Failed to detect start of treatment: ";
                            AcousticControllerException = AcousticExceptionType.TreatmentCouldNotStart;
                            throw new SonoLabAcousticException();
                        }
                        else
                        {
                            // it took a while to catch the start, but it looks like treatment is really running so start the treatment timer
                            _treatmentTimer.Start();
                            // Set the result to active and let the following code handle waiting for the treatment to complete
                            _instrumentStatus.TreatmentTaskResult = InstrumentTaskResult.Active;
                        }
                    }
                    float timeout;
                    // Completion timeout in milliseconds, with treatmentDuration in seconds and
                    // TREATMENT_TIMEOUT_FACTOR equal to 2500. A 10 s treatment compares 25000 with
                    // 5010 and uses 25000. A 1 s treatment compares 2500 with 5001 and uses 5001.
                    // The long-treatment branch takes over just above 2 s.
                    if (treatmentDuration * TREATMENT_TIMEOUT_FACTOR >= treatmentDuration + TREATMENT_TIMEOUT_COMM_OVERHEAD)
                    {
                        timeout = treatmentDuration * TREATMENT_TIMEOUT_FACTOR;     // Long treatments
                    }
                    else
                    {
                        timeout = treatmentDuration + TREATMENT_TIMEOUT_COMM_OVERHEAD;  // Short treatments
                    }
                    // Waits while the status stays active and the treatment timer, which excludes
                    // paused time, is under the timeout. It checks for user pauses every 100 ms.
                    while (_instrumentStatus.TreatmentTaskResult.IsActive() && _treatmentTimer.ElapsedMilliseconds < timeout)
                    {
                        CheckForPausedTreatment(peakIncidentPower, cyclesPerBurst, dutyFactor, treatmentDuration, pauseHandler, resumeHandler);
                        Thread.Sleep(100);
                    }
                    _treatmentTimer.Stop();
                    treatmentResult = _instrumentStatus.TreatmentTaskResult;
                    _logger.Info(String.Format("DoTreatment: After waiting for treatment to complete or fail, InstrumentStatus.TreatmentTaskResult = {0}, Cover Open = {1} treatmentTimer elapsed ms = {2}",
                                                _instrumentStatus.TreatmentTaskResult, _instrumentStatus.DoorOrCoverOpen, _treatmentTimer.ElapsedMilliseconds));
                    // Classifies a non-success end. A result still Active means timeout, Abort
                    // means a user stop, and anything else is a run error. The throw lands in this
                    // pass's catch.
                    if (treatmentResult != InstrumentTaskResult.Success)
                    {
                        coverWasOpened = _instrumentStatus.DoorOrCoverOpen;
                        msg = "Treatment did not successfully complete:";
                        if (treatmentResult == InstrumentTaskResult.Active)
                        {
                            AcousticControllerException = AcousticExceptionType.RunTreatmentTimeout;
                            msg = "Treatment timed out and did not successfully complete:";
                            _logger.Error("Treatment timed out when waiting for status to go from Active to Success");
                        }
                        else if (treatmentResult == InstrumentTaskResult.Abort)
                        {
                            // User aborted
                            AcousticControllerException = AcousticExceptionType.User_Stopped_AFA;
                        }
                        else
                        {
                            // Instrument failed for some unknown reason
                            AcousticControllerException = AcousticExceptionType.RunTreatmentError;
                        }
                        // Terminate the treatment loop
                        throw new SonoLabAcousticException(msg, AcousticControllerException);
                    }
                }
                // DIAGNOSIS
                catch (SonoLabAcousticException ex)
                {
                    _logger.Info(String.Format("DoTreatment catching SonoLabAcousticException: {0}\nexceptionType: {1}", ex, ex.AcousticControllerException));
                    // Flags are read fresh from the controller here. The door path needs three
                    // things: the cover seen open, the interlock check not needed (true while
                    // TreatmentRunning), and AcousticsInhibited set.
                    var runTreatmentFlags = (RunTreatmentFlags)_acoustic230Controller.GetRunTreatmentFlags();
                    _logger.Info(String.Format("DoTreatment: coverWasOpened={0}  RunTreatmentFlags.AcousticsInhibited={1}",
                                                coverWasOpened, runTreatmentFlags.HasFlag(RunTreatmentFlags.AcousticsInhibited)));
                    if (coverWasOpened
                        && !IsCheckDoorInterlockNeeded()
                        && runTreatmentFlags.HasFlag(RunTreatmentFlags.AcousticsInhibited))
                    {
                        // Only a cover that cannot be opened remotely pauses for door-open. A
                        // start refused on preconditions is restarted at full duration, while a
                        // stop mid-run continues with the remaining time. A remotely openable
                        // cover gets a service-required error instead.
                        if (!InstrumentConfiguration.Instrument_Cover.IsRemoteOpenable())
                        {
                            _instrumentStatus.MethodStatusReasonMessage = MethodStatusReason.DoorOpenPause;
                            if (AcousticControllerException == AcousticExceptionType.TreatmentCouldNotStartPreConditions)
                            {
                                _logger.Info("needToRestartTreatment = true");
                                _needToRestartTreatment = true;
                            }
                            else
                            {
                                _logger.Info("needToContinueTreatment = true");
                                _needToContinueTreatment = true;
                            }
                        }
                        else
                        {
                            const string ERROR_MSG = "Door or Cover is Open, if this persists, the instrument requires service.";
                            _logger.Error(String.Format("Treatment failed: {0} TreatmentControlErrors: {1}{2}TreatmentTaskResult: {3}, BoardStatus: {4}, BoardErrors: {5}",
                                                        ERROR_MSG, GetRunTreatmentErrors(), Environment.NewLine, treatmentResult, _instrumentStatus.BoardStatusString, _instrumentStatus.BoardErrorsString));
                            TreatmentRunning = false;
                            throw new SonoLabAcousticException(ERROR_MSG, AcousticControllerException);
                        }
                    }
                    else
                    {
                        // Every other failure clears TreatmentRunning and logs the log-form errors
                        // with board status.
                        TreatmentRunning = false;
                        // Terminate the treatment loop
                        _logger.Error(String.Format(" TreatmentControlErrors: {0}{1}TreatmentTaskResult: {2}, BoardStatus: {3}, BoardErrors: {4}",
                                                     GetRunTreatmentErrors(), Environment.NewLine, treatmentResult, _instrumentStatus.BoardStatusString, _instrumentStatus.BoardErrorsString));
                        // The user-facing exception combines msg with the display-form errors. It
                        // is given the caught exception's InnerException, not the caught exception
                        // itself.
                        throw new SonoLabAcousticException(msg + Environment.NewLine + GetRunTreatmentErrors(true), ex.InnerException)
                        {
                            AcousticCommError = CommError.None,
                            AcousticControllerException = AcousticControllerException
                        };

                    }
                }
                // After a door-open diagnosis, the method is paused and CheckForPausedTreatment
                // waits through the pause and resends the treatment. The restart case passes true,
                // so the full duration is sent and the timer restarted.
                if (_needToRestartTreatment)
                {
                    PauseMethod(false);
                    CheckForPausedTreatment(peakIncidentPower, cyclesPerBurst, dutyFactor, treatmentDuration, pauseHandler, resumeHandler, true);
                }
                else if (_needToContinueTreatment)
                {
                    PauseMethod(false);
                    CheckForPausedTreatment(peakIncidentPower, cyclesPerBurst, dutyFactor, treatmentDuration, pauseHandler, resumeHandler);
                }
            }
            #endregion Recovery from acoustic fault handling
            TreatmentRunning = false;
            _treatmentTimer.Stop();
            _logger.Info(String.Format("Treatment stopped after a duration of: {0}", _treatmentTimer.ElapsedMilliseconds));
            // Reached only after a pass ends without throwing. The added time excludes paused
            // intervals because the timer was stopped during them.
            TotalTreatmentTime = TotalTreatmentTime.Add(_treatmentTimer.Elapsed);
            AddDosageReading(peakIncidentPower, dutyFactor);
        }

        /// <summary>
        /// Reads the transducer serial from the controller, ensures the repository knows it, and
        /// records power times duty factor percent with the elapsed seconds. For example, 200 peak
        /// power at a duty factor of 10 for 30 s records 20 and 30.0.
        /// </summary>
        private void AddDosageReading(float peakIncidentPower, float dutyFactor)
        {
            string transducerSN = TransducerSerialNumber;
            _dosageRepository.AddTransducer(transducerSN);
            _dosageRepository.AddDosageReading(transducerSN, peakIncidentPower * dutyFactor / 100, _treatmentTimer.Elapsed.TotalSeconds);
        }

        /// <summary>
        /// Returns false, meaning the treatment did run, only when the controller reports the
        /// current treatment running and the flags either equal Running exactly or include
        /// NormalCompletion. Any other combination counts as not run.
        /// </summary>
        private bool TreatmentDidNotRun()
        {
            var runTreatmentFlags = (RunTreatmentFlags)_acoustic230Controller.GetRunTreatmentFlags();
            bool treatmentWasRun = runTreatmentFlags == RunTreatmentFlags.Running || runTreatmentFlags.HasFlag(RunTreatmentFlags.NormalCompletion);
            if (_acoustic230Controller.CurrentTreatmentIsRunning() & treatmentWasRun)
            {
                // We haven't detected the change to Active yet, but treatment has ended and has been recorded in runTreatmentFlags, so the treatment is running.
                _logger.Warn("Did not get event for treatment going active, but treatment seems be running or completed");
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Handles two cases. If the pause handler reports a pause and the treatment is not almost
        /// done, it stops the timer and any active treatment, then blocks in resumeHandler and
        /// resends either the full duration (restart) or the remaining time. Otherwise, if the
        /// method was paused for door open, it clears both loop flags and runs resumeHandler
        /// without resending anything.
        /// </summary>
        private void CheckForPausedTreatment(float peakIncidentPower, uint cyclesPerBurst, float dutyFactor, float treatmentDuration, Func<bool> pauseHandler, Action resumeHandler, bool restartTreatment = false)
        {
            // Example: a 30 s treatment with 29500 ms elapsed has 500 ms left, under one second. A
            // pause is then ignored as almost done, unless this is a restart.
            float estimatedTreatmentRemainingMS = treatmentDuration * SECONDS_TO_MILLISECONDS - _treatmentTimer.ElapsedMilliseconds;
            bool treatmentAlmostDone = !restartTreatment && (estimatedTreatmentRemainingMS < SECONDS_TO_MILLISECONDS);
            bool pausedForDoorOpen = _instrumentStatus.MethodStatusReasonMessage == MethodStatusReason.DoorOpenPause;
            // possibly user paused
            if (PausedBy(pauseHandler) && !treatmentAlmostDone)
            {
                _treatmentTimer.Stop();
                if (_instrumentStatus.TreatmentTaskResult.IsActive())
                {
                    _acoustic230Controller.StopTreatment();
                }
                _logger.Info("Treatment paused");
                if (resumeHandler != null)
                {
                    _logger.Info(String.Format("CheckForPausedTreatment about to invoke resumeHandler\tMethodState={0}", _instrumentStatus.CurrentMethodState));
                    resumeHandler();
                    _instrumentStatus.MethodStatusReasonMessage = MethodStatusReason.None;
                    // Remaining seconds after a resume: a 30 s duration with 12000 ms elapsed
                    // resends 18. Zero or less resends nothing, and nothing is resent at all when
                    // resumeHandler is null.
                    var remainingTreatmentTime = restartTreatment ? treatmentDuration : treatmentDuration - _treatmentTimer.ElapsedMilliseconds / 1000F;
                    if (remainingTreatmentTime > 0)
                    {
                        if (restartTreatment)
                        {
                            _logger.Info(String.Format("Restarting treatment with for {0}", remainingTreatmentTime));
                            // A restart resets the timer so only the new run counts; a resume
                            // keeps accumulating on the same timer.
                            _treatmentTimer.Restart();
                        }
                        else
                        {
                            _logger.Info(String.Format("Resuming treatment with remaining time = {0}", remainingTreatmentTime));
                            _treatmentTimer.Start();
                        }
                        _acoustic230Controller.DoTreatment(peakIncidentPower, cyclesPerBurst, dutyFactor, remainingTreatmentTime);
                    }
                }
            }
            // possibly pausing before restart/resume complete
            else if (pausedForDoorOpen)
            {
                // Clearing both flags makes DoTreatment's outer loop exit after this call returns.
                _needToRestartTreatment = false;
                _needToContinueTreatment = false;
                if(resumeHandler != null)
                    resumeHandler();
                _instrumentStatus.MethodStatusReasonMessage = MethodStatusReason.None;
            }
        }

        /// <summary>
        /// False during a treatment, which is one of the conditions DoTreatment needs before it
        /// treats an open cover as a pause.
        /// </summary>
        public override bool IsCheckDoorInterlockNeeded()
        {
            return !TreatmentRunning;
        }

        /// <summary>
        /// Stops the local timer and the controller treatment. It does not clear TreatmentRunning
        /// or DoTreatment's loop flags.
        /// </summary>
        public void StopTreatment()
        {
            _treatmentTimer.Stop();
            _acoustic230Controller.StopTreatment();
        }

        #endregion Treatment

        #region Scanning

        /// <summary>
        /// Runs one treatment while moving axis A across the holder. The steps are: move to scan
        /// start, set dither, set axis A speed, start a treatment sized to the scan distance, and
        /// wait up to 5 s for it to go active. It then optionally dithers, moves to scan end, stops
        /// the treatment, records the dose and restores default speeds. The explicit failure checks
        /// restore default speeds before throwing.
        /// </summary>
        public void DoScan(float speed, float peakIncidentPower, uint cyclesPerBurst, float dutyFactor, float bDitherRadius, float ditherSpeed, HolderPosition startPosition, HolderPosition stopPosition, ScanDirection scanDirection, IHolder holder, string pauseHandlerName = LOG_PAUSING_NO_HANDLER, Action pauseHandler = null)
        {
            Stopwatch timeoutTimer = new Stopwatch();
            ExecuteMotion(() => MoveToScanStart(startPosition, holder, scanDirection.IsForwardDirection(), pauseHandlerName, pauseHandler), "Instrument230.DoScan:MoveToScanStart");
            SetDitherParameters(0, bDitherRadius, 0, ditherSpeed, 0);
            // Set the speed for the scan, start the treatment and wait for it to start
            try
            {
                var scanSpeeds = new List<double>(InstrumentConfiguration.Motion_MovementSpeeds);
                // Only axis A's speed changes; the other axes keep their configured speeds.
                scanSpeeds[(int)Axis.A] = speed;
                _motion.SetSpeeds(scanSpeeds);

                var plate = (Plate)holder;
                float columnPitch = plate.EffectiveColumnPitch.Value;
                // Example: start column 2 and stop column 9 give 8 columns. With pitch 9 and scan
                // offset 3, the distance is 8*9+2*3 = 78. At speed 10 the treatment is sent for
                // 78/10+1 = 8.8 seconds.
                int columnCountToTreat = Math.Abs(startPosition.GetColumnIndex() - stopPosition.GetColumnIndex()) + 1;
                float scanDistance = columnCountToTreat * columnPitch + 2.0f * InstrumentConfiguration.Method_ScanOffset;
                float estimatedTreatmentTime = scanDistance / speed + 1;
                _treatmentTimer.Reset();
                _acoustic230Controller.DoTreatment(peakIncidentPower, cyclesPerBurst, dutyFactor, estimatedTreatmentTime);
            }
            catch (Exception ex)
            {
                _motion.RestoreDefaultSpeeds();
                throw new SonoLabAcousticException("DoScan: failed to start treatment" + Environment.NewLine + ex.Message, ex);
            }

            // Poll for the instrument task becoming active.
            bool taskStarted = false;
            timeoutTimer.Start();
            // Same start window as DoTreatment, but polled every 10 ms. A pause does not reset the
            // window; pauseHandler is simply called on each poll.
            while (timeoutTimer.ElapsedMilliseconds < TREATMENT_TIMEOUT_COMM_OVERHEAD)
            {
                var taskStatus = _instrumentStatus.TreatmentTaskResult;
                if (taskStatus.IsActive())
                {
                    _treatmentTimer.Start();
                    taskStarted = true;
                    break;  // We know it's completed, break and assume success
                }
                if (taskStatus.IsPreConditionsErr())
                {
                    _motion.RestoreDefaultSpeeds();
                    string msg = "Failure occurred when starting treatment during scan:";
                    _logger.Error(String.Format(" TreatmentControlErrors: {0}{1}TreatmentTaskResult: {2}, BoardStatus: {3}, BoardErrors: {4}",
                                                GetRunTreatmentErrors(), Environment.NewLine, taskStatus, _instrumentStatus.BoardStatusString, _instrumentStatus.BoardErrorsString));
                    throw new SonoLabAcousticException(msg + Environment.NewLine + GetRunTreatmentErrors(true), AcousticExceptionType.TreatmentCouldNotStart);
                }
                if (pauseHandler != null)
                {
                    pauseHandler();
                }
                Thread.Sleep(10); // Wait a lettle
            }
            timeoutTimer.Stop();

            // If we didn't catch the change to active, check that the task was supposed to be running and isn't showing some other status.
            if (!taskStarted &&
                _instrumentStatus.TreatmentTaskResult != InstrumentTaskResult.Success &&
                !_instrumentStatus.TreatmentTaskResult.IsActive())
            {
                _motion.RestoreDefaultSpeeds();
                string msg = "Failed to detect start of treatment during scan:";
                _logger.Error(String.Format(" TreatmentControlErrors: {0}{1}TreatmentTaskResult: {2}, BoardStatus: {3}, BoardErrors: {4}",
                                            GetRunTreatmentErrors(), Environment.NewLine, _instrumentStatus.TreatmentTaskResult, _instrumentStatus.BoardStatusString, _instrumentStatus.BoardErrorsString));
                throw new SonoLabAcousticException(msg + Environment.NewLine + GetRunTreatmentErrors(true), AcousticExceptionType.TreatmentCouldNotStart);
            }

            _logger.Info("started treatment for scan");
            _logger.Info(string.Format("peakIncidentPower set to: {0} cyclesPerBurst set to: {1} dutyFactor set to: {2}", peakIncidentPower, cyclesPerBurst, dutyFactor));
            if (bDitherRadius > 0 && ditherSpeed > 0)
            {
                StartDither();
                WaitTillNotMoving(LOG_PAUSING_NO_HANDLER, null, false);
            }
            ExecuteMotion(() => MoveToScanEnd(stopPosition, holder, scanDirection.IsForwardDirection(), pauseHandlerName, pauseHandler), "Instrument230.DoScan:MoveToScanEnd");

            // If the treatment failed or was rejected during the scan we have to force the motion that's already running to stop.
            if (_instrumentStatus.TreatmentTaskResult.IsOpError() || _instrumentStatus.TreatmentTaskResult.IsPreConditionsErr())
            {
                _motion.RestoreDefaultSpeeds();
                _treatmentTimer.Stop();
                string msg = "Treatment during scan failed:";
                _logger.Error(String.Format(" TreatmentControlErrors: {0}{1}TreatmentTaskResult: {2}, BoardStatus: {3}, BoardErrors: {4}",
                                            GetRunTreatmentErrors(), Environment.NewLine, _instrumentStatus.TreatmentTaskResult, _instrumentStatus.BoardStatusString, _instrumentStatus.BoardErrorsString));
                throw new SonoLabAcousticException(msg + Environment.NewLine + GetRunTreatmentErrors(true), AcousticExceptionType.RunTreatmentError);
            }

            // The duration estimate includes a spare second, so the treatment can still be active
            // here; it is stopped explicitly before the dose is recorded.
            _acoustic230Controller.StopTreatment();
            _treatmentTimer.Stop();
            TotalTreatmentTime = TotalTreatmentTime.Add(_treatmentTimer.Elapsed);
            AddDosageReading(peakIncidentPower, dutyFactor);
            _logger.Info("Treatment stopped after scan");

            // Dither stops only after the treatment has stopped. The code then waits for dithering
            // and motion to end before restoring speeds.
            StopDither();

            this.WaitTilNotDithering();
            WaitTillNotMoving(LOG_PAUSING_NO_HANDLER, null, false);

            _motion.RestoreDefaultSpeeds();


        }

        #endregion Scanning

        #region Movement
        public void ClearMethodTimers()
        {
            TotalTreatmentTime = TimeSpan.Zero;
        }

        /// <summary>
        /// Chooses the MoveAbsoluteWithRetries flags. The second argument is false for cover moves
        /// or X_Y_Z_XPrime systems and true otherwise; the third is true only for cover moves.
        /// </summary>
        public void MoveAbsolute(ICoordinate coords, bool moveCoverAxis = false, bool checkCoordinates = true)
        {
            ExecuteMotion(() =>
            {
                if (moveCoverAxis)
                {
                    MoveAbsoluteWithRetries(coords, false, true, checkCoordinates, LOG_PAUSING_NO_HANDLER, null);
                }
                else if (InstrumentConfiguration.Motion_System == MotionSystem.X_Y_Z_XPrime)
                {
                    MoveAbsoluteWithRetries(coords, false, false, checkCoordinates, LOG_PAUSING_NO_HANDLER, null);
                }
                else
                {
                    MoveAbsoluteWithRetries(coords, true, false, checkCoordinates, LOG_PAUSING_NO_HANDLER, null);
                }
            }, "Instrument230.MoveAbsolute(ICoordinate)");
        }

        public void MoveAbsolute(HolderPosition position, IHolder holder)
        {
            // HolderPosition.None makes this a no-op. Any other position is converted into a
            // coordinate relative to CenterPosition.
            if (position == HolderPosition.None) return;
            ExecuteMotion(() =>
            {
                var target = InstrumentHelpers.CalculateSampleCoordinate(position, holder, CenterPosition);
                MoveAbsoluteWithRetries(target, InstrumentConfiguration.Motion_ThreeAxisMove, false, true, LOG_PAUSING_NO_HANDLER, null);

            }, "Instrument230.MoveAbsolute(HolderPosition)");
        }

        public void MoveRelative(ICoordinate coords, bool moveCoverAxis = false, bool checkCoordinates = true)
        {
            ExecuteMotion(() =>
            {
                if (moveCoverAxis)
                {
                    MoveRelativeWithRetries(coords, false, true, checkCoordinates);
                }
                else
                {
                    MoveRelativeWithRetries(coords, InstrumentConfiguration.Motion_ThreeAxisMove, false, checkCoordinates);
                }
            }, "Instrument230.MoveRelative");
        }

        /// <summary>
        /// Does location-specific preparation, then for most locations a retried
        /// _motion.MoveTo(location) and a wait. RFIDScan and Start return early after their own
        /// moves and never call _motion.MoveTo. Load and Service open the cover first, and an
        /// unknown location throws.
        /// </summary>
        protected override void MoveToWithRetries(InstrumentLocation location, string pauseHandlerName = LOG_PAUSING_NO_HANDLER, Action pauseHandler = null)
        {
            switch (location)
            {
                case InstrumentLocation.WaterAdjust:
                    MoveAroundRFIDReader(InstrumentConfiguration.Motion_WaterAdjust, pauseHandlerName, pauseHandler);
                    break;
                case InstrumentLocation.Load:
                    CoverOpen = true;
                    MoveAroundRFIDReader(InstrumentConfiguration.Motion_LoadPosition, pauseHandlerName, pauseHandler);
                    break;
                case InstrumentLocation.RFIDScan:
                    // The RFIDScan target comes from the motion controller. When configured, the
                    // cover is closed between the detour move and the final absolute move.
                    ICoordinate target = _motion.GetNetRFIDScanPosition();
                    MoveAroundRFIDReader(target, pauseHandlerName, pauseHandler);
                    if (InstrumentConfiguration.Instrument_CloseCoverWhileRunningMethod)
                    {
                        CoverOpen = false;
                    }
                    MoveAbsoluteWithRetries(target, InstrumentConfiguration.Motion_ThreeAxisMove, false, true, LOG_PAUSING_NO_HANDLER, null);
                    WaitTillNotMoving(pauseHandlerName, pauseHandler, false);
                    return;

                case InstrumentLocation.Center:
                    MoveAroundRFIDReader(CenterPosition, pauseHandlerName, pauseHandler);
                    break;
                case InstrumentLocation.Start:
                    IMethod currentMethod = _currentMethodManager.CurrentMethod;
                    // Start requires a loaded method. If the first AFA step is a treatment step,
                    // it moves to the first sample of the first process step; if it is a scan
                    // step, to the scan start. Any other step type moves nowhere before the wait.
                    if (currentMethod == null)
                    {
                        throw new SonoLabMethodException("No Method has been loaded", SonoLabMethodException.MethodErrorType.MethodNotLoaded);
                    }
                    IStep step = currentMethod.FirstAfaStep;
                    TreatmentStep ts = step as TreatmentStep;
                    if (ts != null)
                    {
                        ProcessStep ps = (ProcessStep)currentMethod.FirstProcessStep;
                        if (ps != null && ps.SampleLocations.Count > 0)
                        {
                            MoveToFirstPosition(ps.SampleLocations[0].Position, currentMethod.Holder, LOG_PAUSING_NO_HANDLER, LOG_PAUSING_NO_HANDLER);
                        }
                    }
                    else
                    {
                        var ss = step as ScanStep;
                        if (ss != null)
                        {
                            MoveToFirstScanPosition(ss.StartPosition, currentMethod.Holder, LOG_PAUSING_NO_HANDLER, LOG_PAUSING_NO_HANDLER);
                        }
                    }
                    WaitTillNotMoving(pauseHandlerName, pauseHandler, false);
                    return;
                case InstrumentLocation.Service:
                    CoverOpen = true;
                    MoveAroundRFIDReader(InstrumentConfiguration.Motion_ServicePosition, pauseHandlerName, pauseHandler);
                    break;
                default:
                    throw new SonoLabUnsupportedInstrumentLocationException(location);
            }
            // The locations that break out of the switch all end with this retried move and a
            // wait.
            Retryer.DoWithRetries(
                "_motion.MoveTo",
                () => _motion.MoveTo(location),
                5, 50, 1);
            WaitTillNotMoving(pauseHandlerName, pauseHandler, false);
        }

        /// <summary>
        /// When enabled in configuration, makes one detour move before the caller's real move. If
        /// the target Z coordinate is lower than the current one, only Z moves first; otherwise X
        /// and Y move first and Z stays. Example: current Z 50 and target Z 20 moves Z to 20 with X
        /// and Y unchanged. When disabled, only the log line runs.
        /// </summary>
        private void MoveAroundRFIDReader(ICoordinate target, string pauseHandlerName = LOG_PAUSING_NO_HANDLER, Action pauseHandler = null, Action resumeHandler = null)
        {
            _logger.Info("MoveAroundRFIDReader");
            if (InstrumentConfiguration.Motion_MoveAroundRFIDReader)
            {
                ICoordinate curPosition = _instrumentStatus.Position.Copy();
                if (target[InstrumentConfiguration.Motion_ZAxis] < curPosition[InstrumentConfiguration.Motion_ZAxis])
                {
                    curPosition[InstrumentConfiguration.Motion_ZAxis] = target[InstrumentConfiguration.Motion_ZAxis];
                    Retryer.DoWithRetries("_motion.MoveAbsolute", () =>
                    {
                        _motion.MoveAbsolute(curPosition, InstrumentConfiguration.Motion_ThreeAxisMove, false, true);
                        WaitTillNotMoving(pauseHandlerName, pauseHandler, false);
                        resumeHandler?.Invoke();
                    }, 5, 50, 1, MotionNotUserTerminated);

                }
                else
                {
                    // A negative Motion_XAxis means there is no X axis, so X is left alone.
                    if (InstrumentConfiguration.Motion_XAxis >= 0) curPosition[InstrumentConfiguration.Motion_XAxis] = target[InstrumentConfiguration.Motion_XAxis];
                    curPosition[InstrumentConfiguration.Motion_YAxis] = target[InstrumentConfiguration.Motion_YAxis];
                    Retryer.DoWithRetries("_motion.MoveAbsolute", () =>
                    {
                        _motion.MoveAbsolute(curPosition, InstrumentConfiguration.Motion_ThreeAxisMove, false, true);
                        WaitTillNotMoving(pauseHandlerName, pauseHandler, false);
                        resumeHandler?.Invoke();
                    }, 5, 50, 1, MotionNotUserTerminated);

                }

            }
        }

        /// <summary>
        /// Detour through MoveAroundRFIDReader, an optional cover close, then the exact move to the
        /// position. resumeHandler may run more than once: inside the detour's retried action and
        /// again at the end.
        /// </summary>
        public void MoveToFirstPosition(HolderPosition position, IHolder holder, string pauseHandlerName = LOG_PAUSING_NO_HANDLER, string resumeHandlerName = LOG_PAUSING_NO_HANDLER, Action pauseHandler = null, Action resumeHandler = null)
        {
            ExecuteMotion(() =>
            {
                ICoordinate fudgeCoord = InstrumentHelpers.CalculateSampleCoordinate(position, holder, CenterPosition);
                MoveAroundRFIDReader(fudgeCoord, pauseHandlerName, pauseHandler, resumeHandler);
                if (InstrumentConfiguration.Instrument_CloseCoverWhileRunningMethod)
                {
                    CoverOpen = false;
                }
                MoveAbsolute(position, holder);
                WaitTillNotMoving(pauseHandlerName, pauseHandler, false);
                resumeHandler?.Invoke();
            }, "Instrument230.MoveToFirstPosition");
        }

        /// <summary>
        /// Same detour and cover close as MoveToFirstPosition, but it ends at the forward-direction
        /// scan start.
        /// </summary>
        public void MoveToFirstScanPosition(HolderPosition position, IHolder holder, string pauseHandlerName = LOG_PAUSING_NO_HANDLER, string resumeHandlerName = LOG_PAUSING_NO_HANDLER, Action pauseHandler = null, Action resumeHandler = null)
        {
            ExecuteMotion(() =>
            {
                ICoordinate fudgeCoord = InstrumentHelpers.CalculateSampleCoordinate(position, holder, CenterPosition);
                MoveAroundRFIDReader(fudgeCoord, pauseHandlerName, pauseHandler, resumeHandler);
                if (InstrumentConfiguration.Instrument_CloseCoverWhileRunningMethod)
                {
                    CoverOpen = false;
                }
                bool isForwardDirection = true;
                MoveToScanStart(position, holder, isForwardDirection, pauseHandlerName, pauseHandler);
            }, "Instrument230.MoveToFirstScanPosition");
        }

        private void MoveToScanStart(HolderPosition position, IHolder holder, bool isForwardDirection, string pauseHandlerName = LOG_PAUSING_NO_HANDLER, Action pauseHandler = null)
        {
            // Sets the substate for status consumers before moving.
            _instrumentStatus.SubState = InstrumentSubState.MoveToScanStart;
            var target = InstrumentHelpers.CalculateScanStart(position, holder, CenterPosition, isForwardDirection);
            MoveAbsoluteWithRetries(target, InstrumentConfiguration.Motion_ThreeAxisMove, false, true, LOG_PAUSING_NO_HANDLER, null);
            WaitTillNotMoving(pauseHandlerName, pauseHandler, false);
        }

        /// <summary>
        /// Only axis A moves to the scan end, so the other axes stay where the scan started. The
        /// final wait passes true, unlike the other waits in this file.
        /// </summary>
        private void MoveToScanEnd(HolderPosition position, IHolder holder, bool isForwardDirection, string stopHandlerName = LOG_PAUSING_NO_HANDLER, Action stopHandler = null)
        {
            _instrumentStatus.SubState = InstrumentSubState.MoveToScanEnd;
            var target = InstrumentHelpers.CalculateScanEnd(position, holder, CenterPosition, isForwardDirection);
            MoveSingleAxisAbsoluteWithRetries(Axis.A, target[(int)Axis.A], true);
            WaitTillNotMoving(stopHandlerName, stopHandler, true);
        }

        public void RepeatMove()
        {
            ExecuteMotion(() => { _motion.RepeatMove(); }, "Instrument230.RepeatMove");
        }

        public string GetMotionFirmwareVersion()
        {
            return _motion.GetFirmwareVersion();
        }

        #endregion Movement
        /// <summary>
        /// Polls every 100 ms with no timeout until the status says the water is degassed or degas
        /// is overridden. pauseHandler runs on each iteration.
        /// </summary>
        public void WaitUntilDegasComplete(Action pauseHandler = null)
        {
            while (!_instrumentStatus.OverrideDegas && !_instrumentStatus.WaterIsDegassed)
            {
                if (pauseHandler != null)
                {
                    pauseHandler();
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Moves to the water adjust position. A motion fault while the cover is open goes to the
        /// door and cover handlers, either of which may be null, and is then swallowed without
        /// retrying the move. With the cover closed the fault is rethrown, and other exception
        /// types propagate untouched.
        /// </summary>
        private void MoveToWaterAdjustPosition()
        {
            try
            {
                MoveTo(InstrumentLocation.WaterAdjust);
                WaitTillNotMoving(LOG_PAUSING_NO_HANDLER, null, false);
            }
            catch (SonoLabMotionException e) when (e.MotionControllerError == MotionErrorType.MotionFault)
            {
                _logger.Info("MoveToWaterAdjustPosition: motion fault exception caught");
                bool coverOpen = _instrumentStatus.DoorOrCoverOpen;
                if (coverOpen)
                {
                    CheckForDoorOrCoverOpenHandler?.Invoke();
                    ResumeAfterDoorOrCoverOpenHandler?.Invoke();
                }
                else
                {
                    _logger.Info("MoveToWaterAdjustPosition: cover not open");
                    throw;
                }
            }
        }

        /// <summary>
        /// When water level adjustment is off, a background task shows Filling for 2 s and then
        /// Circulating, and the call returns at once. Otherwise the holder must be a Plate. A
        /// missing chiller connection throws, and an Error flow state is reset by shutting off and
        /// trying to circulate. The instrument then moves to the water adjust position, sleeps the
        /// configured delay, and fills until the plate's load level.
        /// </summary>
        public void SetLoadWaterLevel(IHolder holder)
        {
            if (!InstrumentConfiguration.Taldarix_Water_AdjustWaterLevel)
            {
                Task.Run(async () =>
                {
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.Filling;
                    await Task.Delay(2000);
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.Circulating;
                });
            }
            else
            {
                var plate = holder as Plate;
                if (plate != null)
                {
                    if (InstrumentConfiguration.Water_ControlScheme.IsChillerSupported() && !_instrumentStatus.ConnectedToChiller)
                    {
                        _logger.Error("SetLoadWaterLevel: Cannot adjust the water level. WCS not connected");
                        throw new SonoLabAcousticException("Cannot adjust the water level. WCS not connected");
                    }
                    if (_instrumentStatus.WaterFlowStatus == WaterFlowState.Error)
                    {
                        _waterFlowManager.ShutOff(); // reset water flow state if stuck in error state
                        TryCirculateWater();
                    }
                    _logger.Info("Moving to WaterAdjust Position");
                    ExecuteMotion(() =>
                    {
                        // Any methods that call this such as StartMethod have to be run in the tasks in MotionActionManager so that this can access it
                        MoveToWaterAdjustPosition();
                    }, "Instrument230.SetLoadWaterLevel:MoveTo WaterAdjust");
                    Thread.Sleep(InstrumentConfiguration.Water_SetLoadWaterLevel_Delay);
                    _logger.Info("Setting Load water level");
                    _waterFlowManager.AdjustLevel(TargetWaterLevelType.FillUntil, plate.LoadWaterLevel);
                }
                else
                {
                    // A null holder throws NullReferenceException from GetType before this message
                    // is built.
                    throw new SonoLabException(string.Format("Holder is not of type plate. Type: {0}", holder.GetType()));
                }
            }
        }

        #region Water control
        /// <summary>
        /// True exactly when the water-level-adjust configuration flag is set.
        /// </summary>
        public override bool IsFillRequired
        {
            get
            {
                if (!InstrumentConfiguration.Taldarix_Water_AdjustWaterLevel) return false;
                return true;
            }
        }

        public override void FillBathOnStartup()
        {
            // The drained state is sampled before the base fill runs, so it reflects the bath
            // before filling. Only a bath that started empty gets the post-fill wait, a possible
            // readjustment to the current holder's load level, and temperature control switched on
            // when circulation succeeds.
            bool bathEmpty = this.IsDrained();
            base.FillBathOnStartup();
            if (bathEmpty)
            { 
                _waterControlHelper.WaitAfterFillFromEmpty();
                // Before a Method is loaded after startup during water fill, it's the default holder 
                var plate = (Plate)_currentMethodManager.CurrentHolder;
                if(_waterControlHelper.NeedToAdjustWaterLevelAfterFill(plate.LoadWaterLevel))
                {
                    _logger.Info(string.Format("Readjusting water level, target water level={0}, current water level={1}", plate.LoadWaterLevel, _instrumentStatus.CurrentWaterLevel));
                    SetMinimumWaterLevel(plate);
                    WaitForWaterAdjustmentToComplete();
                }
                // Turn on temperature control and circulation to avoid the possibility of exiting the initialize state due to auto degas turning on
                if (TryCirculateWater())
                {
                    TemperatureControlOn = true;
                }
            }
        }
        /// <summary>
        /// Set the initial water level for a method. This is potentially the full load water
        /// level (when no water level adjustment has been carried out so far).
        /// </summary>
        /// <exception cref="SonoLabAcousticException"></exception>
        /// <exception cref="SonoLabException"></exception>
        public override void SetMinimumWaterLevel(IHolder holder, bool mustBeAutomatic = false)
        {
            // With mustBeAutomatic set, returns when auto-fill is unsupported; otherwise this is
            // the load-level adjustment.
            if (mustBeAutomatic && !InstrumentConfiguration.Water_AutoFillIsSupported) return;
            this.SetLoadWaterLevel(holder);
        }

        /// <summary>
        /// Like SetLoadWaterLevel, but with no move to the adjust position. It calls CirculateWater
        /// directly, without a drained check, to reset an Error state, and skips the delay when the
        /// acoustic controller is emulated.
        /// </summary>
        public void SetRunWaterLevel(IHolder holder)
        {
            if (!InstrumentConfiguration.Taldarix_Water_AdjustWaterLevel)
            {
                Task.Run(async () =>
                {
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.Filling;
                    await Task.Delay(2000);
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.Circulating;
                });
            }
            else
            {
                var plate = holder as Plate;
                if (plate != null)
                {
                    if (InstrumentConfiguration.Water_ControlScheme.IsChillerSupported() && !_instrumentStatus.ConnectedToChiller)
                    {
                        _logger.Error("SetRunWaterLevel: Cannot adjust the water level. WCS not connected");
                        throw new SonoLabAcousticException("Cannot adjust the water level. WCS not connected");
                    }

                    if (_instrumentStatus.WaterFlowStatus == WaterFlowState.Error)
                    {
                        _waterFlowManager.ShutOff(); // reset water flow state if stuck in error state
                        this.CirculateWater();
                    }
                    int delay = InstrumentConfiguration.Taldarix_EmulateAcousticController ? 0 : InstrumentConfiguration.Water_SetRunWaterLevel_Delay;
                    Thread.Sleep(delay);
                    _logger.Info("Setting Run water level");
                    // Fills to the plate's run level plus the configured run offset; for example,
                    // a run level of 40 with an offset of 2 fills until 42.
                    _waterFlowManager.AdjustLevel(TargetWaterLevelType.FillUntil, plate.RunWaterLevel + InstrumentConfiguration.Water_RunLevelOffset);
                }
                else
                {
                    throw new SonoLabException(string.Format("Holder is not of type plate. Type: {0}", holder.GetType()));
                }
            }
        }

        /// <summary>
        /// drains the bath , the circulation pump stops
        /// the temp control also turns off  
        /// </summary>
        public void DrainBath()
        {
            // The fake path shows Draining for 5 s, then Off, on a background task. The real path
            // requires a chiller connection unless the scheme is INTERNAL1_0, then starts a drain
            // and returns without waiting.
            if (!InstrumentConfiguration.Taldarix_Water_AdjustWaterLevel)
            {
                Task.Run(async () =>
                {
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.Draining;
                    await Task.Delay(SECONDS_TO_MILLISECONDS * 5);
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.Off;
                });
            }
            else
            {
                // This connection check is keyed on the scheme not being INTERNAL1_0, whereas the
                // level setters above use IsChillerSupported.
                if (InstrumentConfiguration.Water_ControlScheme != WaterControlScheme.INTERNAL1_0 && !_instrumentStatus.ConnectedToChiller)
                {
                    _logger.Error("DrainBath: Cannot drain the bath. WCS not connected");
                    throw new SonoLabAcousticException("Cannot drain the water in the bath. WCS not connected");
                }

                _logger.Info("Begin empty bath");
                _waterFlowManager.Drain();
            }
        }
        /// <summary>
        /// Same structure as DrainBath. The fake path shows Filling for 5 s, then Circulating; the
        /// real path starts a fill to targetLevel and returns without waiting.
        /// </summary>
        public void FillBath(double targetLevel)
        {
            if (!InstrumentConfiguration.Taldarix_Water_AdjustWaterLevel)
            {
                Task.Run(async () =>
                {
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.Filling;
                    await Task.Delay(SECONDS_TO_MILLISECONDS * 5);
                    _instrumentStatus.WaterFlowStatus = WaterFlowState.Circulating;
                });
            }
            else
            {
                if (InstrumentConfiguration.Water_ControlScheme != WaterControlScheme.INTERNAL1_0 && !_instrumentStatus.ConnectedToChiller)
                {
                    _logger.Error("FillBath: Cannot fill the bath. WCS not connected");
                    throw new SonoLabAcousticException("Cannot fill the water in the bath. WCS not connected");
                }

                _logger.Info("Begin fill bath");
                _waterFlowManager.AdjustLevel(TargetWaterLevelType.FillUntil, targetLevel);
            }
        }

        /// <summary>
        /// Turns off supply valve and waste valves,
        /// circulation pump stops
        /// </summary>
        public void ShutOffWater()
        {
            // The fake path sets Off immediately. The real path throws, tagged
            // ChillerNotConnected, when the chiller link is down on a scheme other than
            // INTERNAL1_0.
            if (!InstrumentConfiguration.Taldarix_Water_AdjustWaterLevel)
            {
                _instrumentStatus.WaterFlowStatus = WaterFlowState.Off;
            }
            else
            {
                if (InstrumentConfiguration.Water_ControlScheme != WaterControlScheme.INTERNAL1_0 && !_instrumentStatus.ConnectedToChiller)
                {
                    _logger.Error("ShutOffWater: Cannot shut off the water flow. WCS not connected");
                    throw new SonoLabAcousticException("Cannot shut off the water flow. WCS not connected")
                    {
                        AcousticControllerException = AcousticExceptionType.ChillerNotConnected
                    };
                }
                _waterFlowManager.ShutOff();
            }
        }

        /// <summary>
        /// Same connection rule and ChillerNotConnected tag as ShutOffWater. The fake path only
        /// sets the Circulating status.
        /// </summary>
        public override void CirculateWater()
        {
            if (!InstrumentConfiguration.Taldarix_Water_AdjustWaterLevel)
            {
                _instrumentStatus.WaterFlowStatus = WaterFlowState.Circulating;
            }
            else
            {
                if (InstrumentConfiguration.Water_ControlScheme != WaterControlScheme.INTERNAL1_0 && !_instrumentStatus.ConnectedToChiller)
                {
                    _logger.Error("CirculateWater: Cannot circulate water. WCS not connected");
                    throw new SonoLabAcousticException("Cannot circulate water. WCS not connected")
                    {
                        AcousticControllerException = AcousticExceptionType.ChillerNotConnected
                    };
                }
                _waterFlowManager.Circulate();
            }
        }
        /// <summary>
        /// Returns false after shutting water off when the bath is drained. Exceptions from
        /// ShutOffWater or CirculateWater still propagate.
        /// </summary>
        public override bool TryCirculateWater()
        {
            bool success = true;
            if (IsDrained())
            {
                _logger.Warn("Can't circulate water, no water in bath.");
                // try to leave the waterflow off
                ShutOffWater();
                success = false;
            }
            else
            {
                CirculateWater();
            }
            return success;
        }
        /// <summary>
        /// Waits time to fill bath, or drain bath to empty, depending on
        /// what state is in water flow manager. Returns when:
        ///      - water level is reached (FilledToMin)
        ///      - max time has passed (timeout)
        ///      - the chiller reservoir is empty
        ///      - OR water flow manager is NOT busy with a task
        /// </summary>
        public override void WaitForWaterAdjustmentToComplete(Action pauseHandler = null, bool exitWhenMethodStarts = false)
        {
             // Returns immediately when water level adjustment is off.
             if (!InstrumentConfiguration.Taldarix_Water_AdjustWaterLevel)
            {
                return;
            }
            _logger.Info("Waiting for Water Adjustment to Complete");
            Stopwatch waitTimer = new Stopwatch();
            waitTimer.Start();
            // The timeout is (Water_WaitForLevelTimeout + Water_WaitAfterFillFromEmpty) seconds;
            // for example, 600 + 120 = 720 becomes 720000 ms. Polling every 100 ms stops as soon
            // as the flow manager is no longer busy.
            int totalwaittime = InstrumentConfiguration.Water_WaitForLevelTimeout + InstrumentConfiguration.Water_WaitAfterFillFromEmpty;
            int maxWatiForWaterAdjustTimeInMs = totalwaittime * SECONDS_TO_MILLISECONDS;
            while (waitTimer.ElapsedMilliseconds < maxWatiForWaterAdjustTimeInMs && _waterFlowManager.IsBusy)
            {
                if (pauseHandler != null) pauseHandler();
                // With exitWhenMethodStarts, a method starting ends the wait early and skips every
                // error check below.
                if(exitWhenMethodStarts && _instrumentStatus.CurrentMethodState.IsExecuting())
                {
                    _logger.Info("Exiting WaitForWaterAdjustmentToComplete: method started");
                    return;
                }
                Thread.Sleep(100);
            }
            waitTimer.Stop();

            _logger.Info(string.Format("Waited {0} ms for water adjustment to complete", waitTimer.ElapsedMilliseconds));
            // Still busy after the full wait: water is shut off and a WaterControlTimeout
            // exception is thrown.
            if (_waterFlowManager.IsBusy)
            {
                _waterFlowManager.ShutOff();
                string msg = "Timed out waiting for Instrument to adjust the water level";
                _logger.Error(msg);
                throw new SonoLabAcousticException(msg)
                {
                    AcousticControllerException = AcousticExceptionType.WaterControlTimeout
                };
            }
            // An operational error is split into two cases. An empty supply or full waste
            // reservoir, on schemes with reservoirs, gives a reservoir error, clearing a pending
            // water adjust timeout first. Anything else shuts water off and reports inconsistent
            // valves or a general operational error from the controller's level flags. The status
            // flag is cleared before either throw.
            if (_instrumentStatus.WaterControlOpError == true)
            {
                bool resReservoirEmpty = InstrumentConfiguration.Water_ControlScheme.AreSupplyAndWasteReservoirsSupported() && _instrumentStatus.SupplyReservoirEmpty;
                bool failedDrainWithReservoirCollected = InstrumentConfiguration.Water_ControlScheme.AreSupplyAndWasteReservoirsSupported() && _instrumentStatus.WasteReservoirFull;
                if (resReservoirEmpty | failedDrainWithReservoirCollected)
                {
                    if (_instrumentStatus.WaterAdjustTimeout)
                    {
                        ClearCriticalErrors();
                    }
                    string msg = "Water adjustment did not successfully complete.\nPlease ensure the supply reservoir is filled, the waste reservoir is emptied,\nthe water particle filter is installed, and that connectors are fully seated.";
                    _instrumentStatus.WaterControlOpError = false;
                    throw new SonoLabAcousticException(msg, AcousticExceptionType.WaterReservoirError);
                }
                else
                {
                    _waterFlowManager.ShutOff();
                    string msg = "Water adjustment did not successfully complete; an operational error occurred.";
                    _instrumentStatus.WaterControlOpError = false;
                    var controlWaterLevelFlags = (WaterLevelControlFlags)_acoustic230Controller.GetControlWaterLevelFlags();
                    if (controlWaterLevelFlags.HasFlag(WaterLevelControlFlags.InconsistentValveState))
                        throw new SonoLabAcousticException(msg, AcousticExceptionType.WaterControlOpError_InconsistentValves);
                    else
                        throw new SonoLabAcousticException(msg, AcousticExceptionType.WaterControlOpError);
                }
            }
            // Final check for an Error flow state that did not raise the operational error flag.
            if(_instrumentStatus.WaterFlowStatus == WaterFlowState.Error)
            {
                throw new SonoLabException("Water Adjustment could not complete");
            }
        }
        public void MoveTransducerIntoWater(string pauseHandlerName = LOG_PAUSING_NO_HANDLER, string resumeHandlerName = LOG_PAUSING_NO_HANDLER, Action pauseHandler = null, Action resumeHandler = null)
        {
        }
        #endregion Water control

        #region Cover Risk Mitigation
        /// <summary>
        /// Readonly value gets the water status word value from the controller for Diag purposes
        /// </summary>
        /// this property was implemented for WCS and Chiller communications to get the status word

        public uint ChillerStatusWord
        {
            get
            {
                try
                {
                    // A null controller or any exception yields 0, so callers see 0 both for a
                    // zero word and for a failed read. Each successful read is logged in hex.
                    uint chiller_status_word = _acoustic230Controller?.GetChillerStatusWord() ?? 0;
                    _logger.Info(String.Format("Chiller status returned = 0x{0:X}", chiller_status_word));
                    return chiller_status_word;
                }
                catch (Exception ex)
                {
                    _logger.Error("Exception while getting chiller status word:" + Environment.NewLine + ex.ToString(), ex);
                    return 0;
                }
            }
        }


        /// <summary>
        /// Readonly value gets the water fault word value from the controller for Diag purposes
        /// </summary>
        public uint ChillerFaultsWord
        {
            get
            {
                try
                {
                    // Same null, exception and logging behaviour as ChillerStatusWord.
                    uint chiller_faults_word = _acoustic230Controller?.GetChillerFaultsWord() ?? 0;
                    _logger.Info(String.Format("Chiller faults returned = 0x{0:X}", chiller_faults_word));
                    return chiller_faults_word;
                }
                catch (Exception ex)
                {
                    _logger.Error("Exception while getting chiller faults word:" + Environment.NewLine + ex.ToString(), ex);
                    return 0;
                }
            }
        }

        #region Frequency Hopping
        /// <summary>
        /// Frequency hopping excursion and period override the base with direct controller
        /// pass-throughs.
        /// </summary>
        public override float FreqHoppingExcursion
        {
            get { return _acoustic230Controller.GetFreqHoppingExcursion(); }
            set { _acoustic230Controller.SetFreqHoppingExcursion(value); }
        }

        public override float FreqHoppingPeriod
        {
            get { return _acoustic230Controller.GetFreqHoppingPeriod(); }
            set { _acoustic230Controller.SetFreqHoppingPeriod(value); }
        }

        /// <summary>
        /// Saved and restored around each plate by SetFrequencyHoppingParameters and
        /// RestoreFrequencyHoppingParameters.
        /// </summary>
        public bool FreqHoppingMultiStepped
        {
            get { return _acoustic230Controller.GetFreqHoppingMultiStepped(); }
            set { _acoustic230Controller.SetFreqHoppingMultiStepped(value); }
        }
        #endregion Frequency Hopping

        #region Unsupported Properties
        /// <summary>
        /// Handlers invoked by MoveToWaterAdjustPosition after a motion fault while the cover is
        /// open. Either may be null, and a null handler is skipped.
        /// </summary>
        private Action _checkForDoorOrCoverOpenHandler = null;
        public Action CheckForDoorOrCoverOpenHandler
        {
            get { return _checkForDoorOrCoverOpenHandler; }
            set
            {
                _checkForDoorOrCoverOpenHandler = value;
            }
        }
        private Action _resumeAfterDoorOrCoverOpenHandler = null;
        public Action ResumeAfterDoorOrCoverOpenHandler
        {
            get { return _resumeAfterDoorOrCoverOpenHandler; }
            set
            {
                _resumeAfterDoorOrCoverOpenHandler = value;
            }
        }

        /// <summary>
        /// Also writes the bypass valve directly, so BypassValve's cache check is skipped and the
        /// status object's BypassValveOpen is not updated.
        /// </summary>
        public override bool DownholderControl
        {
            set
            {
                base.DownholderControl = value;
                _acoustic230Controller.SetBypassValve(value);
            }
        }

        /// <summary>
        /// This and each member below through LockDoor throw the shared not-supported exception on
        /// every access.
        /// </summary>
        public float CabinetTemp
        {
            get { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
        }

        public bool ChillerRemoteControled
        {
            get { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
            set { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
        }

        public float InputPowerAdcGain
        {
            get { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
            set { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
        }

        public float InputPowerAdcOffset
        {
            get { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
            set { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
        }

        public string PowerBoardFirmwareVersion
        {
            get { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
            set { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
        }

        public string PowerBoardVersion
        {
            get { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
            set { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
        }

        public string PowerBoardSerialNumber
        {
            get { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
            set { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
        }

        public string ControllerPortName
        {
            get { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
            set { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
        }

        public bool LockDoor
        {
            get { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
            set { throw UnsupportedOperationException.SONOLAB_NOT_SUPPORTED; }
        }
        #endregion Unsupported Properties


        #endregion Cover Risk Mitigation

        #region Reconnect Handling
        /// <summary>
        /// Created by Init only when acoustics and motion both connected; it calls ReconnectThread
        /// on each tick.
        /// </summary>
        private ThreadTimer _reconnectTimer;
        /// <summary>
        /// Set by HandleConnectionLost from motion and RFID connection events, and cleared once
        /// motion and RFID are both back.
        /// </summary>
        private bool _reconnectRequired = false;
        /// <summary>
        /// Set by DisconnectFromInstrument; the next reconnect tick then stops both timers and
        /// returns.
        /// </summary>
        private bool _exitingProgram = false;
        /// <summary>
        /// Measures how long reconnection has been failing. It starts on the first failing tick,
        /// resets once motion and RFID are both back, and is compared with Reconnect_Max_WaitTime
        /// in milliseconds.
        /// </summary>
        private Stopwatch _retryTimer = new Stopwatch();
        /// <summary>
        /// Runs on each timer tick. It stops when exiting, and gives up and disconnects everything
        /// when failures have lasted longer than the configured maximum. Otherwise, if a reconnect
        /// is required or motion status has gone stale, it reconnects motion (forced when stale)
        /// and then RFID, and clears the failure state when both respond.
        /// </summary>
        private async void ReconnectThread()
        {
            if (_exitingProgram)
            {
                _retryTimer.Stop();
                _reconnectTimer.Stop();
                return;
            }
            // For example, a limit of 60000 ms is logged as 60s; the instrument is then
            // disconnected and both timers stopped.
            if (_retryTimer.ElapsedMilliseconds > InstrumentConfiguration.Reconnect_Max_WaitTime)
            {
                _logger.Info(String.Format("Could not reconnect all the subsystems after {0}s, disconnecting and shutting down connections",
                                           InstrumentConfiguration.Reconnect_Max_WaitTime / SECONDS_TO_MILLISECONDS));
                DisconnectFromInstrument();
                _reconnectTimer.Stop();
                _retryTimer.Stop();
                return;
            }
            var motionStatusUpdating = IsMotionControllerStatusUpdating();
            if (_reconnectRequired || !motionStatusUpdating)
            {
                if (!motionStatusUpdating)
                {
                    _logger.Error("The motion controller status thread has stopped updating, restarting the motion controller code.");
                }
                else
                {
                    _logger.Error("At least one sub-system has lost communication with its device");
                }
                // Start on a Stopwatch that is already running keeps timing, so elapsed time
                // accumulates across consecutive failing ticks.
                _retryTimer.Start();
                ReconnectToMotionSystem(!motionStatusUpdating);
                await ReconnectToRFIDScanner();

                if (!_instrumentStatus.MotionConnected.MotionSubsystemConnected())
                {
                    _logger.Info(String.Format("Motion reconnect, still unresponsive...{0}", _retryTimer.ElapsedMilliseconds));
                }
                if (!_instrumentStatus.RFID_Detected)
                {
                    _logger.Info(String.Format("RFID reconnect, still unresponsive...{0}", _retryTimer.ElapsedMilliseconds));
                }
                if (_instrumentStatus.MotionConnected.MotionSubsystemConnected() && _instrumentStatus.RFID_Detected)
                {
                    _retryTimer.Reset();
                    _reconnectRequired = false;
                }

            }
        }
        private bool IsMotionControllerStatusUpdating()
        {
            // Stale when the last motion status timestamp is at least 120 seconds old; for
            // example, an update 130 s ago returns false.
            var timeSinceLastUpdate = DateTime.Now - _motion.LastStatusUpdateTimestamp;
            var lagTimeInSeconds = timeSinceLastUpdate.TotalSeconds;
            if (lagTimeInSeconds >= MOTION_STATUS_UPDATE_TIMEOUT)
            {
                _logger.Error(String.Format("Motion controller status thread has stopped updating, last update was {0} seconds ago", lagTimeInSeconds));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shared by motion and RFID events, so a connected event from either one clears the flag
        /// even while the other is still down.
        /// </summary>
        private void HandleConnectionLost(bool connected)
        {
            _reconnectRequired = !connected;
        }
        private void HandleAcousticsConnectedChanged(bool connected)
        {
            // This is not a reconnect, we can't recover from this, if there was a disconnect the instrument powered off, or was frozen
            // Disconnect the communication interfaces, which are doing their best to recover
            if (!connected && !InstrumentConfiguration.Taldarix_ManField_Standalone)
            {
                DisconnectFromInstrument();
            }
        }


        #endregion Reconnect Handling
        public void DisconnectFromInstrument()
        {
            // Setting the exiting flag first makes the reconnect timer stop on its next tick.
            // Acoustics and motion are disconnected only if they report connected; RFID is not
            // disconnected here.
            _exitingProgram = true;
            StopStatusUpdates();
            if (_instrumentStatus.AcousticsConnected)
            {
                _acoustic230Controller.Disconnect();
            }
            if (_instrumentStatus.MotionConnected.MotionSubsystemConnected())
            {
                _motion.Disconnect();
            }
        }

        /// <summary>
        /// Initializes the communication devices with the instrument.
        /// </summary>
        public async Task Init()
        {
            _logger.Info("Instrument Init started");

            // Acoustics come first because InitAcoustics conforms to the instrument model, which
            // settles the water control scheme that SetInitialWaterFlowState relies on.
            InitAcoustics();

            // The model support check is skipped in emulation mode, in standalone mode, or when
            // acoustics failed to connect.
            if (!InstrumentConfiguration.User_EmulationMode && _instrumentStatus.AcousticsConnected && !InstrumentConfiguration.Taldarix_ManField_Standalone && !InstrumentTypeHelper.IsSupportedInstrument(this.InstrumentModel))
                throw new SonoLabUnsupportedInstrumentException();


            InitMotion();
            await InitRFID();
            await InitHandheldRFID();

            _instrumentStatus.OverrideDegas = InstrumentConfiguration.Taldarix_AlwaysOverride_Degas;
            _instrumentStatus.OverrideTemp = InstrumentConfiguration.Taldarix_AlwaysOverride_Temp;

            if (_instrumentStatus.AcousticsConnected)
            {
                StartupMessageHelper.SetStartupMessage("Initializing water flow state", _logger);
                // Water flow setup and the ramp-up writes run only with acoustics connected.
                this.SetInitialWaterFlowState(true);
                if (ControllerFirmwareVersionInt >= RAMPUP_MIN_FIRMWARE_VERSION)
                {
                    StartRampupTimeDF = 0;
                    StartRampupTimePIP = 0;
                }
            }

            // In standalone mode, failures in the acoustic, motion and RFID init steps above only
            // warn or log. This check fails Init when none of those three subsystems responded.
            if (InstrumentConfiguration.Taldarix_ManField_Standalone && !_instrumentStatus.AcousticsConnected && !_instrumentStatus.MotionConnected.MotionSubsystemConnected() && !_instrumentStatus.RFID_Detected)
                throw new ManFieldInitException("No hardware is responding", ManFieldInitExceptionType.AllSubsystemsFail);

            if (_instrumentStatus.AcousticsConnected && _instrumentStatus.MotionConnected.MotionSubsystemConnected())
            {
                // Reconnect monitoring starts only when acoustics and motion are both connected;
                // without both, there is no timer and no automatic reconnect.
                _reconnectTimer = new ThreadTimer(ReconnectThread, 
                                                  InstrumentConfiguration.Instrument_ReconnectTimerInterval, 
                                                  InstrumentConfiguration.Instrument_ReconnectTimerInterval, 
                                                  "InstrumentReconnect");
                _reconnectTimer.Start();
            }

            _logger.Info("Instrument Init completed");
        }

        /// <summary>
        /// Connects, initialises, conforms to the model (which reads and checks InstrumentModel),
        /// and only then marks acoustics connected. In standalone mode an acoustic exception
        /// becomes a warning and AcousticsConnected stays unchanged.
        /// </summary>
        private void InitAcoustics()
        {
            try
            {
                StartupMessageHelper.SetStartupMessage("Connecting to acoustic controller", _logger);
                _acoustic230Controller.ConnectToController();
                StartupMessageHelper.SetStartupMessage("Initializing acoustic controller", _logger);
                _acoustic230Controller.Init();
                this.ConformToInstrumentModel(this.InstrumentModel);
                _instrumentStatus.AcousticsConnected = true;
                _logger.Info(string.Format("Acoustics initialized. Model={0}, Serial number={1}, Firmware version={2}", this.InstrumentModel, this.InstrumentSerialNumber, this.ControllerFirmwareVersion));
            }
            catch (SonoLabAcousticException)
            {
                if (InstrumentConfiguration.Taldarix_ManField_Standalone)
                {
                    _logger.Warn("Sonolab ManField unable to connect to acoustics");
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Marks motion connected only after Init returns. Motion and generic exceptions become
        /// warnings in standalone mode and are rethrown otherwise.
        /// </summary>
        private void InitMotion()
        {
            try
            {
                StartupMessageHelper.SetStartupMessage("Initializing motion controller", _logger);
                _motion.Init(null);
                _instrumentStatus.MotionConnected = MotionConnectionState.Connected;
                _logger.Info(string.Format("Motion initialized. FirmwareVersion={0}", _motion.GetFirmwareVersion()));
            }
            catch (Exception e) when (e is SonoLabMotionException || e is SonoLabException)
            {
                if (InstrumentConfiguration.Taldarix_ManField_Standalone)
                {
                    _logger.Warn("Sonolab ManField unable to connect to motion controller");
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// RFID problems never fail Init. An exception is logged and RFID_Detected keeps its
        /// previous value, while unsupported RFID sets it false.
        /// </summary>
        private async Task InitRFID()
        {
            if (InstrumentConfiguration.RFID_Supported)
            {
                StartupMessageHelper.SetStartupMessage("Initializing RFID", _logger);
                try
                {
                    await _rfidComm.DiscoverRFIDProgrammer(dropExistingConnectionFirst: false);
                    _instrumentStatus.RFID_Detected = _rfidComm.ScannerConnected;
                    _logger.Info(String.Format("RFID initialized. RFID_Detected={0}", _instrumentStatus.RFID_Detected));
                }
                catch (Exception e)
                {
                    _logger.Error("Sonolab unable to connect to RFID", e);
                }
            }
            else
            {
                _instrumentStatus.RFID_Detected = false;
                _logger.Info("RFID not initialized: RFID_Supported=false");
            }
        }

        /// <summary>
        /// Disconnects before reconnecting, including a forced reconnect when status updates have
        /// stalled while the link still reports connected. Success is judged from the status object
        /// after Reconnect returns. FailedToConnect is ignored and other exceptions only warned, so
        /// the reconnect tick always goes on to RFID.
        /// </summary>
        private void ReconnectToMotionSystem(bool forceReconnect = false)
        {
            if (!_instrumentStatus.MotionConnected.MotionSubsystemConnected() || forceReconnect)
            {
                try
                {
                    _motion.Disconnect();
                    _motion.Reconnect();
                    if (_instrumentStatus.MotionConnected.MotionSubsystemConnected())
                    {
                        _logger.Info("Reconnect to motion system successful");
                    }
                    else
                    {
                        _logger.Info("Reconnect to motion system failed");
                    }
                }
                catch (SonoLabMotionException sme) when (sme.MotionControllerError == MotionErrorType.FailedToConnect)
                {
                    // No-op - Motion Port couldn't close port and in some cases my lock up the system. We should never occur in this block because we've preemptively disconnected the motion controller in the parent block.
                }
                catch (Exception ex)
                {
                    _logger.Warn("Unexpected exception while trying to reconnect to motion system:" + Environment.NewLine + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Clears RFID_Detected when the comm layer says a reconnect is needed, and returns true
        /// early if the scanner is still detected. Otherwise it awaits Reconnect and stores the
        /// result. An exception returns false, with RFID_Detected already false from the early
        /// check.
        /// </summary>
        private async Task<bool> ReconnectToRFIDScanner()
        {
            if (_rfidComm.NeedToReconnect())
            {
                _instrumentStatus.RFID_Detected = false;
            }
            if (_instrumentStatus.RFID_Detected) return true;

            try
            {
                _instrumentStatus.RFID_Detected = await _rfidComm.Reconnect();
                return _instrumentStatus.RFID_Detected;
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Exception while trying to reconnect to RFID: {0}", ex), ex);
                return false;
            }
        }
    }
}
