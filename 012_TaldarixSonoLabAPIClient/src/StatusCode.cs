/*
 * Enumerates the status codes a Reply can carry, each with display text in a Description
 * attribute. Success is 0, the single warning is 1, and every failure is numbered by hand from 100
 * to 176, so adding a member never shifts the others. The second block gives the server's own
 * names for the same numbers. Because an alias is only another name for a value, a code received
 * under either name compares equal, and StatusCodeExtensionMethods tests values, not names.
 */
using System.ComponentModel;

namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public enum StatusCode
    {
        /// <summary>
        /// Success is the default value 0, but Reply's constructor sets Failure explicitly, so a
        /// Reply reads as successful only once its StatusCode is set to Success.
        /// </summary>
        [Description("Success")]
        Success = 0,
        /// <summary>
        /// Failure (100) is the catch-all code and the starting value of every Reply.
        /// </summary>
        [Description("Generic failure")]
        Failure = 100,
        /// <summary>
        /// 101 and 102 are the targets of the server aliases ReplyError_BadRequestSyntax and
        /// ReplyError_IllegalCommandFormat below, so those server names show these texts.
        /// </summary>
        [Description("Unsupported Request Received")]
        UnsupportedRequestReceived = 101,
        [Description("Invalid Request Received")]
        InvalidRequest = 102,
        [Description("Cover not supported")]
        CoverNotSupported = 103,
        /// <summary>
        /// 104 also takes the server's ReplyError_InstrumentNotInRemoteMode, while
        /// ReplyError_NoApiConnection maps to 126, InstrumentNotConnected, so the two connection
        /// codes cross over by name.
        /// </summary>
        [Description("API is not connected. Please send Connect command first")]
        ApiNotConnected = 104,
        /// <summary>
        /// 105 and 106 are the argument-shape checks, which the server calls InvalidNumArgBoolean
        /// and InvalidNumArgString; an empty string argument gets 132 instead.
        /// </summary>
        [Description("Incorrect command arguments: expected boolean")]
        IncorrectCommandArgumentsExpectedBool = 105,
        [Description("Wrong number of command arguments: expected single string")]
        IncorrectCommandArgsExpectedSingleString = 106,
        /// <summary>
        /// 107 and 108 take the server's ReplyError_DegasPumpError and
        /// ReplyError_LightControlError.
        /// </summary>
        [Description("Failed to change DegasPumpControl state")]
        FailureToControlDegasPump = 107,
        [Description("Failed to change LightControl state")]
        FailureToControlLight = 108,
        /// <summary>
        /// By their texts, 109 refuses a start because the instrument is not ready, and 110 because
        /// a method is already running.
        /// </summary>
        [Description("Method is not allowed to start. Instrument is not ready")]
        MethodNotAllowedToStartRun = 109,
        [Description("Cannot perform action: Method is running")]
        MethodIsAlreadyRunning = 110,
        [Description("Method is paused. Please Abort or Resume.")]
        MethodStateIsPaused = 111,
        /// <summary>
        /// 112 to 115 pair in order with the server's ReplyError_CouldNotRunMethod,
        /// ReplyError_PauseMethodError, ReplyError_ResumeMethodError and
        /// ReplyError_AbortMethodError.
        /// </summary>
        [Description("Failure to run method")]
        FailureToRunMethod = 112,
        [Description("Failure to pause method")]
        FailureToPauseMethod = 113,
        [Description("Failure to resume method")]
        FailureToResumeMethod = 114,
        [Description("Failure to abort method")]
        FailureToAbortMethod = 115,
        /// <summary>
        /// 116 and 117 are state preconditions; the server's ReplyError_ResumeNotPaused maps to
        /// 117, and no alias in the second block maps to 116.
        /// </summary>
        [Description("Method is not in a Running state. Please Start method first")]
        MethodIsNotRunning = 116,
        [Description("Method is not in a Paused state. Please Pause method first")]
        MethodIsNotPaused = 117,
        [Description("Failure to load method")]
        FailureToLoadMethod = 118,
        [Description("Water Periodic Fill is Not Enabled")]
        WaterAutoFillEnabled = 119,
        /// <summary>
        /// 120 to 125 name the move targets; only 120 has a server alias, ReplyError_MoveHomeError,
        /// and the server's ReplyError_InstrumentLocationError maps to 142.
        /// </summary>
        [Description("Failure to move to Home position")]
        FailureToMoveHome = 120,
        [Description("Failure to move to Load position")]
        FailureToMoveLoad = 121,
        [Description("Failure to move to Center position")]
        FailureToMoveCenter = 122,
        [Description("Failure to move to Service position")]
        FailureToMoveService = 123,
        [Description("Failure to move to Start position")]
        FailureToMoveStart = 124,
        [Description("Failure to move to RFID Scan position")]
        FailureToMoveRFIDScan = 125,
        /// <summary>
        /// 126 to 131 each name one readiness condition: connection, homing, door or cover, water
        /// level, degassing and temperature.
        /// </summary>
        [Description("Instrument is not connected")]
        InstrumentNotConnected = 126,
        [Description("Instrument is not Homed")]
        InstrumentNotHomed = 127,
        [Description("Instrument Door is Open")]
        InstrumentDoorOrCoverOpen = 128,
        [Description("Water level is not at correct level")]
        IncorrectWaterLevel = 129,
        [Description("Water is not Degassed")]
        WaterNotDegassed = 130,
        [Description("Bath Temperature is out of range")]
        TempOutOfRange = 131,
        [Description("Incorrect command arguments: string must not be empty")]
        IncorrectCommandArgumentsStringIsEmpty = 132,
        /// <summary>
        /// The position-restriction codes 133, 134, 146, 153, 163 and 165 are the six for which
        /// IndicatesMethodWillNotRun returns true. Their texts embed \n line breaks and sample
        /// inputs, so they display over several lines.
        /// </summary>
        [Description("Invalid positions-to-treat for a method with Scan steps.\nValid values are a column number or range.\nFor example \"4\" or \"4-6\".")]
        IncorrectCommandArgumentsForMethodWithScanSteps = 133,
        /// <summary>
        /// The list form in 134's text expands ranges, so "1,3,5-7" names columns 1, 3, 5, 6 and 7.
        /// </summary>
        [Description("Invalid positions-to-treat.\nValid values are a comma-separated list of column numbers or ranges.\nFor example \"1,3,5-7\".")]
        IncorrectCommandArgumentsForMethodWithoutScanSteps = 134,
        /// <summary>
        /// 135, no method loaded, and 147, no method selected, are separate codes; the server's
        /// ReplyError_NoMethodSelected maps only to 147.
        /// </summary>
        [Description("Cannot run method: No method loaded")]
        NoMethodLoaded = 135,
        /// <summary>
        /// 136 to 139 take the server names ReplyError_OverrideDegasError,
        /// ReplyError_OverrideTempError, ReplyError_CoverControlError and
        /// ReplyError_GetMethodsError in order.
        /// </summary>
        [Description("Failure to set OverrideDegas")]
        FailureToSetOverrideDegas = 136,
        [Description("Failure to set OverrideTemp")]
        FailureToSetOverrideTemp = 137,
        [Description("Failure to control cover")]
        FailureToCoverControl = 138,
        [Description("Failure to get list of methods")]
        FailureToGetMethodsList = 139,
        /// <summary>
        /// The server's ReplyError_MethodDoesNotExist maps to 140, whereas
        /// ReplyError_MethodDoesNotMatchConfiguration maps to 118, FailureToLoadMethod.
        /// </summary>
        [Description("Cannot load Method. Method not found")]
        MethodNotFound = 140,
        /// <summary>
        /// 141 and 143 refuse a request while the instrument is busy; the server's
        /// ReplyError_InMotion and ReplyError_ActivityInProgress map to them.
        /// </summary>
        [Description("Request unavailable because instrument is in motion")]
        InstrumentInMotion = 141,
        [Description("Failure to move to specified position")]
        FailureToMoveToPosition = 142,
        [Description("Request unavailable because method is running")]
        RequestUnavailableWhileRunningMethod = 143,
        [Description("Unsupported instrument location")]
        UnsupportedInstrumentLocation = 144,
        [Description("No AFA treatment found")]
        NoAFAFound = 145,
        /// <summary>
        /// 146 and 165 reject positions by value rather than by syntax: a position out of range, or
        /// restrictions that leave nothing to treat.
        /// </summary>
        [Description("Invalid positions-to-treat: position(s) out of range")]
        PositionOutOfRange = 146,
        [Description("No method selected")]
        NoMethodSelected = 147,
        [Description("Invalid water manager state")]
        InvalidWaterManagerState = 148,
        [Description("Failure to connect to remote API")]
        FailureToConnectToRemoteAPI = 149,
        /// <summary>
        /// 150 and 151 are reached under the server names ReplyError_ServerFault and
        /// ReplyError_CriticalErrorPresent.
        /// </summary>
        [Description("Failure while processing request")]
        FailureProcessingRequest = 150,
        [Description("An critical system failure occurred.  See SonoLab error message.")]
        CriticalError = 151,
        /// <summary>
        /// The water codes 152, 154 and 155 take ReplyError_InWaterLevelChange,
        /// ReplyError_ReservoirEmpty and ReplyError_ReservoirFull; 148, InvalidWaterManagerState,
        /// has no alias.
        /// </summary>
        [Description("Cannot perform action: Still processing previous water adjustment")]
        WaterAdjustmentInProgress = 152,
        [Description("Invalid positions-to-treat.\nValid values are a comma-separated list of column numbers or ranges, or row letters or ranges.\nFor example \"5-7,B-D\".")]
        IncorrectCommandArgumentsForPointTransducerMethod = 153,
        [Description("Cannot perform water adjustment.\nCheck waste and supply reservoirs")]
        WaterAdjustmentProhibited = 154,
        [Description("Cannot perform water drain.\nWaste reservoir is full")]
        WaterDrainProhibited = 155,
        /// <summary>
        /// 156 takes the server's ReplyError_ActivateHandheldReaderInvalid, and 157 and 158 take
        /// ReplyError_MethodIsNotValid and ReplyError_NeedsFill.
        /// </summary>
        [Description("Method requires RFID validation but RFID is not supported on this instrument")]
        RFIDNotSupported = 156,
        [Description("Cannot run method: method is invalid")]
        MethodNotValid = 157,
        [Description("User needs to manually fill water bath to continue")]
        ManualFillRequired = 158,
        /// <summary>
        /// 159 and 160 are distinct: the server's ReplyError_NotSupportedOnThisInstrument lands on
        /// 159, the downholder code, while three other server names land on 160.
        /// </summary>
        [Description("No downholder is connected")]
        DownholderNotFound = 159,
        [Description("Operation unsupported on this instrument")]
        UnsupportedInstrumentOperation = 160,
        [Description("Invalid arguments")]
        InvalidArguments = 161,
        /// <summary>
        /// 162 and 164 both refuse a run requested through the API; the server calls them
        /// ReplyError_ReaderInUse and ReplyError_HandheldNeededButNotActive.
        /// </summary>
        [Description("Barcoding is enabled; method must be run from instrument")]
        CannotRunMethodViaAPIBarcodingEnabled = 162,
        [Description("Invalid positions-to-treat syntax")]
        IllegalPositionRestrictionsSyntax = 163,
        [Description("Cannot run method: User needs to manually scan tags with handheld RFID")]
        MethodRequiresHandheldRFIDScanning = 164,
        [Description("Invalid positions-to-treat: All positions have been eliminated")]
        AllPositionsEliminatedByRestrictions = 165,
        /// <summary>
        /// 166 to 170 already use the server's ReplyError_ prefix as their primary names and have
        /// no separate aliases.
        /// </summary>
        [Description("Cannot run method: water level sensor is not working")]
        ReplyError_BadLevelSensorOnProcessStart = 166,
        [Description("Request not allowed in the current state")]
        ReplyError_BadRequestState = 167,
        [Description("Method state cannot be changed now")]
        ReplyError_CantChangeMethodState = 168,
        [Description("No holder selected")]
        ReplyError_NoHolderSelected = 169,
        [Description("Failed to update the schedule or settings")]
        ReplyError_ScheduleUpdateError = 170,
        /// <summary>
        /// 171 to 176 likewise have no aliases, so only these names identify them.
        /// </summary>
        [Description("User authorization failure")]
        UserAuthorizationFailure = 171,
        [Description("Plate is not fully scanned")]
        IncompleteScan = 172,
        [Description("Operator tags are missing")]
        MissingOperatorTags = 173,
        [Description("Niclet is broken")]
        NicletIsBroken = 174,
        [Description("Niclets expected")]
        NicletsExpected = 175,
        [Description("Soft wells are empty")]
        EmptySoftWells = 176,
        /// <summary>
        /// Value 1 sits between Success (0) and the failure range (100 and up). A test for equality
        /// with Success therefore treats this warning as not Success, while a test for being below
        /// Failure accepts it.
        /// </summary>
        [Description("Success, but some data is corrupt")]
        APIWarning_OkayButDataCorrupt = 1,

        // Names the server's APIServer uses for the codes above; same values, so the client reads them
        [Description("Success")]
        Ok = Success,
        /// <summary>
        /// Each alias repeats its target's Description, so an attribute lookup by whichever name
        /// ToString returns for a shared value finds the same text.
        /// </summary>
        [Description("Incorrect command arguments: expected boolean")]
        InvalidNumArgBoolean = IncorrectCommandArgumentsExpectedBool,
        [Description("Wrong number of command arguments: expected single string")]
        InvalidNumArgString = IncorrectCommandArgsExpectedSingleString,
        [Description("Incorrect command arguments: string must not be empty")]
        EmptyStringNotAllowed = IncorrectCommandArgumentsStringIsEmpty,
        /// <summary>
        /// Two server names, InvalidPositionSyntax and HolderPositionParse, both map to 163.
        /// </summary>
        [Description("Invalid positions-to-treat syntax")]
        InvalidPositionSyntax = IllegalPositionRestrictionsSyntax,
        [Description("Invalid positions-to-treat syntax")]
        HolderPositionParse = IllegalPositionRestrictionsSyntax,
        [Description("Invalid positions-to-treat: position(s) out of range")]
        HolderPositionInMethod = PositionOutOfRange,
        /// <summary>
        /// These three aliases carry no Description attribute, so a lookup through one of their
        /// names finds none; 133, 134 and 153 keep theirs.
        /// </summary>
        HolderPositionRegionSupported = IncorrectCommandArgumentsForMethodWithScanSteps,
        HolderPositionSingleValue = IncorrectCommandArgumentsForMethodWithoutScanSteps,
        HolderPositionInvalid = IncorrectCommandArgumentsForPointTransducerMethod,
        [Description("Unsupported Request Received")]
        ReplyError_BadRequestSyntax = UnsupportedRequestReceived,
        [Description("Invalid arguments")]
        ReplyError_InvalidRequestArgumentCount = InvalidArguments,
        [Description("Invalid Request Received")]
        ReplyError_IllegalCommandFormat = InvalidRequest,
        /// <summary>
        /// The server's generic unsupported-command code maps to 103, so it displays as "Cover not
        /// supported".
        /// </summary>
        [Description("Cover not supported")]
        ReplyError_UnsupportedCommand = CoverNotSupported,
        [Description("API is not connected. Please send Connect command first")]
        ReplyError_InstrumentNotInRemoteMode = ApiNotConnected,
        [Description("Failed to change DegasPumpControl state")]
        ReplyError_DegasPumpError = FailureToControlDegasPump,
        [Description("Failed to change LightControl state")]
        ReplyError_LightControlError = FailureToControlLight,
        [Description("Cannot perform action: Method is running")]
        ReplyError_SetMethodWhenMethodRunning = MethodIsAlreadyRunning,
        [Description("Failure to run method")]
        ReplyError_CouldNotRunMethod = FailureToRunMethod,
        [Description("Failure to pause method")]
        ReplyError_PauseMethodError = FailureToPauseMethod,
        [Description("Failure to resume method")]
        ReplyError_ResumeMethodError = FailureToResumeMethod,
        [Description("Failure to abort method")]
        ReplyError_AbortMethodError = FailureToAbortMethod,
        [Description("Method is not in a Paused state. Please Pause method first")]
        ReplyError_ResumeNotPaused = MethodIsNotPaused,
        [Description("Failure to load method")]
        ReplyError_MethodDoesNotMatchConfiguration = FailureToLoadMethod,
        [Description("Failure to move to Home position")]
        ReplyError_MoveHomeError = FailureToMoveHome,
        [Description("Instrument is not connected")]
        ReplyError_NoApiConnection = InstrumentNotConnected,
        [Description("Instrument is not Homed")]
        ReplyError_NotHomed = InstrumentNotHomed,
        [Description("Failure to set OverrideDegas")]
        ReplyError_OverrideDegasError = FailureToSetOverrideDegas,
        [Description("Failure to set OverrideTemp")]
        ReplyError_OverrideTempError = FailureToSetOverrideTemp,
        [Description("Failure to control cover")]
        ReplyError_CoverControlError = FailureToCoverControl,
        [Description("Failure to get list of methods")]
        ReplyError_GetMethodsError = FailureToGetMethodsList,
        [Description("Cannot load Method. Method not found")]
        ReplyError_MethodDoesNotExist = MethodNotFound,
        [Description("Request unavailable because instrument is in motion")]
        ReplyError_InMotion = InstrumentInMotion,
        [Description("Failure to move to specified position")]
        ReplyError_InstrumentLocationError = FailureToMoveToPosition,
        [Description("Request unavailable because method is running")]
        ReplyError_ActivityInProgress = RequestUnavailableWhileRunningMethod,
        [Description("Unsupported instrument location")]
        ReplyError_UnsupportedInstrumentLocation = UnsupportedInstrumentLocation,
        [Description("No AFA treatment found")]
        ReplyError_MethodCantRunNoAFA = NoAFAFound,
        [Description("No method selected")]
        ReplyError_NoMethodSelected = NoMethodSelected,
        [Description("Failure while processing request")]
        ReplyError_ServerFault = FailureProcessingRequest,
        [Description("An critical system failure occurred.  See SonoLab error message.")]
        ReplyError_CriticalErrorPresent = CriticalError,
        [Description("Cannot perform action: Still processing previous water adjustment")]
        ReplyError_InWaterLevelChange = WaterAdjustmentInProgress,
        [Description("Cannot perform water adjustment.\nCheck waste and supply reservoirs")]
        ReplyError_ReservoirEmpty = WaterAdjustmentProhibited,
        [Description("Cannot perform water drain.\nWaste reservoir is full")]
        ReplyError_ReservoirFull = WaterDrainProhibited,
        [Description("Method requires RFID validation but RFID is not supported on this instrument")]
        ReplyError_ActivateHandheldReaderInvalid = RFIDNotSupported,
        [Description("Cannot run method: method is invalid")]
        ReplyError_MethodIsNotValid = MethodNotValid,
        [Description("User needs to manually fill water bath to continue")]
        ReplyError_NeedsFill = ManualFillRequired,
        [Description("No downholder is connected")]
        ReplyError_NotSupportedOnThisInstrument = DownholderNotFound,
        /// <summary>
        /// Three server names map to 160 here, UnsupportedInstrumentFunction,
        /// UnsupportedInstrumentFeature and CirculateNotSupported, and all display "Operation
        /// unsupported on this instrument".
        /// </summary>
        [Description("Operation unsupported on this instrument")]
        ReplyError_UnsupportedInstrumentFunction = UnsupportedInstrumentOperation,
        [Description("Operation unsupported on this instrument")]
        ReplyError_UnsupportedInstrumentFeature = UnsupportedInstrumentOperation,
        [Description("Operation unsupported on this instrument")]
        ReplyError_CirculateNotSupported = UnsupportedInstrumentOperation,
        [Description("Barcoding is enabled; method must be run from instrument")]
        ReplyError_ReaderInUse = CannotRunMethodViaAPIBarcodingEnabled,
        [Description("Cannot run method: User needs to manually scan tags with handheld RFID")]
        ReplyError_HandheldNeededButNotActive = MethodRequiresHandheldRFIDScanning
    }
}
