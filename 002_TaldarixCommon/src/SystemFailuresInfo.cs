/*
 * Collects the system failures of the last operation in an ordered in-memory list, with each
 * record's texts built from descriptions held in an error-code XML file that the constructor
 * loads. Each public Add method handles one failure source: 230 board flag words, 220 failure
 * types, motion, RFID or generic codes. It maps that source to a SystemFailureErrorCodes value and
 * a SystemFailureType, looks up the code's description text, shapes a log text and a display text,
 * and appends a SystemFailureInfo. The 230 path also reads the board error word from the injected
 * instrument status and, for watchdog errors, asks the 230 controller resolved from the container
 * for firmware details. Callers then read the newest record or the count, remove the newest
 * record, or clear the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Taldarix.Common.Interfaces;
using System;
using Unity;



namespace Taldarix.Common
{
    /// <summary>
    /// Class for recording the failure.
    /// </summary>
    public class SystemFailuresInfo : ISystemFailuresInfo
    {
        /// <summary>
        /// Loads the error-code XML at construction, so a missing or malformed file throws here and
        /// no instance is created. The relative file name is resolved against the process's current
        /// directory.
        /// </summary>
        public SystemFailuresInfo(IInstrumentStatus instrumentStatus, IUnityContainer container)
        {
            _instrumentStatus = instrumentStatus;
            _container = container;
            _systemErrors = XDocument.Load(SYSTEM_FAILURE_ERROR_CODE_FILE);
        }

        /// <summary>
        /// Finds the first element at any depth whose ID attribute equals the code's integer value
        /// written in decimal; for example, a code whose value is 42 matches ID="42". When nothing
        /// matches, FirstOrDefault gives null, and that null is what the GetAttributeLocalValue
        /// extension receives.
        /// </summary>
        private string GetErrorCodeDescription(SystemFailureErrorCodes errorID)
        {
            XElement systemFailureErrorCodeElement = _systemErrors.Descendants().
                Where(e => (string)e.Attribute("ID") == ((int)errorID).ToString()).FirstOrDefault();
            return systemFailureErrorCodeElement.GetAttributeLocalValue("Description", true);
        }

        /// <summary>
        /// Builds two parallel texts from a water-level-control flag word. failureMessage uses
        /// newline separators and is shown to the user; errors uses tab separators and goes to the
        /// log. The board error word is read from the instrument status at call time, so it
        /// reflects the status as it stands when the failure is recorded.
        /// </summary>
        private void AddWater230ControlError(ulong waterLevelControl230Flags, SystemFailureType type, string exceptionMessage)
        {
            var acoustics230Errors = (Acoustic230Errors)_instrumentStatus.BoardErrors;
            var controlWaterLevelFlags = (ControlWaterLevelFlags)waterLevelControl230Flags;
            var systemFailureErrorCode = GetWaterControlFailureCode(type, controlWaterLevelFlags);
            string errorCodeDescription;
            // The CannotSetDebugLevel failure type maps to SetDebugLevelFailed, and its text comes
            // from the caller's exception message instead of the XML file.
            if (systemFailureErrorCode == SystemFailureErrorCodes.SetDebugLevelFailed)
            {
                errorCodeDescription = exceptionMessage;
            }
            else
            {
                errorCodeDescription = GetErrorCodeDescription(systemFailureErrorCode);
            }

            string failureMessage = errorCodeDescription + "\n";
            string errors = errorCodeDescription + "\t";

            // HasFlag matches even when other flags are also set, so inhibited details are added
            // here whether or not the switch in GetWaterControlFailureCode picked the Inhibited
            // code.
            if (controlWaterLevelFlags.HasFlag(ControlWaterLevelFlags.WaterLevelControlInhibited))
            {
                failureMessage += CheckForWater230InhibitedErrors(acoustics230Errors);
                // Rebuilds the log text from the extended display text, turning each newline into
                // a tab so the log carries the same items on one line.
                errors = failureMessage.Replace("\n", "\t");
            }
            // The log text ends with binary renderings of the raw control flag word and of the
            // board error word, each followed by its readable flag names.
            errors += Environment.NewLine +
                "WaterFlowControlErrors Flags = [" + Taldarix.Common.Conversions.ConvertToBinaryString(waterLevelControl230Flags, true, string.Empty, 64) + "]" + Environment.NewLine +
                controlWaterLevelFlags.ToHumanReadableString(true) + Environment.NewLine +
                "Acoustic 230 Board Errors = [" + Taldarix.Common.Conversions.ConvertToBinaryString((ulong)acoustics230Errors, true, string.Empty, 64) + "]" + Environment.NewLine +
                acoustics230Errors.ToHumanReadableString(false);
            // The tab-separated text goes into Description for the log, and the newline-separated
            // text goes into DisplayDescription.
            _systemFailures.Add(new SystemFailureInfo(systemFailureErrorCode, type, errors, failureMessage, exceptionMessage));
        }

        /// <summary>
        /// Returns one sentence for each of the two flags it checks, or an empty string when
        /// neither is set. For a pressure fault, the advice depends on whether the configured water
        /// control scheme supports supply and waste reservoirs.
        /// </summary>
        private string CheckForWater230InhibitedErrors(Acoustic230Errors acoustic230Errors)
        {
            string failureMessage = string.Empty;
            if (acoustic230Errors.HasFlag(Acoustic230Errors.WaterAdjustTimeout))
            {
                failureMessage += Acoustic230Errors.WaterAdjustTimeout.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.PressureTooHigh))
            {
                var connectCheckMsg = WaterControlSchemeExtensionMethods.AreSupplyAndWasteReservoirsSupported(InstrumentConfiguration.Instrument.GetWaterControlScheme()) ?
                    "verify water supply is properly connected" :
                    "verify hose connections to WCS and onDeck are correct";
                failureMessage += Acoustic230Errors.PressureTooHigh.ToDescription() + ".\nCirculation pump turned off, " + connectCheckMsg + ", if this persists, contact Taldarix Service.";
            }
            return failureMessage;
        }

        /// <summary>
        /// The debug-level failure type is checked before any flags. After that, the switch
        /// compares the whole flag value for equality, so any value that is not exactly one of the
        /// listed members, including a mix of several, falls through to
        /// WaterControl230_Unspecified.
        /// </summary>
        private SystemFailureErrorCodes GetWaterControlFailureCode(SystemFailureType type, ControlWaterLevelFlags waterLevelControlFlags)
        {
            if (type == SystemFailureType.CannotSetDebugLevel)
                return SystemFailureErrorCodes.SetDebugLevelFailed;

            switch (waterLevelControlFlags)
            {
                case ControlWaterLevelFlags.InternalError: return SystemFailureErrorCodes.WaterControl230_InternalError;
                case ControlWaterLevelFlags.WaterLevelControlBadMode: return SystemFailureErrorCodes.WaterControl230_WaterLevelControlBadMode;
                case ControlWaterLevelFlags.WaterLevelControlInhibited: return SystemFailureErrorCodes.WaterControl230_WaterLevelControlInhibited;
                case ControlWaterLevelFlags.InconsistentValveState: return SystemFailureErrorCodes.WaterControl230_InconsistentValveState;
                case ControlWaterLevelFlags.WaterLevelTargetTimeout: return SystemFailureErrorCodes.WaterControl230_WaterLevelTargetTimeout;
                case ControlWaterLevelFlags.WaterLevelChangeTimeout: return SystemFailureErrorCodes.WaterControl230_WaterLevelChangeTimeout;
                case ControlWaterLevelFlags.ChillerInFault: return SystemFailureErrorCodes.WaterControl230_ChillerInFault;
                case ControlWaterLevelFlags.ChillerTimeout: return SystemFailureErrorCodes.WaterControl230_ChillerTimeout;
                default: return SystemFailureErrorCodes.WaterControl230_Unspecified;
            }
        }

        /// <summary>
        /// Follows the same pattern as the water path, using treatment flags. Some codes add detail
        /// below and others overwrite the display text entirely.
        /// </summary>
        private void AddTreatment230Error(ulong runTreatment230Flags, SystemFailureType type, string exceptionMessage)
        {
            var acoustics230Errors = (Acoustic230Errors)_instrumentStatus.BoardErrors;
            var runTreatmentFlags = (RunTreatmentFlags)runTreatment230Flags;

            var systemFailureErrorCode = GetTreatmentFailureCode(runTreatmentFlags, type);
            string errorCodeDescription = GetErrorCodeDescription(systemFailureErrorCode);

            string failureMessage = errorCodeDescription + "\n";
            string errors = errorCodeDescription + "\t";

            // Codes that are not listed here keep the plain description followed by a newline for
            // display and by a tab for the log.
            switch (systemFailureErrorCode)
            {
                case SystemFailureErrorCodes.Treatment230_ArgParamOutOfRange:
                    failureMessage += CheckForTreatmentParameterErrors(acoustics230Errors);
                    // Out-of-range parameters are listed one per line for display, and the same
                    // list goes on one tab-separated line in the log.
                    errors = failureMessage.Replace("\n", "\t");
                    break;
                case SystemFailureErrorCodes.Treatment230_AcousticsInhibited:
                    // Both texts are passed by ref, so the inhibit reasons are appended to the log
                    // text and to the display text in one call.
                    CheckForAcousticsInhibitedErrors(acoustics230Errors, ref errors, ref failureMessage);
                    break;
                case SystemFailureErrorCodes.HardwareWatchDogError:
                    // The display text is replaced with a generic message that points to the log,
                    // while the firmware-dependent detail is added only to the log text.
                    failureMessage = HARDWARE_WATCHDOG_ERROR + ", see log for details.\n";
                    var acousticsController230 = _container.Resolve<IAcoustic230Controller>();
                    // Keeps only the leading digits of the revision string; for example, "10510d"
                    // becomes "10510". If the string does not start with a digit, the result is
                    // empty and int.Parse throws a FormatException.
                    var firmwareVersionString = new string(acousticsController230.GetSccsRevision().TakeWhile(char.IsDigit).ToArray()); //format is just a number (i.e. 10510)  or a number followed by a character with debug (10510d)
                    var firmwareVersion = int.Parse(firmwareVersionString);
                    // The comparison includes the boundary. Revision 10510 takes its detail from
                    // the deprecated board watchdog flags, while 10511 or higher takes trip counts
                    // and the trip list from the controller.
                    if (firmwareVersion <= OLD_WATCHDOG_FIRMWARE_VERSION)
                    {
                        errors += CheckForOldWatchdogErrors(acoustics230Errors);
                    }
                    else
                    {
                        errors += CheckForNewWatchdogErrors(acousticsController230);
                    }

                    break;
                case SystemFailureErrorCodes.Treatment230_VadjMeasuredVoltageBad:
                    // For these three codes, '|' in the XML description acts as a line-break
                    // marker. The display text is rebuilt from the description with line breaks,
                    // and the same replacement is applied to the log text.
                    failureMessage = GetErrorCodeDescription(systemFailureErrorCode).Replace("|", Environment.NewLine);
                    errors = errors.Replace("|", Environment.NewLine);
                    break;
                case SystemFailureErrorCodes.Treatment230_PowerMeasuredWattsBad:
                    failureMessage = GetErrorCodeDescription(systemFailureErrorCode).Replace("|", Environment.NewLine);
                    errors = errors.Replace("|", Environment.NewLine);
                    break;
                case SystemFailureErrorCodes.Treatment230_TreatmentOnPermanentlyOff:
                    failureMessage = GetErrorCodeDescription(systemFailureErrorCode).Replace("|", Environment.NewLine);
                    errors = errors.Replace("|", Environment.NewLine);
                    break;

            }
            // Like the water path, this appends binary renderings of the treatment flag word and
            // the board error word, each followed by its flag names.
            errors += Environment.NewLine +
                "RunTreatmentErrors Flags = [" + Taldarix.Common.Conversions.ConvertToBinaryString(runTreatment230Flags, true, string.Empty, 64) + "]" + Environment.NewLine +
                runTreatmentFlags.ToHumanReadableString(true) + Environment.NewLine +
                "Acoustic 230 Board Errors = [" + Taldarix.Common.Conversions.ConvertToBinaryString((ulong)acoustics230Errors, true, string.Empty, 64) + "]" + Environment.NewLine +
                acoustics230Errors.ToHumanReadableString(false);
            _systemFailures.Add(new SystemFailureInfo(systemFailureErrorCode, type, errors, failureMessage, exceptionMessage));
        }


        /// <summary>
        /// CannotSendParams is decided by the failure type before any flags are checked. The RF
        /// watchdog flag and the acoustics watchdog flag both map to HardwareWatchDogError, and any
        /// value that does not exactly equal a listed member gives Treatment230_Unspecified.
        /// </summary>
        private SystemFailureErrorCodes GetTreatmentFailureCode(RunTreatmentFlags runTreatmentFlags, SystemFailureType type)
        {
            if (type == SystemFailureType.CannotSendParams)
                return SystemFailureErrorCodes.CannotSendParams;

            switch (runTreatmentFlags)
            {
                case RunTreatmentFlags.InternalError: return SystemFailureErrorCodes.Treatment230_InternalError;
                case RunTreatmentFlags.DurationTooLong: return SystemFailureErrorCodes.Treatment230_DurationTooLong;
                case RunTreatmentFlags.BurstSyncFailed: return SystemFailureErrorCodes.Treatment230_BurstSyncFailed;
                case RunTreatmentFlags.FreqHoppingExcursionLimit: return SystemFailureErrorCodes.Treatment230_FreqHoppingExcursionLimit;
                case RunTreatmentFlags.PeakPowerLimitExceeded: return SystemFailureErrorCodes.Treatment230_PeakPowerLimitExceeded;
                case RunTreatmentFlags.AveragePowerLimitExceeded: return SystemFailureErrorCodes.Treatment230_AveragePowerLimitExceeded;
                case RunTreatmentFlags.AveragePowerBelowMinimum: return SystemFailureErrorCodes.Treatment230_AveragePowerBelowMinimum;
                case RunTreatmentFlags.RfWatchdogFailedToClear: return SystemFailureErrorCodes.Treatment230_RfWatchdogFailedToClear;
                case RunTreatmentFlags.ArgParamOutOfRange: return SystemFailureErrorCodes.Treatment230_ArgParamOutOfRange;
                case RunTreatmentFlags.AcousticsInhibited: return SystemFailureErrorCodes.Treatment230_AcousticsInhibited;
                case RunTreatmentFlags.RfWatchdogError: return SystemFailureErrorCodes.HardwareWatchDogError;
                case RunTreatmentFlags.AcousticsWatchdogError: return SystemFailureErrorCodes.HardwareWatchDogError;
                case RunTreatmentFlags.FullPeriodCyclesOutOfRange: return SystemFailureErrorCodes.Treatment230_FullPeriodCyclesOutOfRange;
                case RunTreatmentFlags.VadjMeasuredVoltageBad: return SystemFailureErrorCodes.Treatment230_VadjMeasuredVoltageBad;
                case RunTreatmentFlags.PowerMeasuredWattsBad: return SystemFailureErrorCodes.Treatment230_PowerMeasuredWattsBad;
                case RunTreatmentFlags.TreatmentOnPermanentlyOff: return SystemFailureErrorCodes.Treatment230_TreatmentOnPermanentlyOff;

                default: return SystemFailureErrorCodes.Treatment230_Unspecified;
            }
        }

        /// <summary>
        /// Each set flag adds a newline-ended entry to the display text and a tab-ended entry to
        /// the log text. Door, temperature-control and water-level faults use the flag's own
        /// description in both texts. The three hardware faults show a generic message to the user
        /// and name the specific flag only in the log, so if both overtemperature flags are set,
        /// the generic temperature line appears twice on screen.
        /// </summary>
        private void CheckForAcousticsInhibitedErrors(Acoustic230Errors acoustic230Errors, ref string errors, ref string errorsForDisplay)
        {
            if (acoustic230Errors.HasFlag(Acoustic230Errors.DoorOrCoverOpenFault))
            {
                errorsForDisplay += Acoustic230Errors.DoorOrCoverOpenFault.ToDescription() + "\n";
                errors += Acoustic230Errors.DoorOrCoverOpenFault.ToDescription() + "\t";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.TempControlFault))
            {
                errorsForDisplay += Acoustic230Errors.TempControlFault.ToDescription() + "\n";
                errors += Acoustic230Errors.TempControlFault.ToDescription() + "\t";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.AWaterlevelLowFault))
            {
                errorsForDisplay += Acoustic230Errors.AWaterlevelLowFault.ToDescription() + "\n";
                errors += Acoustic230Errors.AWaterlevelLowFault.ToDescription() + "\t";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.OvertempU39Hbridge))
            {
                errorsForDisplay += HARDWARE_INTERNAL_TEMPERATURE_ERROR + ", see log for details\n";
                errors += "Hardware error (" + Acoustic230Errors.OvertempU39Hbridge.ToDescription() + ")\t";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.OvertempU40Vadj))
            {
                errorsForDisplay += HARDWARE_INTERNAL_TEMPERATURE_ERROR + ", see log for details\n";
                errors += "Hardware error (" + Acoustic230Errors.OvertempU40Vadj.ToDescription() + ")\t";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.Voltage48vCriticallyLow))
            {
                errorsForDisplay += HARDWARE_INTERNAL_VOLTAGE_ERROR + ", see log for details\n";
                errors += "Hardware error (" + Acoustic230Errors.Voltage48vCriticallyLow.ToDescription() + ")\t";
            }
        }

        /// <summary>
        /// Returns one period-and-newline-terminated sentence for each parameter flag that is set,
        /// in a fixed order, or an empty string when none is set.
        /// </summary>
        private string CheckForTreatmentParameterErrors(Acoustic230Errors acoustic230Errors)
        {
            string failureMessage = string.Empty;
            if (acoustic230Errors.HasFlag(Acoustic230Errors.FrequencyTooLow))
            {
                failureMessage += Acoustic230Errors.FrequencyTooLow.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.FrequencyTooHigh))
            {
                failureMessage += Acoustic230Errors.FrequencyTooHigh.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.DutyFactorTooLow))
            {
                failureMessage += Acoustic230Errors.DutyFactorTooLow.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.DutyFactorTooHigh))
            {
                failureMessage += Acoustic230Errors.DutyFactorTooHigh.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.CyclesPerBurstTooLow))
            {
                failureMessage += Acoustic230Errors.CyclesPerBurstTooLow.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.CyclesPerBurstTooHigh))
            {
                failureMessage += Acoustic230Errors.CyclesPerBurstTooHigh.ToDescription() + ".\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.PipTooHigh))
            {
                failureMessage += Acoustic230Errors.PipTooHigh.ToDescription() + ".\n";
            }
            return failureMessage;
        }

        /// <summary>
        /// Used for firmware at or below the watchdog boundary. It reports the deprecated watchdog
        /// flags and the power-up test flag, each wrapped as "Hardware error (...)".
        /// </summary>
        private static string CheckForOldWatchdogErrors(Acoustic230Errors acoustic230Errors)
        {
            string errMsg = string.Empty;
            if (acoustic230Errors.HasFlag(Acoustic230Errors.WatchdogErrorSlow_DEPRECATED))
            {
                errMsg += "Hardware error (" + Acoustic230Errors.WatchdogErrorSlow_DEPRECATED.ToDescription() + ").\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.WatchdogErrorFast_DEPRECATED))
            {
                errMsg += "Hardware error (" + Acoustic230Errors.WatchdogErrorFast_DEPRECATED.ToDescription() + ").\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.WatchdogError_DEPRECATED))
            {
                errMsg += "Hardware error (" + Acoustic230Errors.WatchdogError_DEPRECATED.ToDescription() + ").\n";
            }
            if (acoustic230Errors.HasFlag(Acoustic230Errors.WatchdogPowerUpTestFailed))
            {
                errMsg += "Hardware error (" + Acoustic230Errors.WatchdogPowerUpTestFailed.ToDescription() + ").\n";
            }
            return errMsg;
        }

        /// <summary>
        /// Makes four separate controller queries, for the slow, fast and other trip counts and the
        /// trip list, and formats them into two log lines. It does not look at the board error
        /// word.
        /// </summary>
        private string CheckForNewWatchdogErrors(IAcoustic230Controller acoustic230Controller)
        {
            string errMsg = string.Empty;
            var watchdogTripsDuringTreatmentSlow = acoustic230Controller.GetRfWatchdogTripsDuringTreatmentSlow();
            var watchdogTripsDuringTreatmentFast = acoustic230Controller.GetRfWatchdogTripsDuringTreatmentFast();
            var watchdogTripsDuringTreatmentNone = acoustic230Controller.GetRfWatchdogTripsDuringTreatmentNone();
            var watchdogTripsList = acoustic230Controller.GetRfWatchdogTripsDuringTreatmentList();
            errMsg += string.Format("Watchdog trip details: Slow trips={0},  Fast trips={1} Other trips={2}.\n",
                watchdogTripsDuringTreatmentSlow, watchdogTripsDuringTreatmentFast, watchdogTripsDuringTreatmentNone);
            errMsg += "Watchdog trip list = [" + watchdogTripsList + "]\n";
            return errMsg;
        }

        public ISystemFailureInfo GetLastFailure()
        {
            // Returns the most recently added record, or null when the list is empty.
            return _systemFailures.LastOrDefault();
        }

        public void ClearSystemFailures()
        {
            _logger.Info("ClearSystemFailures");
            _systemFailures.Clear();
        }

        public void RemoveLastFailure()
        {
            // Logs the count before removing, and removing from an empty list does nothing.
            _logger.Info($"RemoveLastFailure: _systemFailures.Count={_systemFailures.Count}");
            if (_systemFailures.Count > 0)
            {
                _systemFailures.RemoveAt(_systemFailures.Count - 1);
            }
        }

        /// <summary>
        /// Appends a record that the caller built, as it is, with no lookup and no logging.
        /// </summary>
        public void AddFailure(ISystemFailureInfo systemFailureInfo)
        {
            _systemFailures.Add(systemFailureInfo);
        }

        /// <summary>
        /// Codes that are not listed in the switch keep the FailureInfo type and empty texts, yet a
        /// record is still appended. Only the two Application codes fold the exception message into
        /// the display-side text.
        /// </summary>
        public void AddSystemFailure(SystemFailureErrorCodes systemFailureErrorCode, string exceptionMessage = "")
        {
            _logger.Info($"AddSystemFailure({systemFailureErrorCode},{exceptionMessage ?? string.Empty})");
            string errDisplayStr = string.Empty;
            string errStr = string.Empty;
            SystemFailureType systemFailureType = SystemFailureType.FailureInfo;
            switch (systemFailureErrorCode)
            {
                case SystemFailureErrorCodes.ApplicationUnexpectedError:
                case SystemFailureErrorCodes.NoUpdatesAvailable:
                    {
                        systemFailureType = SystemFailureType.Application;
                        errStr = GetErrorCodeDescription(systemFailureErrorCode);
                        errDisplayStr = errStr + "\n" + exceptionMessage;
                        break;
                    }
                case SystemFailureErrorCodes.Polled230ChillerStatus:
                    {
                        systemFailureType = SystemFailureType.ChillerControlFaultFrom230;
                        // The text for the polled chiller status comes from the instrument
                        // status's current fault string, not from the XML file.
                        errStr = _instrumentStatus.ChillerFaultsString;
                        errDisplayStr = errStr + "\n";
                        break;
                    }
                case SystemFailureErrorCodes.ChillerTimeout:
                case SystemFailureErrorCodes.ChillerInFault:
                    {
                        systemFailureType = SystemFailureType.ChillerControlFaultFrom230;
                        errStr = GetErrorCodeDescription(systemFailureErrorCode).Replace("|", Environment.NewLine);
                        errDisplayStr = errStr + "\n";
                        break;
                    }
                case SystemFailureErrorCodes.ChillerInWarning:
                    {
                        systemFailureType = SystemFailureType.ChillerControlWarningFrom230;
                        errStr = GetErrorCodeDescription(systemFailureErrorCode).Replace("|", Environment.NewLine);
                        errDisplayStr = errStr + "\n";
                        break;
                    }
                case SystemFailureErrorCodes.ChillerCommunicationsFailure:
                    {
                        systemFailureType = SystemFailureType.CommunicationsError;
                        errStr = GetErrorCodeDescription(systemFailureErrorCode).Replace("|", Environment.NewLine);
                        errDisplayStr = errStr + "\n";
                        break;
                    }
                case SystemFailureErrorCodes.ChillerNotResponding:
                case SystemFailureErrorCodes.ChillerInvalidResponse:
                case SystemFailureErrorCodes.Packet220IDInvalid:
                case SystemFailureErrorCodes.Packet220Invalid:
                    {
                        systemFailureType = SystemFailureType.CommunicationsError;
                        // Besides turning '|' into line breaks, this replaces every "xxx" in the
                        // description with the exception message, for example to insert a packet
                        // detail into the fixed text.
                        errStr = GetErrorCodeDescription(systemFailureErrorCode).Replace("|", Environment.NewLine).Replace("xxx", exceptionMessage);
                        errDisplayStr = errStr + "\n";
                        break;
                    }

            }
            // errDisplayStr is stored as Description and errStr as DisplayDescription, and the
            // exception message is not stored separately.
            var systemErrorInfo = new SystemFailureInfo(systemFailureErrorCode, systemFailureType, errDisplayStr, errStr);
            _systemFailures.Add(systemErrorInfo);
        }

        /// <summary>
        /// Unlike AddSystemFailure and AddRFIDError, this method writes no log line. Codes that are
        /// not listed still add a FailureInfo record with empty texts.
        /// </summary>
        public void AddMotionError(SystemFailureErrorCodes errorCode, string exceptionMessage = "")
        {
            SystemFailureType systemFailureType = SystemFailureType.FailureInfo;
            string errorCodeDescription = string.Empty;
            string description = string.Empty;
            switch (errorCode)
            {
                case SystemFailureErrorCodes.MotionFirmwareError:
                    {
                        systemFailureType = SystemFailureType.MotionError;
                        errorCodeDescription = GetErrorCodeDescription(errorCode);
                        description = errorCodeDescription;
                        break;
                    }
                case SystemFailureErrorCodes.MotionUnexpectedError:
                case SystemFailureErrorCodes.MotionTimeout:
                    {
                        systemFailureType = SystemFailureType.MotionError;
                        errorCodeDescription = GetErrorCodeDescription(errorCode);
                        description = errorCodeDescription + Environment.NewLine + exceptionMessage;
                        break;
                    }
                case SystemFailureErrorCodes.MotionReset:
                case SystemFailureErrorCodes.MotionInternalReset:
                    {
                        systemFailureType = SystemFailureType.MotionError;
                        string errorStringAfterReplace = GetErrorCodeDescription(errorCode).Replace("|", Environment.NewLine);
                        errorCodeDescription = errorStringAfterReplace;
                        description = errorCodeDescription + Environment.NewLine + exceptionMessage;
                        break;
                    }
                case SystemFailureErrorCodes.YouNeedToHomeTubeLoader:
                    {
                        systemFailureType = SystemFailureType.TubeLoaderError;
                        errorCodeDescription = GetErrorCodeDescription(errorCode);
                        // A non-empty exception message replaces the XML text in the log-side
                        // description, and the display side keeps the XML text.
                        if (string.IsNullOrEmpty(exceptionMessage))
                        {
                            description = errorCodeDescription;
                        }
                        else
                        {
                            description = exceptionMessage;
                        }
                        break;
                    }
                case SystemFailureErrorCodes.TubeLoaderBusy:
                case SystemFailureErrorCodes.TubeLoaderUnhomeable:
                    {
                        systemFailureType = SystemFailureType.TubeLoaderError;
                        errorCodeDescription = GetErrorCodeDescription(errorCode);
                        description = errorCodeDescription;
                        break;
                    }
                case SystemFailureErrorCodes.TubeLoaderResultError:
                    {
                        systemFailureType = SystemFailureType.TubeLoaderError;
                        errorCodeDescription = GetErrorCodeDescription(errorCode);
                        description = errorCodeDescription + Environment.NewLine;
                        break;
                    }
                case SystemFailureErrorCodes.MotionFailureCheckLog:
                    {
                        systemFailureType = SystemFailureType.MotionError;
                        errorCodeDescription = GetErrorCodeDescription(errorCode);
                        // The display side gets the XML text, while the log-side description is
                        // only the exception message.
                        description = exceptionMessage;
                        break;
                    }
            }
            // description is stored as Description and errorCodeDescription as DisplayDescription.
            var systemErrorInfo = new SystemFailureInfo(errorCode, systemFailureType, description, errorCodeDescription);
            _systemFailures.Add(systemErrorInfo);
        }

        /// <summary>
        /// Logs the call, then maps the RFID code to a failure type and texts. Codes that are not
        /// listed give a FailureInfo record with empty texts.
        /// </summary>
        public void AddRFIDError(SystemFailureErrorCodes errorCode, string exceptionMessage = "")
        {
            _logger.Info($"AddRFIDError({errorCode},{exceptionMessage??string.Empty})");
            SystemFailureType systemFailureType = SystemFailureType.FailureInfo;
            string errorCodeDescription = string.Empty;
            string description = string.Empty;
            switch (errorCode)
            {
                case SystemFailureErrorCodes.RfidInternalError:
                    {
                        systemFailureType = SystemFailureType.RFIDCommunicationsError;
                        // The internal error skips the XML lookup and uses the exception message
                        // as both texts.
                        errorCodeDescription = exceptionMessage;
                        description = errorCodeDescription;
                        break;
                    }
                case SystemFailureErrorCodes.RfidPortCannotOpen:
                case SystemFailureErrorCodes.RfidErrorSendingAddCommand:
                case SystemFailureErrorCodes.RfidTagAddFailed:
                case SystemFailureErrorCodes.RfidErrorGettingStatus:
                case SystemFailureErrorCodes.RfidErrorGettingOSVersion:
                    {
                        systemFailureType = SystemFailureType.RFIDCommunicationsError;
                        errorCodeDescription = GetErrorCodeDescription(errorCode);
                        if (string.IsNullOrEmpty(exceptionMessage))
                        {
                            description = errorCodeDescription;
                        }
                        else
                        {
                            // The exception message is added on its own line only when it is
                            // non-empty, so an empty one leaves just the XML text.
                            description = errorCodeDescription + "\n" + exceptionMessage;
                        }
                        break;
                    }
                case SystemFailureErrorCodes.RfidBadOSVersion:
                case SystemFailureErrorCodes.RfidTextWriteFailed:
                case SystemFailureErrorCodes.RfidTextReadFailed:
                case SystemFailureErrorCodes.RfidTextReadTimeout:
                    {
                        systemFailureType = SystemFailureType.RFIDCommunicationsError;
                        errorCodeDescription = GetErrorCodeDescription(errorCode);
                        description = errorCodeDescription;
                        break;
                    }
                case SystemFailureErrorCodes.RfidTextWriteTimeout:
                    {
                        systemFailureType = SystemFailureType.RFIDCommunicationsError;
                        // The exception message is joined to the XML text directly, with no
                        // separator, and the result is used for both texts.
                        errorCodeDescription = GetErrorCodeDescription(errorCode) + exceptionMessage;
                        description = errorCodeDescription;
                        break;
                    }
                case SystemFailureErrorCodes.RFID_DataInvalid:
                    {
                        systemFailureType = SystemFailureType.RFIDDataErrorFromAdapter;
                        // Like the internal error, the data-invalid case takes both texts entirely
                        // from the exception message.
                        errorCodeDescription = exceptionMessage;
                        description = errorCodeDescription;
                        break;
                    }

            }
            var systemErrorInfo = new SystemFailureInfo(errorCode, systemFailureType, description, errorCodeDescription);
            _systemFailures.Add(systemErrorInfo);
        }

        public void Add230Error(UInt64 errorFlags, SystemFailureType type, string exceptionMessage = "")
        {
            // Any type that IsWaterControl230Error does not accept goes down the treatment path,
            // including CannotSendParams.
            if (type.IsWaterControl230Error())
            {
                AddWater230ControlError(errorFlags, type, exceptionMessage);
            }
            else //treatment error
            {
                AddTreatment230Error(errorFlags, type, exceptionMessage);
            }
        }

        /// <summary>
        /// Maps a 220 failure type to an error code and texts. The stored failure type is the
        /// incoming type itself, not one derived from the code.
        /// </summary>
        public void Add220Error(SystemFailureType type, string exceptionMessage)
        {
            SystemFailureErrorCodes systemFailureErrorCode = default(SystemFailureErrorCodes); //init to no error...
            string descriptionStr = string.Empty;
            string description = string.Empty;
            switch (type)
            {
                case SystemFailureType.WaterSupplyEmpty:
                    systemFailureErrorCode = SystemFailureErrorCodes.WaterSupplyEmpty;
                    // Supply and waste cases add fixed advice after the XML text, separated by a
                    // newline.
                    descriptionStr = GetErrorCodeDescription(systemFailureErrorCode) + "\nCheck the water supply and verify that the hose connections to the water supply are correct.";
                    break;
                case SystemFailureType.WasteTankFull:
                    systemFailureErrorCode = SystemFailureErrorCodes.WasteTankFull;
                    descriptionStr = GetErrorCodeDescription(systemFailureErrorCode) + "\nEmpty the waste tank and verify that the hose connections to the waste tank are correct.";
                    break;
                case SystemFailureType.CoolingWaterFlowSwitchOff:
                    systemFailureErrorCode = SystemFailureErrorCodes.CFSwitchTrippedUnexpected;
                    descriptionStr = GetErrorCodeDescription(systemFailureErrorCode);
                    break;
                case SystemFailureType.CoolingWaterFlowSwitchOn:
                    systemFailureErrorCode = SystemFailureErrorCodes.CFSwitchFailedToTrip;
                    descriptionStr = GetErrorCodeDescription(systemFailureErrorCode);
                    break;
                case SystemFailureType.BarcodeError:
                    systemFailureErrorCode = SystemFailureErrorCodes.BarcodeError;
                    descriptionStr = exceptionMessage;
                    // Setting description here keeps the fallback below from adding a leading
                    // newline before the message.
                    description = exceptionMessage; // The description update here to show when calibration barcode is wrong
                    break;
                case SystemFailureType.WasteTankOverflowed:
                    systemFailureErrorCode = SystemFailureErrorCodes.TwoWayValveFailedOpen;
                    descriptionStr = GetErrorCodeDescription(systemFailureErrorCode);
                    description = descriptionStr + "\n" + exceptionMessage;
                    break;
                case SystemFailureType.AstarDisconnected:
                    // AstarDisconnected keeps the default code and an empty descriptionStr, so its
                    // record's description is just "\n" followed by the message.
                    break; //nothing to do.. (shouldn't happen... showing another dialog
            }
            // Worked example: for WaterSupplyEmpty with message "m", the description is the XML
            // text, the advice line, "\n" and "m". For BarcodeError with an empty message,
            // description stays empty, so it falls back to "\n".
            if (string.IsNullOrEmpty(description))//only update description, if it is NOT already set
            {
                description = descriptionStr + "\n" + exceptionMessage;
            }
            // description is stored as Description and descriptionStr as DisplayDescription.
            var systemErrorInfo = new SystemFailureInfo(systemFailureErrorCode, type,
                description, descriptionStr);
            _systemFailures.Add(systemErrorInfo);
        }

        public int FailuresCount
        {
            get
            {
                return _systemFailures.Count;
            }
        }

        public bool HasFailures
        {
            get
            {
                // True when at least one failure has been recorded since the last clear.
                return _systemFailures.Count > 0;
            }
        }


        private const string HARDWARE_WATCHDOG_ERROR = "Hardware Watchdog error";
        private const string HARDWARE_INTERNAL_TEMPERATURE_ERROR = "Hardware internal temperature error";
        private const string HARDWARE_INTERNAL_VOLTAGE_ERROR = "Hardware internal voltage error";
        /// <summary>
        /// The boundary is inclusive: firmware revisions up to and including this value take the
        /// deprecated-flag watchdog path.
        /// </summary>
        private const int OLD_WATCHDOG_FIRMWARE_VERSION = 10510;
        /// <summary>
        /// A relative file name, resolved against the current directory when the constructor runs.
        /// </summary>
        private const string SYSTEM_FAILURE_ERROR_CODE_FILE = "SystemFailureErrorCodes.xml";
        private IInstrumentStatus _instrumentStatus;
        /// <summary>
        /// Used only to resolve the 230 controller on the hardware watchdog path, at the moment
        /// that failure is recorded.
        /// </summary>
        private IUnityContainer _container;
        //list of failures that occurred for the last operation.  May be multiple if the hardware stopped
        //more than one way during the run (and communications was still good to collect data):
        private List<ISystemFailureInfo> _systemFailures = new List<ISystemFailureInfo>();//ordered
        /// <summary>
        /// Static, so every instance writes to the same logger.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Set once in the constructor and only read by GetErrorCodeDescription afterwards.
        /// </summary>
        XDocument _systemErrors;
    }

}
