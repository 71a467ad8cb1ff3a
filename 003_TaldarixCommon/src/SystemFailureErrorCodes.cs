/*
 * Numeric failure codes grouped by range: codes 1 to 7 for general failures, then hundreds for 230
 * treatment and water control, 220 treatment and water control, motion, RFID scan, application,
 * chiller, motion controller and tube loader, RFID reader, and 220 water and barcode errors. Every
 * value is explicit, and integer division by 100 gives the group, e.g. 1206 gives 12 and 213 gives
 * 2, while Unknown and codes 0 to 7 all give 0.
 */
namespace Taldarix.Common
{
    public enum SystemFailureErrorCodes
    {
        /// <summary>
        /// Unknown is -1 so that None, 0, stays the default value of the enum and reads as no
        /// failure.
        /// </summary>
        Unknown = -1,
        None = 0,
        Unspecified = 1,
        Acoustic_LostConnection = 2,
        Motion_LostConnection = 3,
        ChillerNotConnected = 4,
        ChillerErrors = 5,
        TreatmentTimeout = 6,
        WaterControlTimeout = 7,


        // Treatment errors - 1XX
        Treatment230_Unspecified = 100,
        /// <summary>
        /// The 230 treatment codes run 100 to 118 without gaps, and the 230 water control codes 200
        /// to 217.
        /// </summary>
        Treatment230_InternalError = 101,
        Treatment230_RfWatchdogError = 102,
        Treatment230_AcousticsInhibited = 103,
        Treatment230_ArgParamOutOfRange = 104,
        Treatment230_DurationTooLong = 105,
        Treatment230_BurstSyncFailed = 106,
        Treatment230_VadjOutOfRange = 107,
        Treatment230_FreqHoppingExcursionLimit = 108,
        Treatment230_AcousticsWatchdogError = 109,
        Treatment230_PeakPowerLimitExceeded = 110,
        Treatment230_AveragePowerLimitExceeded = 111,
        Treatment230_AveragePowerBelowMinimum = 112,
        Treatment230_RfWatchdogFailedToClear = 113,
        Treatment230_RemoteDoorOpen = 114,
        Treatment230_FullPeriodCyclesOutOfRange = 115,
        Treatment230_VadjMeasuredVoltageBad = 116,
        Treatment230_PowerMeasuredWattsBad = 117,
        Treatment230_TreatmentOnPermanentlyOff = 118,


        // Water control erros - 2XX
        WaterControl230_Unspecified = 200,
        WaterControl230_InternalError = 201,
        WaterControl230_WaterLevelControlBadMode = 202,
        WaterControl230_WaterLevelControlInhibited = 203,
        WaterControl230_InconsistentValveState = 204,
        WaterControl230_WaterLevelTargetTimeout = 205,
        WaterControl230_WaterLevelChangeTimeout = 206,
        WaterControl230_ChillerInFault = 207,
        WaterControl230_ChillerTimeout = 208,
        WaterControl230_ReservoirError = 209,
        WaterControl230_ChillerRTDFault = 210,
        WaterControl230_CannotTurnOnCirculationPump = 211,
        WaterControl230_ChillerCoolantLowFlow = 212,
        WaterControl230_R230_WaterPressureLow = 213,
        WaterControl230_R230_WaterPressureHigh = 214, //<- should not happen on a 230
        WaterControl230_ML230_ChillerCoolantLowFlow = 215,
        WaterControl230_ML230_WaterPressureLow = 216,
        WaterControl230_ML230_WaterPressureHigh = 217, //<- should not happen on a 230

        // 30X

        Treatment220_FailedToStart = 301,
        /// <summary>
        /// The 220 groups use few codes and leave the base value unused: 301 and 302, 401 to 403,
        /// and 501 only.
        /// </summary>
        Treatment220_SetTreatmentParametersFailure = 302,

        // 40X
        WaterControl220_FailedToStart = 401,
        WaterControl220_Timeout = 402,
        WaterControl220_UnchangingWaterLevel = 403,

        // 50X 
        Motion220_AdjustStageToWaterLevel_LowWater = 501,

        // RFID errors 6xx
        RFID_NotSupported = 601,
        /// <summary>
        /// The RFID_ codes are not ScanOutcome plus 600: ScanOutcome.TagNotFound is 2, yet 602 is
        /// RFID_NotConnected and TagNotFound sits at 605, so converting needs a name-by-name
        /// mapping.
        /// </summary>
        RFID_NotConnected = 602,
        RFID_InvalidState = 603,
        RFID_ScanFailure = 604,
        RFID_TagNotFound = 605,
        RFID_DataInvalid = 606,
        RFID_BadCryptoHash = 607,
        RFID_NotProgrammed = 608,
        RFID_PlateExpired = 609,
        RFID_PlateDoesNotMatch = 610,
        RFID_UsageLimitExeeded = 611,
        RFID_DoorCover_Opened = 612,

        // Errors from the motion 7xx
        Motion_MoveStartTimeout = 701,
        /// <summary>
        /// Motion codes 701 to 711 are separate from the motion controller range 1001 to 1010 and
        /// from Motion_LostConnection, 3.
        /// </summary>
        Motion_StillMoving = 702,
        Motion_MoveFault = 703,
        Motion_MoveCompleteTimeout = 704,
        Motion_DitherFault = 705,
        Motion_DitherCompleteTimeout = 706,
        Motion_DitherStartTimeout = 707,
        Motion_AlreadyDithering = 708, // Hard stop requested when dithering is already in progress.
        Motion_TargetBeyondSoftLimit = 709,
        Motion_FailedToReachDestination = 710,
        Motion_EncoderDifferencesIgnored = 711, // using this error for newer models where we ignore large error differences

        // Application and acoustic board errors - 8XX
        ApplicationUnexpectedError = 801,
        NoUpdatesAvailable = 802,
        SetDebugLevelFailed = 803,
        CannotSendParams = 804,
        HardwareWatchDogError = 805,

        // Chiller errors - 9XX
        Polled230ChillerStatus = 901,
        /// <summary>
        /// Chiller codes here differ in value from similar names elsewhere: ChillerTimeout is 902
        /// and ChillerInFault 903, while WaterControl230_ChillerTimeout is 208,
        /// WaterControl230_ChillerInFault 207 and ChillerErrors 5.
        /// </summary>
        ChillerTimeout = 902,
        ChillerInFault = 903,
        ChillerInWarning = 904,
        ChillerCommunicationsFailure = 905,
        ChillerNotResponding = 906,
        ChillerInvalidResponse = 907,
        Packet220IDInvalid = 908,
        Packet220Invalid = 909,

        // Motion controller and tube loader errors - 10XX
        MotionFirmwareError = 1001,
        MotionUnexpectedError = 1002,
        MotionTimeout = 1003,
        MotionReset = 1004,
        MotionInternalReset = 1005,
        MotionFailureCheckLog = 1006,
        YouNeedToHomeTubeLoader = 1007,
        TubeLoaderBusy = 1008,
        TubeLoaderUnhomeable = 1009,
        TubeLoaderResultError = 1010,

        // RFID reader errors - 11XX
        RfidInternalError = 1101,
        /// <summary>
        /// RFID reader codes 1101 to 1111 form a range separate from the RFID_ scan results in 601
        /// to 612.
        /// </summary>
        RfidPortCannotOpen = 1102,
        RfidErrorSendingAddCommand = 1103,
        RfidTagAddFailed = 1104,
        RfidErrorGettingStatus = 1105,
        RfidErrorGettingOSVersion = 1106,
        RfidBadOSVersion = 1107,
        RfidTextWriteFailed = 1108,
        RfidTextReadFailed = 1109,
        RfidTextReadTimeout = 1110,
        RfidTextWriteTimeout = 1111,

        // 220 water system and barcode errors - 12XX
        WaterSupplyEmpty = 1201,
        WasteTankFull = 1202,
        CFSwitchTrippedUnexpected = 1203,
        CFSwitchFailedToTrip = 1204,
        TwoWayValveFailedOpen = 1205,
        /// <summary>
        /// BarcodeError, 1206, is the highest code, and 1201 to 1206 run without gaps.
        /// </summary>
        BarcodeError = 1206,
    }
}
