/*
 * Decides whether a method and its plate can run on this instrument, returning the first failing
 * MethodValidationResult or NoError. ValidateMethod checks the recorded load results, the legacy
 * flag, tag-driven step parameters, temperature limits and column positions, then calls
 * ValidatePlate unless told not to. ValidatePlate first clamps the plate's maximum values in
 * memory to their tag limits. It then checks signature, expiry, family, tagged properties, RFID
 * reach, source, water levels and the handheld RFID requirement. Tagged properties are found by
 * reflection, named by TagLookup and judged by ParameterValidation, while instrument status and
 * the handheld RFID manager are resolved lazily from the Unity container and cached statically.
 */
using Taldarix.Common;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Unity;

namespace Taldarix.SonoLab.MethodManager
{
    public static class MethodValidation
    {
        /// <summary>
        /// Tag names looked up through TagLookup. The Plate.* ones supply the Max limits that
        /// UpdateMaxValueProperties clamps to, and the others name step or method parameters judged
        /// by ParameterValidation.
        /// </summary>
        private const string MAX_PIP_TAGNAME = "Plate.MaxPIP";
        private const string MAX_AIP_TAGNAME = "Plate.MaxAIP";
        private const string MAX_DITHER_A_TAGNAME = "Plate.MaxDitherA";
        private const string MAX_DITHER_B_TAGNAME = "Plate.MaxDitherB";
        private const string MAX_DITHER_C_TAGNAME = "Plate.MaxDitherC";

        private const string A_DITHER_TAGNAME = "Process.ADither";
        private const string B_DITHER_TAGNAME = "Process.BDither";
        private const string C_DITHER_TAGNAME = "Process.CDither";

        /// <summary>
        /// Scan steps use their own dither tag, separate from the process step's B dither tag.
        /// </summary>
        private const string B_SCAN_DITHER_TAGNAME = "Scan.BDitherRadius";

        private const string PIP_TAGNAME = "AFA.PIP";
        private const string AIP_TAGNAME = "AFA.AIP";

        private const string TEMP_MIN_TAGNAME = "Method.TempMin";
        private const string TEMP_MAX_TAGNAME = "Method.TempMax";

        private const string RFID_OFFSET_X_TAGNAME = "Plate.RFIDOffsetX";
        private const string RFID_OFFSET_Y_TAGNAME = "Plate.RFIDOffsetY";
        private const string RFID_OFFSET_Z_TAGNAME = "Plate.RFIDOffsetZ";

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Tags left out of the generic step property check; PIP, AIP and the three dither radii
        /// are instead checked in ValidateMethodParameters by calls that take the holder into
        /// account.
        /// </summary>
        private static readonly List<String> METHOD_PROPERTIES_WITH_CUSTOM_VALIDATION = new List<string>
        {
            TEMP_MIN_TAGNAME,
            TEMP_MAX_TAGNAME,
            PIP_TAGNAME,
            AIP_TAGNAME,
            A_DITHER_TAGNAME,
            B_DITHER_TAGNAME,
            C_DITHER_TAGNAME,
        };

        /// <summary>
        /// Filled on first use by GetInstrumentStatus and GetHandheldRfidManager and never reset,
        /// so the first resolved instances serve every later call.
        /// </summary>
        private static IInstrumentStatus _instrumentStatus;
        private static IHandheldRFIDManager _handheldRfidManager;

        public static MethodValidationResult ValidateMethod(IMethod method, bool validatePlate = true)
        {
            // The stopwatch and finally block trace the elapsed time on every exit, whether a
            // check fails early, all checks pass or an exception escapes.
            var sw = Stopwatch.StartNew();
            try
            {
                _logger.Info($"Validating method {method.Name}");

                // Validate method name length. 
                if (!method.MethodValidationResult.IsLoadableMethod()) return method.MethodValidationResult;

                // The holder's stored result is itself a MethodValidationResult and is returned
                // unchanged when the plate is not loadable.
                if (!method.HolderValidationResult.IsLoadablePlate()) return method.HolderValidationResult;

                // Is the method a legacy (V8) method?
                if (method.IsSonoLab8Method)
                {
                    var methodValidationResult = MethodValidationResult.InvalidMethodFile;
                    _logger.Info($"Method [{method.Name}] validation failed: {methodValidationResult.ToDescription()}");
                    return methodValidationResult;
                }

                // Parameter checks run before the temperature and position checks, and a failure
                // in either of the first two reports the same BadMethodParameters result.
                if (!ValidateMethodParameters(method))
                {
                    // Parameter validation failed.
                    var methodValidationResult = MethodValidationResult.BadMethodParameters;
                    _logger.Info($"Method [{method.Name}] validation failed: {methodValidationResult.ToDescription()}");
                    return methodValidationResult;
                }

                // Validate that method temp setpoints are in valid range for the instrument
                if (!ValidateMethodTemperatureParameters(method))
                {
                    // Parameter validation failed.
                    var methodValidationResult = MethodValidationResult.BadMethodParameters;
                    _logger.Info($"Method [{method.Name}] validation failed: {methodValidationResult.ToDescription()}");
                    return methodValidationResult;
                }

                // Position checks need the plate's column count, so a method without a holder
                // skips them.
                if (method.Holder != null)
                {
                    if (!ValidateMethodPositions(method))
                    {
                        var methodValidationResult = MethodValidationResult.InvalidMethodPositions;
                        _logger.Info($"Method [{method.Name}] validation failed: {methodValidationResult.ToDescription()}");
                        return methodValidationResult;
                    }
                }

                if (validatePlate)
                {
                    // The holder is cast to Plate. If it is null on an instrument that uses
                    // plates, ValidatePlate throws ArgumentNullException rather than returning a
                    // result.
                    var holderValidationResult = ValidatePlate((Plate)method.Holder);
                    return holderValidationResult;
                }

                return MethodValidationResult.NoError;
            }
            finally
            {
                var methodName = method == null ? "<null>" : method.Name;
                Trace.WriteLine($"ValidateMethod {methodName} elapsed:{sw.Elapsed}");
            }
        }

        /// <summary>
        /// Resolves once and keeps the instance, so the container is consulted only while the field
        /// is null.
        /// </summary>
        private static IInstrumentStatus GetInstrumentStatus()
        {
            if (_instrumentStatus == null)
            {
                _instrumentStatus = UnityContainerSingleton.Instance.Resolve<IInstrumentStatus>();
            }

            return _instrumentStatus;
        }

        private static IHandheldRFIDManager GetHandheldRfidManager()
        {
            if (_handheldRfidManager == null)
            {
                _handheldRfidManager = UnityContainerSingleton.Instance.Resolve<IHandheldRFIDManager>();
            }

            return _handheldRfidManager;
        }

        private static bool ValidateMethodPositions(IMethod method)
        {
            // Returns false for a null method. Column counts come from the holder cast to Plate,
            // which ValidateMethod has already confirmed is non-null before calling here.
            var m = (Method)method;
            if (m == null) return false;
            var plate = (Plate)method.Holder;

            foreach (Step step in m.MethodSteps)
            {
                if (step is ProcessStep processStep)
                {
                    // A process step with no inner steps has its sample locations ignored.
                    if (processStep.InnerSteps.Count() == 0)
                    {
                        continue;
                    }

                    foreach (var coord in processStep.SampleLocations)
                    {
                        // Column indexes are compared with the plate's effective column count:
                        // with 12 effective columns, index 11 passes and index 12 fails the whole
                        // method.
                        if (coord.Position.GetColumnIndex() >= plate.EffectiveNumberOfColumns) return false;
                    }
                }
                else if (step is ScanStep scanStep)
                {
                    // Scan steps are checked on their sample columns in the same way.
                    foreach (var position in scanStep.SampleColumns)
                    {
                        if (position.GetColumnIndex() >= plate.EffectiveNumberOfColumns) return false;
                    }
                }
            }

            return true;
        }

        private static bool ValidateMethodParameters(IMethod method)
        {
            // Validate parameters and return false for the method if any fails validation
            if (!ValidateProperties<IMethod>(method)) return false;

            // The callback answers true for an invalid step, so negating the VisitSteps result
            // turns any bad step into false. The generic property check skips the tags in
            // METHOD_PROPERTIES_WITH_CUSTOM_VALIDATION, which the calls below judge against the
            // holder.
            return !method.VisitSteps(step =>
            {
                // Validate properties and return false if they are bad
                if (!ValidateProperties(step, METHOD_PROPERTIES_WITH_CUSTOM_VALIDATION)) return true;

                // AIP is derived, not stored: it is PIP times DF over 100, so a PIP of 200 with a
                // DF of 10 is checked as an AIP of 20.
                if (step is AFAStep afa)
                {
                    // Validate that AIP isn't too high
                    if (ParameterValidation.ValidateAIP(method.Holder, afa.PIP * afa.DF / 100, AIP_TAGNAME) == ParameterValidationResult.Failure) return true;

                    // Validate that PIP isn't too high
                    if (ParameterValidation.ValidatePIP(method.Holder, afa.PIP, PIP_TAGNAME) == ParameterValidationResult.Failure) return true;
                }

                // ProcessStep, ScanStep and RepeatStep are exclusive branches. A step of any other
                // type passes once its properties and any AFA checks pass.
                if (step is ProcessStep process)
                {
                    // Validate that ADither is compatible with plate type
                    if (ParameterValidation.ValidateDither(method.Holder, process.ADitherRadius, A_DITHER_TAGNAME) == ParameterValidationResult.Failure) return true;

                    // Validate that BDither is compatible with plate type
                    if (ParameterValidation.ValidateDither(method.Holder, process.BDitherRadius, B_DITHER_TAGNAME) == ParameterValidationResult.Failure) return true;

                    // Validate that CDither is compatible with plate type
                    if (ParameterValidation.ValidateDither(method.Holder, process.CDitherRadius, C_DITHER_TAGNAME) == ParameterValidationResult.Failure) return true;

                    // Confirm that process step is not empty
                    if (process.SampleLocations.Count == 0) return true;
                }
                else if (step is ScanStep scanStep)
                {
                    // Validate that BDitherRadius is compatible with plate type
                    if (ParameterValidation.ValidateDither(method.Holder, scanStep.BDitherRadius, B_SCAN_DITHER_TAGNAME) == ParameterValidationResult.Failure) return true;
                }
                else if (step is RepeatStep repeat)
                {
                    // Confirm that repeat step is not empty
                    if (repeat.InnerSteps.Count == 0) return true;
                }

                // False marks this step as valid.
                return false;
            });
        }

        private static bool ValidateMethodTemperatureParameters(IMethod method)
        {
            // The running minimum and maximum are both judged against the same setpoint, and
            // either failure rejects the method.
            var tempSetpoint = method.TempSetpoint;

            if (ParameterValidation.ValidateMinTemp(method.MinRunningTemp, tempSetpoint) == ParameterValidationResult.Failure) return false;

            if (ParameterValidation.ValidateMaxTemp(method.MaxRunningTemp, tempSetpoint) == ParameterValidationResult.Failure) return false;

            return true;
        }

        public static MethodValidationResult ValidatePlate(Plate plate)
        {
            // This null guard runs before the stopwatch starts, so a thrown ArgumentNullException
            // is not traced.
            if (plate == null && InstrumentConfiguration.Instrument.UsesPlates()) throw new ArgumentNullException(nameof(plate));
            
            var sw = Stopwatch.StartNew();
            try
            {
                // Clamping runs first, so the later property check sees the clamped maxima. The
                // plate is changed in memory even when a later check fails.
                if (InstrumentConfiguration.Instrument.UsesPlates())
                {
                    // Validate max values are within any limits
                    UpdateMaxValueProperties(plate);

                    // Make sure the signature is valid
                    if (!ValidatePlateSignature(plate)) return MethodValidationResult.InvalidPlateSignature;

                    // Check if the plate was expired
                    if (plate.IsExpired())
                    {
                        return MethodValidationResult.ExpiredPlateFile;
                    }

                    if (!InstrumentTypeHelper.IsCompatiblePlateFamily(plate.InstrumentPlateFamily))
                        return MethodValidationResult.IncompatiblePlateInstrumentFamily;

                    // ValidatePlateProperties also records the failing parameters on
                    // plate.ValidationErrors.
                    if (!ValidatePlateProperties(plate)) return MethodValidationResult.BadPlateParameters;

                    // An RFID position outside the axis limits reports InvalidMethodPositions, the
                    // same result as a bad method column.
                    if (!ValidateNetRFIDPosition(plate)) return MethodValidationResult.InvalidMethodPositions;

                    if (!ValidatePlateSource(plate)) return MethodValidationResult.InvalidPlateDefinitionSource;

                    if (!ValidatePlateWaterLevels(plate))
                    {
                        return MethodValidationResult.InvalidPlateWaterLevel;
                    }
                }

                var instrument = GetInstrumentStatus();
                // The handheld manager is resolved even on instruments without plates. There,
                // ValidateRFIDScanLevel returns NoError without reading plate, which may then be
                // null.
                var handheldRFIDManager = GetHandheldRfidManager();

                // The four handheld flags are read once here and passed in, while the cluster
                // branch reads the manager's state directly.
                var result = ValidateRFIDScanLevel(plate, handheldRFIDManager.HandheldRFID_Detected, handheldRFIDManager.UsingHandheld, handheldRFIDManager.HandheldRFID_Captured, handheldRFIDManager.HandheldRFID_Available);
                if (result != MethodValidationResult.NoError) return result;

                return MethodValidationResult.NoError;
            }
            finally
            {
                var plateName = plate == null ? "<null>" : plate.Name;
                Trace.WriteLine($"ValidatePlate {plateName}, elapsed:{sw.Elapsed}");
            }
        }

        private static bool ValidatePlateSignature(Plate plate)
        {
            // A valid signature is enforced only when configuration requires it; otherwise every
            // plate passes this check.
            if (InstrumentConfiguration.Instrument_PlateDefinitionRequiresValidSignature)
                return plate.HasValidSignature;

            return true;
        }

        private static bool ValidatePlateSource(Plate plate)
        {
            // The plate's source is checked only for instrument types that require it; other
            // instruments accept any source.
            if (InstrumentConfiguration.Instrument.RequiresTaldarixPlates())
                return plate.Source == PlateSource.Taldarix;

            return true;
        }

        private static bool ValidatePlateWaterLevels(Plate plate)
        {
            // A zero in either level skips the check. Otherwise both levels must reach the
            // minimum, so with a minimum of 5, a run level of 4 fails even if the load level is
            // 10.
            if(InstrumentConfiguration.Instrument.UsesPlates() && plate.RunWaterLevel != 0 && plate.LoadWaterLevel != 0)
            {
                if (plate.RunWaterLevel < InstrumentConfiguration.Water_LevelMin || plate.LoadWaterLevel < InstrumentConfiguration.Water_LevelMin)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the same plate it was given, after lowering any of the eight values that exceed
        /// their tag's Max; values are never raised.
        /// </summary>
        public static Plate UpdateMaxValueProperties(Plate plate)
        {
            if (InstrumentConfiguration.Instrument.UsesPlates())
            {
                // 163-13 Limit PIP based on plate
                plate.MaxPIP = UpdateMaxValue(plate, plate.MaxPIP, MAX_PIP_TAGNAME);

                // Limit AIP based on plate
                plate.MaxAIP = UpdateMaxValue(plate, plate.MaxAIP, MAX_AIP_TAGNAME);

                // Limit dither radius based on plate
                plate.Max_A_DitherDistance = UpdateMaxValue(plate, plate.Max_A_DitherDistance, MAX_DITHER_A_TAGNAME);
                plate.Max_B_DitherDistance = UpdateMaxValue(plate, plate.Max_B_DitherDistance, MAX_DITHER_B_TAGNAME);
                plate.Max_C_DitherDistance = UpdateMaxValue(plate, plate.Max_C_DitherDistance, MAX_DITHER_C_TAGNAME);

                // Limit RFID offsets based on plate
                plate.RFIDOffsetX = UpdateMaxValue(plate, plate.RFIDOffsetX, RFID_OFFSET_X_TAGNAME);
                plate.RFIDOffsetY = UpdateMaxValue(plate, plate.RFIDOffsetY, RFID_OFFSET_Y_TAGNAME);
                plate.RFIDOffsetZ = UpdateMaxValue(plate, plate.RFIDOffsetZ, RFID_OFFSET_Z_TAGNAME);
            }

            return plate;
        }

        private static float UpdateMaxValue(Plate plate, float currentValue, string tagName)
        {
            // Only the tag's Max is applied, and a value equal to Max is left alone. For example,
            // a MaxPIP of 300 with a tag Max of 250 becomes 250 and the plate is flagged.
            var tagInfo = TagLookup.Singleton.GetTag(tagName);
            var pipMax = Convert.ToSingle(tagInfo.Max);
            if (currentValue > pipMax)
            {
                _logger.Info(string.Format("Updating in-memory value of property [{0}] with new max value, from {1} to {2} for plate [{3}]", tagName, currentValue, pipMax, plate.Name));
                currentValue = pipMax;

                if (InstrumentConfiguration.Instrument.UsesPlates())
                {
                    // The plate is flagged whenever any value is lowered, and nothing here clears
                    // the flag again.
                    plate.NeedsToBeUpdated = true;
                }
            }

            return currentValue;
        }

        private static bool ValidateProperties<T>(T obj, List<string> tagsToSkip = null)
        {
            // Reads every property of the runtime type, public or not, static or instance, and
            // checks only those TagLookup maps to a tag; the first failing value ends the check.
            var properties = obj.GetType().GetProperties(BindingFlags.Instance
                | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);

            foreach (var property in properties)
            {
                var tagName = TagLookup.GetTagName(property);
                if (tagName == null || (tagsToSkip != null && tagsToSkip.Contains(tagName)))
                {
                    continue;
                }

                // Validate property value
                var value = property.GetValue(obj, null);
                if (ParameterValidation.Validate(tagName, value) == ParameterValidationResult.Failure) return false;
            }

            return true;
        }

        private static bool ValidatePlateProperties(Plate plate, List<string> tagsToSkip = null)
        {
            var allTagsOk = true;
            var badParameters = new List<BadParameter>();
            // Unlike ValidateProperties, this uses the declared Plate type and checks every tagged
            // property before answering, so all failures are collected.
            var properties = typeof(Plate).GetProperties(BindingFlags.Instance
                | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);

            foreach (var property in properties)
            {
                var tagName = TagLookup.GetTagName(property);

                if (tagName == null || (tagsToSkip != null && tagsToSkip.Contains(tagName)))
                {
                    continue;
                }

                // Validate property value
                var value = property.GetValue(plate, null);
                if (ParameterValidation.Validate(tagName, value) == ParameterValidationResult.Failure)
                {
                    var paramName = property.Name;
                    badParameters.Add(new BadParameter(paramName, tagName, value));
                }
            }

            if (badParameters.Any())
            {
                // ValidationErrors is replaced on each call, with the full failure list or with
                // null when everything passes, so errors from an earlier check don't linger.
                plate.ValidationErrors = badParameters;
                allTagsOk = false;
            }
            else
            {
                plate.ValidationErrors = null;
            }

            return allTagsOk;
        }

        /// <summary>
        /// On instruments without plates each offset is zero, so only the configured RFID scan
        /// position itself has to lie within the axis limits.
        /// </summary>
        private static bool ValidateNetRFIDPosition(Plate plate)
        {
            // Get the offset of the RFID from the center of the plate, from the plate
            var x = InstrumentConfiguration.Instrument.UsesPlates() ? plate.RFIDOffsetX : 0f;
            var y = InstrumentConfiguration.Instrument.UsesPlates() ? plate.RFIDOffsetY : 0f;
            var z = InstrumentConfiguration.Instrument.UsesPlates() ? plate.RFIDOffsetZ : 0f;

            // Sum this offset with the X-axis offset of the reader from the fill station
            // And check this sum against the X-axis reverse and forward limits
            if (InstrumentConfiguration.Motion_XAxis >= 0)
            {
                // An axis whose index is negative is skipped. Limits are inclusive: a scan
                // position of 100 plus an offset of 5 gives 105, which passes only if the reverse
                // limit is at most 105 and the forward limit at least 105.
                var netX = InstrumentConfiguration.Motion_RFIDScanPosition[InstrumentConfiguration.Motion_XAxis] + x;
                if (netX < InstrumentConfiguration.Motion_ReverseLimits[InstrumentConfiguration.Motion_XAxis]
                    || netX > InstrumentConfiguration.Motion_ForwardLimits[InstrumentConfiguration.Motion_XAxis])
                    return false;
            }

            // Sum this offset with the Y-axis offset of the reader from the fill station
            // And check this sum against the Y-axis reverse and forward limits
            if (InstrumentConfiguration.Motion_YAxis >= 0)
            {
                var netY = InstrumentConfiguration.Motion_RFIDScanPosition[InstrumentConfiguration.Motion_YAxis] + y;
                if (netY < InstrumentConfiguration.Motion_ReverseLimits[InstrumentConfiguration.Motion_YAxis]
                    || netY > InstrumentConfiguration.Motion_ForwardLimits[InstrumentConfiguration.Motion_YAxis])
                    return false;
            }

            // Sum this offset with the Z-axis offset of the reader from the fill station
            // And check this sum against the Z-axis reverse and forward limits
            if (InstrumentConfiguration.Motion_ZAxis >= 0)
            {
                var netZ = InstrumentConfiguration.Motion_RFIDScanPosition[InstrumentConfiguration.Motion_ZAxis] + z;
                if (netZ < InstrumentConfiguration.Motion_ReverseLimits[InstrumentConfiguration.Motion_ZAxis]
                    || netZ > InstrumentConfiguration.Motion_ForwardLimits[InstrumentConfiguration.Motion_ZAxis])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Only instruments that use plates, with a plate that requires IP validation and a scan
        /// level that needs a handheld reader, are checked; everything else gets NoError.
        /// </summary>
        private static MethodValidationResult ValidateRFIDScanLevel(Plate plate, bool handheldDetected, bool handheldEnabled
            , bool handheldCaptured, bool handheldAvailable)
        {
            if (InstrumentConfiguration.Instrument.UsesPlates())
            {
                // This is the only place a missing plate becomes a result instead of an exception.
                if (plate == null) return MethodValidationResult.UnknownPlateFileError;

                if (plate.RequiresIPValidation && plate.RFIDScanLevel.RequiresHandheld())
                {
                    // Check that the instrument supports handheld RFID.
                    if (GetHandheldRfidManager().IsSupported)
                    {
                        // On cluster instruments a completed tag scan passes at once. Otherwise
                        // availability, capture and detection are checked in that order, and if
                        // all three hold, the method falls through to NoError.
                        if (InstrumentConfiguration.IsClusterInstrument)
                        {
                            // The field is non-null here because GetHandheldRfidManager filled it
                            // in the enclosing check.
                            if (HandheldScanningStateExtensionMethods.IsTagScanningComplete(_handheldRfidManager.State)) return MethodValidationResult.NoError;

                            if (!handheldAvailable) return MethodValidationResult.MethodRequiresHandheldRFID_NotAvailable;

                            if (!handheldCaptured) return MethodValidationResult.MethodRequiresHandheldRFID_NotCaptured;

                            // If the reader was not able to detect the RFID tag on the plate, fail validation.
                            if (!handheldDetected) return MethodValidationResult.MethodRequiresHandheldRFID;
                        }
                        else
                        {
                            // If the reader detected the RFID tag on the plate, and handheld RFID is enabled for this plate, pass validation.
                            if (handheldDetected & handheldEnabled) return MethodValidationResult.NoError;

                            // The reader couldn't detect the RFID tag on the plate, but handheld RFID is enabled for this plate, 
                            // so allow the user to connect the RFID cable and re-populate the Method Properties screen to trigger re-validation.
                            return MethodValidationResult.MethodRequiresHandheldRFID;
                        }
                    }
                    else
                        return MethodValidationResult.MethodRequiresHandheldRFID;
                }
            }

            return MethodValidationResult.NoError;
        }
    }
}
