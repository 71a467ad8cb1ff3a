/*
 * Defines the shared enumerations for instrument control: motion limits and stop codes, task, move
 * and method states, validation and load errors, instrument models, logging and water or RFID
 * outcomes. Several enums attach a DescriptionAttribute to each member. In the two task enums it
 * holds a one-character code; elsewhere it holds text meant for display. InstrumentType ties each
 * model to its electronics, transducer shape, motion system, water control scheme, family and
 * plate family through per-member attributes. Most enums start at 0 and number implicitly, so a
 * member's numeric value is its position, and reordering or inserting members changes every later
 * number.
 */
using System;
using System.ComponentModel;
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.Common.Interfaces
{
	/// <summary>
	/// Each state is its own bit, so several can be active at once: the reverse switch plus the
	/// forward soft limit is 1 | 8 = 9, and both hardware switches is 1 | 2 = 3. LimitsInactive is
	/// the empty set, and Enum.HasFlag(LimitsInactive) returns true for any value, so test for it
	/// with equality.
	/// </summary>
	[Flags]
	public enum LimitState
	{
		LimitsInactive = 0,
		ReverseLimitSwitchActive = 1,
		ForwardLimitSwitchActive = 2,
		ReverseSoftLimitActive = 4,
		ForwardSoftLimitActive = 8,
	}

	/// <summary>
	/// Values run OK 0, Warning 1, Error 2, so an unset field reads as OK.
	/// </summary>
	public enum OkWarningError
	{
		OK,
		Warning,
		Error
	};

	// see http://www.delta-computer-systems.com/pmac/Pdocs/pmac/Man-Sections/Source-Man/Command-Summary/Commands-By-Name/C/Commands-By-Name-Corresponding-C-Library-Calls-For-Alphabetic-Command-Names.htm
	public enum InstrumentTaskStatus 
	{
	    /// <summary>
	    /// Each state carries a one-character Description code. Unknown is 0 and is the default
	    /// value; the rest number 1 to 6 in order, from Idle 1 through Resuming 6.
	    /// </summary>
	    [Description("?")]
	    Unknown = 0,
	    [Description("i")]
	    Idle ,
	    [Description("r")]
	    Running ,
	    [Description("e")]
	    Ending ,
	    [Description("a")]
	    Aborting ,
	    [Description("p")]
	    Paused ,
	    [Description("u")]
	    Resuming
	}

    // see http://www.delta-computer-systems.com/pmac/Pdocs/pmac/Man-Sections/Source-Man/Command-Summary/Commands-By-Name/C/Commands-By-Name-Corresponding-C-Library-Calls-For-Alphabetic-Command-Names.htm
	public enum InstrumentTaskResult
	{
        /// <summary>
        /// The one-character codes overlap with InstrumentTaskStatus but name different members:
        /// "r" is Running there and AlreadyRunning here, "e" is Ending there and Ended here, and
        /// "p" is Paused there and PreConditionsError here. A code therefore only has meaning
        /// together with the enum it is read against.
        /// </summary>
        [Description("?")]
		Unknown = 0,
        [Description("t")]
		Started,
		[Description("v")]
		Active,
		[Description("s")]
		Success,
		[Description("e")]
		Ended,
		[Description("a")]
		Abort, 
		[Description("r")]
		AlreadyRunning, 
		[Description("p")]
		PreConditionsError,  
		[Description("o")]
		OpError,
		/// <summary>
		/// Suspect (9) and Timeout (10) carry no Description, so they have no one-character code.
		/// </summary>
		Suspect,
		Timeout
	}
  

    public enum InstrumentSubState
    {
        /// <summary>
        /// These Descriptions are progress text. None is 0 with an empty Description, so nothing is
        /// shown when no sub-state is active.
        /// </summary>
        [Description("")]
        None = 0,
        [Description("Moving transducer into water")]
        MoveTransducerIntoWater,
        [Description("Waiting for water to be manually added")]
        WaitingForManualFill,
        [Description("Avoid RFID collision - moving Z down")]
        MovingAroundRFID_LoweringHolder,
        [Description("Avoid RFID collision - moving (X,Y)")]
        MovingAroundRFID_MovingXY,
        [Description("Avoid RFID collision - moving Z up")]
        MoveToRFIDPosition_RaisingHolder,
        [Description("Moving to first position: moving transducer into water")]
        FirstPosition_MoveTransducerIntoWater,
        /// <summary>
        /// The move to the first position runs in three passes, each one a header state followed by
        /// its XY and Z states. The members named FinalPass display as "Third pass".
        /// </summary>
        [Description("Moving to first position: first pass")]
        AdjustStageHeightToWaterLevel_FirstPass,
        [Description("First pass (XY move)")]
        FirstPosition_FirstPass_XY,
        [Description("First pass (Z move)")]
        FirstPosition_FirstPass_Z,
        [Description("Moving to first position: second pass")]
        AdjustStageHeightToWaterLevel_SecondPass,
        [Description("Second pass (XY move)")]
        FirstPosition_SecondPass_XY,
        [Description("Second pass (Z move)")]
        FirstPosition_SecondPass_Z,
        [Description("Moving to first position: final pass")]
        AdjustStageHeightToWaterLevel_FinalPass,
        [Description("Third pass (XY move)")]
        FirstPosition_FinalPass_XY,
        [Description("Third pass (Z move)")]
        FirstPosition_FinalPass_Z,
        [Description("Move to RFID started")]
        MoveToRFIDStarted,
        [Description("At RFID position")]
        MoveToRFIDCompleted,
        [Description("Move to RFID paused")]
        MoveToRFIDPaused,
        [Description("Move to RFID resumed")]
        MoveToRFIDResumed,
        [Description("Attempting RFID scan")]
        AttemptingRFIDScan,
        [Description("RFID bypass test")]
        RFIDBypassTest,
        [Description("Scanning RFID tag ID")]
        ScanningRFIDTagID,
        [Description("Scanning RFID tag data")]
        ScanningRFIDTagData,
        [Description("Motion stopped")]
        MotionStopped,
        [Description("Resuming RFID move")]
        ResumingRFIDMove,
        [Description("Turning Accoustics ON")]
        AcousticsOn,
        [Description("Turning Accoustics Off")]
        AcousticsOff,
        [Description("Moving to Scan Start")]
        MoveToScanStart,
        [Description("Moving to Scan End")]
        MoveToScanEnd,
        [Description("Treatment Started")]
        TreatmentStarted,
        [Description("Treatment Ended")]
        TreatmentEnded,
        [Description("Returning to resume posittion")]
        ReturnToResumePosition
    }

	/// <summary>
	/// Uninitialized is 0, so it is the value of any MotionConnectionState field that has not been
	/// assigned.
	/// </summary>
	public enum MotionConnectionState
	{
		Uninitialized = 0,
		Connected,
		NotConnected,
		Reconnecting
	}

    /// <summary>
    /// Numeric order is not speed order: Fast (1) sits between Normal (0) and Slow (2), so compare
    /// members by name and not with &lt; or &gt;.
    /// </summary>
    public enum MotionSpeed
    {
        Normal,
        Fast,
        Slow, // between Normal and Slowest
        Slowest
    }

	/// <summary>
	/// Values are explicit and sparse; 5, 13, 14, 16 to 29 and others have no member. A raw number
	/// cast to StopCode can therefore be unnamed: (StopCode)5 prints as "5", and Enum.IsDefined
	/// returns false for it.
	/// </summary>
	public enum StopCode
	{
		// normal cases when motor is stopped
		MotorRunning = 0,
		AtTarget = 1,
		StoppedByForwardLimit = 2,
		StoppedByReverseLimit = 3,
		StopCommandIssued = 4,
		AbortInputTriggered = 6,
		AbortCommandIssued = 7,
		OffOnErrorTriggered = 8,
		EdgeFound = 9,
		HomedOrIndexFound = 10,
		SelectiveAbortInputTriggered = 11,
		// 13 reserved ?
		// 14 reserved ?
		EncoderFailure = 12,
		AmpFailure = 15,
		/// <summary>
		/// The PVT, contour, ECAM and vector codes come in running and stopped pairs: 30/31, 50/51,
		/// 60/61 and 100/101.
		/// </summary>
		InPVTMode = 30,
		PVTModeCompluted = 31,
		PVTModeBufferEmpty = 32,
		ContourRunning = 50,
		ContourStopped = 51,
		ECAMRunning = 60,
		ECAMStopped = 61,
		EtherCATCommFail = 70,
		EtherCATDriveFault = 71,
		MCTimeout = 99,
		VectorRunning = 100,
		VectorStopped = 101,
		// internal only error case: GetStopCode had an error
		// so returned code cannot be used for logic in calling methods
		ParseError = 255
	};

    /// <summary>
    /// None (0) means a new move was initiated and is the default value. Unknown is 14, not 0, so
    /// an unset MoveResult reads as None rather than Unknown. The members from MoveTimeout (13)
    /// onward have no Description.
    /// </summary>
    public enum MoveResult
    {
        [Description("New move initiated")]
        None = 0,
        [Description("Move succeeded")]
        MoveSucceeded,
        [Description("Move not started")]
        MoveNotStarted,
        [Description("Move has not completed")]
        MoveInProgress,
        [Description("Limit encountered during move")]
        MoveStoppedByLimit,
        [Description("Light curtain breached during move")]
        LightCurtainBreachStoppedMove,
        [Description("Cover or Door opened during move")]
        CoverOrDoorOpenedStoppedMove,
        [Description("User interrupted move by pressing STOP button")]
        MoveStoppedManually,
        [Description("Water level too low to move to start")]
        CannotMoveToStartNotEnoughWater,
        [Description("Move failed to complete")]
        OtherMoveFailure,
        [Description("Move not required")]
        MoveNotRequired,
        [Description("Encoder differences too large")]
        EncoderDifferencesIgnored,
        [Description("Activity aborted")]
        ActivityAborted,
        MoveTimeout,
        Unknown,
        LCBreachRejectRetryToLoad,
        LCBreachAcceptRetryToLoad,
        LCBreachDuringAccelerationRejectRetryToLoad,
    }

    public enum RFIDScanLevel
    {
        None,
        Single,
        Column,
        Position,
        PlateRFIDStandardPlusCBMS,
        PlateRFIDAdvancedPlusCBMS,
        MethodSelection,
    }

    /// <summary>
    /// Completed is 0, so default(MethodState) reads as Completed rather than Idle (9) or Unknown
    /// (21).
    /// </summary>
    public enum MethodState
    {
        [Description("Completed")]
        Completed = 0,
        [Description("Aborted")]
        Aborted,
        [Description("Failed")]
        Failed,
        [Description("Running")]
        Running,
        [Description("Paused")]
        Paused,
        [Description("RFID Scanning")]
        RFIDScanning,
        [Description("Abort Requested")]
        AbortRequested,
        [Description("Pause Requested")]
        PauseRequested,
        [Description("Resume Requested")]
        ResumeRequested,
        [Description("Idle")]
        Idle,
        [Description("Waiting for Target Water Level")]
        WaitingForWaterLevel,
        [Description("Waiting for Target Water Temperature")]
        WaitingForWaterTemperature,
        [Description("Waiting for Water Degas")]
        WaitingForWaterDegas,
        [Description("Starting")]
        Starting,
        [Description("Waiting for Water Level to Stabilize")]
        WaitingForWaterStabilization,
        [Description("Finishing")]
        Finishing,
        [Description("Waiting for Method Selection")]
        WaitingForMethodSelection,
        /// <summary>
        /// A member of the same name exists in InstrumentSubState with value 2; here it is 17, so
        /// values cannot be cast between the two enums.
        /// </summary>
        [Description("Waiting for Water to be added to the bath")]
        WaitingForManualFill,
        [Description("Waiting for Periodic Fill")]
        WaitingForPeriodicFill,
        [Description("Moving to Start Position")]
        MovingToFirstPosition,
        [Description("Cancelled")]
        Cancelled,
        [Description("Unknown")]
        Unknown,
        [Description("Pausing")]
        Pausing,
        /// <summary>
        /// DelayedPauseRequested (23) shows the same "Pause Requested" text as PauseRequested (7),
        /// so the displayed text cannot tell them apart.
        /// </summary>
        [Description("Pause Requested")]
        DelayedPauseRequested
    }

	// NOTE: Keep this enum in synch with the similar enum in the SonoLab 8.x MethodValidationManager class.
	// The SonoLab 8.x and SonoLab 10 Labview applications reference the same enum number in case of error.
	public enum MethodValidationResult
	{
		/// <summary>
		/// Numbers are positional from NoError = 0, so ExpiredPlateFile is 18 and
		/// MethodRequiresHandheldRFID_NotCaptured is 26. Inserting or moving a member renumbers
		/// every member after it, so new members belong at the end. NoError has an empty
		/// Description, so success shows no text.
		/// </summary>
		[Description("")]
		NoError = 0,
		[Description("Invalid method parameters")]
		BadMethodParameters,
		[Description("Cannot load plate definition file")]
		CannotLoadPlateFile,
		[Description("Cannot find plate definition file")]
		MissingPlateFile,
		[Description("Unknown plate definition file error")]
		UnknownPlateFileError,
		[Description("Invalid plate definition")]
		InvalidPlateFile,
		[Description("Unknown plate file version")]
		UnknownPlateFileVersion,
		[Description("No method selected")]
		NoMethod,
		[Description("Invalid method file")]
		InvalidMethodFile,
		[Description("Method file cannot be found")]
		MissingMethodFile,
		[Description("Cannot load method file")]
		CannotLoadMethodFile,
		[Description("Method incompatible with current instrument")]
		IncompatibleInstrumentFamily,
		[Description("Plate definition is incompatible with current instrument")]
		IncompatiblePlateInstrumentFamily,
		[Description("Method has invalid signature")]
		InvalidMethodSignature,
		[Description("Plate definition has invalid signature")]
		InvalidPlateSignature,
		[Description("Invalid plate definition parameters")]
		BadPlateParameters,
		[Description("To use this 8.x plate in SonoLab 10, run the SonoLab 8.x Data Converter")]
		WrongPlateSoftwareVersion,
		[Description("To use this 8.x Method in SonoLab 10, run the SonoLab 8.x Data Converter")]
        WrongMethodSoftwareVersion,
		[Description("Plate definition has passed its expiration date")]
		ExpiredPlateFile,
		[Description("Net RFID position is invalid; check RFID scan position and RFID offset in the plate definition")]
		InvalidNetRFIDPosition,
		[Description("Plate definition has invalid source. Only Taldarix plates are allowed")]
		InvalidPlateDefinitionSource,
		[Description("Plate definition has invalid water level(s)")]
		InvalidPlateWaterLevel,
		[Description("Method requires use of a handheld RFID, but handheld RFID not detected or enabled")]
		MethodRequiresHandheldRFID,
		[Description("Method refers to positions not defined in plate")]
		InvalidMethodPositions,
		[Description("No plate file has been specified")]
		PlateFileNotSpecified,
		[Description("Method requires handheld RFID, but the device is being used on another instrument")]
        MethodRequiresHandheldRFID_NotAvailable,
        [Description("Method requires shared handheld device to be captured")]
        MethodRequiresHandheldRFID_NotCaptured
	}

    public enum MethodStatusReason
    {
        [Description("")]
        None = 0,
        [Description("Door is OPEN, close door and click resume to continue")]
        DoorOpenPause,
        [Description("The method failed during a treatment")]
        FailedDuringTreatment,
        [Description("The method failed when trying to start a treatment")]
        FailedBeforeTreatmentStarted
    }
 

    /// <summary>
    /// Order is important - do not change!
    /// </summary>
    public enum InstrumentFamily
    {
        /// <summary>
        /// Numbers do not line up with InstrumentType. UNKNOWN220 is 2 here but 1 in
        /// InstrumentType, and R230 is 3 here but 11 there. The InstrumentFamily attribute on each
        /// InstrumentType member pairs the two enums, not a numeric cast.
        /// </summary>
        INVALID,
        UNKNOWN230,
        UNKNOWN220,
        R230,
        ML230,
        LE220P,
        E220P,  
		M230,
	}

	public enum InitInstrumentResultType
	{
		/// <summary>
		/// NoInitPerformed is 0, so the default value means no initialization was attempted, not
		/// success or failure.
		/// </summary>
		NoInitPerformed,					
		InitSuccess,			
		AcousticInitCommunicationFailure,			
		InitInvalidInstrumentFailure,		
		MotionInitCommunicationFailure,		
		MotionInitOtherFailure,
		ReInitRequired,
		NoSubsystemsResponding,
		NoSerialPortsDetected,
		InitializationCancelled
	}


	/// <summary>
	/// Order is important only for iterating over all values
	/// </summary>
	/// <remarks>
	/// A Plate or Method should have either one Instrument family, or a List<InstrumentType>.
	/// </remarks>
	public enum InstrumentType
	{
		/// <summary>
		/// Each member except None carries six attributes besides its Description: electronics
		/// type, transducer shape, motion system, water control scheme, instrument family and plate
		/// family. Code that reads those attributes from None finds none. Values run from INVALID 0
		/// to LE220PRSC_CT 16. None is 15, so iterating in value order visits None before
		/// LE220PRSC_CT.
		/// </summary>
		[Description("INVALID")]
		[ElectronicsType(ElectronicsType.Unknown)]
		[TransducerShape(TransducerShape.Unknown)]
		[MotionSystem(MotionSystem.Unknown)]
		[WaterControlScheme(WaterControlScheme.Unknown)]
		[InstrumentFamily(InstrumentFamily.INVALID)]
		[InstrumentPlateFamily(InstrumentPlateFamily.Unknown)]
		INVALID,
		/// <summary>
		/// UNKNOWN220 and UNKNOWN230 both display "UNKNOWN". Only their attributes set them apart:
		/// 220 versus 230 electronics, their motion systems, their water schemes and their
		/// families.
		/// </summary>
		[Description("UNKNOWN")]
		[ElectronicsType(ElectronicsType.Electronics220)]
		[TransducerShape(TransducerShape.Unknown)]
		[MotionSystem(MotionSystem.X_Y_Z_ZPrime)]
		[WaterControlScheme(WaterControlScheme.WCS2_0)]
		[InstrumentFamily(InstrumentFamily.UNKNOWN220)]
		[InstrumentPlateFamily(InstrumentPlateFamily.LE_E220P)]
		UNKNOWN220,
		[Description("UNKNOWN")]
		[ElectronicsType(ElectronicsType.Electronics230)]
		[TransducerShape(TransducerShape.Unknown)]
		[MotionSystem(MotionSystem.None)]
		[WaterControlScheme(WaterControlScheme.WCS3_1)]
		[InstrumentFamily(InstrumentFamily.UNKNOWN230)]
		[InstrumentPlateFamily(InstrumentPlateFamily.R230)]
		UNKNOWN230,
		/// <summary>
		/// LE220P, LE220PR, LE220PRSC, LE220PRSCO, LE220PforSL8x and LE220PRSC_CT carry identical
		/// attribute sets, so any attribute-based check treats them alike. Only the enum value and
		/// the Description differ.
		/// </summary>
		[Description("LE220-plus")]
		[ElectronicsType(ElectronicsType.Electronics220)]
		[TransducerShape(TransducerShape.Line)]
		[MotionSystem(MotionSystem.X_Y_Z_ZPrime)]
		[WaterControlScheme(WaterControlScheme.WCS2_0)]
		[InstrumentFamily(InstrumentFamily.LE220P)]
		[InstrumentPlateFamily(InstrumentPlateFamily.LE_E220P)]
		LE220P, // supports 220 electronics only; no hardware changes from LE220
		[Description("LE220R-plus")]
		[ElectronicsType(ElectronicsType.Electronics220)]
		[TransducerShape(TransducerShape.Line)]
		[MotionSystem(MotionSystem.X_Y_Z_ZPrime)]
		[WaterControlScheme(WaterControlScheme.WCS2_0)]
		[InstrumentFamily(InstrumentFamily.LE220P)]
		[InstrumentPlateFamily(InstrumentPlateFamily.LE_E220P)]
		LE220PR,
		[Description("LE220Rsc")]
		[ElectronicsType(ElectronicsType.Electronics220)]
		[TransducerShape(TransducerShape.Line)]
		[MotionSystem(MotionSystem.X_Y_Z_ZPrime)]
		[WaterControlScheme(WaterControlScheme.WCS2_0)]
		[InstrumentFamily(InstrumentFamily.LE220P)]
		[InstrumentPlateFamily(InstrumentPlateFamily.LE_E220P)]
		LE220PRSC,
		[Description("LE220Rsc-open")]
		[ElectronicsType(ElectronicsType.Electronics220)]
		[TransducerShape(TransducerShape.Line)]
		[MotionSystem(MotionSystem.X_Y_Z_ZPrime)]
		[WaterControlScheme(WaterControlScheme.WCS2_0)]
		[InstrumentFamily(InstrumentFamily.LE220P)]
		[InstrumentPlateFamily(InstrumentPlateFamily.LE_E220P)]
		LE220PRSCO,
		/// <summary>
		/// E220PR, E220X and E220P share one attribute set. It differs from the LE220 group only in
		/// the Point transducer shape and the E220P family.
		/// </summary>
		[Description("E220R-plus")]
		[ElectronicsType(ElectronicsType.Electronics220)]
		[TransducerShape(TransducerShape.Point)]
		[MotionSystem(MotionSystem.X_Y_Z_ZPrime)]
		[WaterControlScheme(WaterControlScheme.WCS2_0)]
		[InstrumentFamily(InstrumentFamily.E220P)]
		[InstrumentPlateFamily(InstrumentPlateFamily.LE_E220P)]
		E220PR,
		[Description("E220X-custom")]
		[ElectronicsType(ElectronicsType.Electronics220)]
		[TransducerShape(TransducerShape.Point)]
		[MotionSystem(MotionSystem.X_Y_Z_ZPrime)]
		[WaterControlScheme(WaterControlScheme.WCS2_0)]
		[InstrumentFamily(InstrumentFamily.E220P)]
		[InstrumentPlateFamily(InstrumentPlateFamily.LE_E220P)]
		E220X,
		[Description("E220-plus")]
		[ElectronicsType(ElectronicsType.Electronics220)]
		[TransducerShape(TransducerShape.Point)]
		[MotionSystem(MotionSystem.X_Y_Z_ZPrime)]
		[WaterControlScheme(WaterControlScheme.WCS2_0)]
		[InstrumentFamily(InstrumentFamily.E220P)]
		[InstrumentPlateFamily(InstrumentPlateFamily.LE_E220P)]
		E220P,
		[Description("LE220-plus (SL8.x)")]
		[ElectronicsType(ElectronicsType.Electronics220)]
		[TransducerShape(TransducerShape.Line)]
		[MotionSystem(MotionSystem.X_Y_Z_ZPrime)]
		[WaterControlScheme(WaterControlScheme.WCS2_0)]
		[InstrumentFamily(InstrumentFamily.LE220P)]
		[InstrumentPlateFamily(InstrumentPlateFamily.LE_E220P)]
		LE220PforSL8x,
		[Description("R230")]
		[ElectronicsType(ElectronicsType.Electronics230)]
		[TransducerShape(TransducerShape.Line)]
		[MotionSystem(MotionSystem.X_Y_Z_XPrime)]
		[WaterControlScheme(WaterControlScheme.WCS3_1)]
		[InstrumentFamily(InstrumentFamily.R230)]
		[InstrumentPlateFamily(InstrumentPlateFamily.R230)]
		R230,
		/// <summary>
		/// R230X reports InstrumentFamily.INVALID while its plate family is R230, so a family check
		/// and a plate-family check give different answers for it.
		/// </summary>
		[Description("R230X")]
		[ElectronicsType(ElectronicsType.Electronics230)]
		[TransducerShape(TransducerShape.Line)]
		[MotionSystem(MotionSystem.X_Y_Z_XPrime)]
		[WaterControlScheme(WaterControlScheme.WCS3_1)]
		[InstrumentFamily(InstrumentFamily.INVALID)]
		[InstrumentPlateFamily(InstrumentPlateFamily.R230)]
		R230X,
		[Description("ML230")]
		[ElectronicsType(ElectronicsType.Electronics230)]
		[TransducerShape(TransducerShape.Line)]
		[MotionSystem(MotionSystem.YDither_Z)]
		[WaterControlScheme(WaterControlScheme.INTERNAL1_0)]
		[InstrumentFamily(InstrumentFamily.ML230)]
		[InstrumentPlateFamily(InstrumentPlateFamily.ML230)]
		ML230,
		[Description("M230")]
		[ElectronicsType(ElectronicsType.Electronics230)]
		[TransducerShape(TransducerShape.Point)]
		[MotionSystem(MotionSystem.None)]
		[WaterControlScheme(WaterControlScheme.TemperatureOnly)]
		[InstrumentFamily(InstrumentFamily.M230)]
		[InstrumentPlateFamily(InstrumentPlateFamily.None)]
		M230,
		[Description("Use for non-instrument-specific apps like Backup and Restore")]
		None,  // used for instrument models not needing an RFID
		[Description("LE220Rsc-CT")]
		[ElectronicsType(ElectronicsType.Electronics220)]
		[TransducerShape(TransducerShape.Line)]
		[MotionSystem(MotionSystem.X_Y_Z_ZPrime)]
		[WaterControlScheme(WaterControlScheme.WCS2_0)]
		[InstrumentFamily(InstrumentFamily.LE220P)]
		[InstrumentPlateFamily(InstrumentPlateFamily.LE_E220P)]
		LE220PRSC_CT
	}

	/// <summary>
	/// Unknown (0) is the default value and is the plate family that INVALID carries.
	/// </summary>
	public enum InstrumentPlateFamily
	{
		Unknown,	// probably should never see this
		R230,
		ML230,
		LE_E220P,
		None, 		// used for M230-series, for which no plate is needed
		PCA,
	}

	/// <summary>
	/// Values rise with severity from Debug (1) to Fatal (5), with None (0) below all of them.
	/// </summary>
	public enum LogAction
	{
		None,
		Debug,
		Info,
		Warn,
		Error,
		Fatal
	}

	/// <summary>
	/// YDither_Z is 0, so default(MotionSystem) is YDither_Z, not None (3) or Unknown (4).
	/// </summary>
	public enum MotionSystem
	{
		// XY dither, Z 
		YDither_Z,

		X_Y_Z_XPrime, // aka 3-axis, 3 stage
		X_Y_Z_ZPrime, // aka 4-axis, 4 stage
		None,  // used for M230 etc. series
		Unknown,
		XYZTheta,
		AdvancedADCOther,
		DirectPositioningOneSample,
		TransducerOnlySystem
	}

	/// <summary>
	/// Because Unknown is -1, default(ParameterOperationContext) is SessionStart (0) and not
	/// Unknown.
	/// </summary>
	public enum ParameterOperationContext
	{
		// following are obsolete, and used for backwards compatability:
		Unknown = -1,
		SessionStart = 0,
		MethodStart = 1,
		MethodEnd = 2,
		// or ...
		OnDemand = 3 // replaces Unknown (-1)
	}

	public enum ParameterType
	{
		Undefined,
		Integer,
		Decimal,
		String,
		Password,
		FileName,
		Date,
		Boolean
	};

	public enum KeyboardKind
	{
		Unknown,
		AlphaNumeric,
		Numeric,
		Password,
		None
	};

	/// <summary>
	/// This is a narrower, load-only set. It shares NoError = 0 with MethodValidationResult, but
	/// the other numbers differ: Missing is 2 here while MissingMethodFile is 9 there, so values
	/// cannot be cast between them.
	/// </summary>
	public enum MethodLoadErrorType
	{
		[Description("Method is valid")]
		NoError = 0,
		[Description("Unknown Method error")]
		UnknownError,
		[Description("Method could not be found")]
		Missing,
		[Description("Method could not be loaded")]
		CannotLoad,
		[Description("Method has unknown version")]
		UnknownVersion
	}

	/// <summary>
	/// EffectivePower (0) is the default value. The settings repository's PowerDisplay property
	/// holds one of these.
	/// </summary>
	public enum PowerDisplay
	{
		EffectivePower,
		MeasuredPower
	}

	public enum RFIDWriteOutcome
	{
		Success = 0,
		WriteFailed,
	}

	/// <summary>
	/// The readback check is reported apart from the write itself, as a failed read, a data
	/// mismatch or an invalid crypto hash. Success is 0 in both RFID enums.
	/// </summary>
	public enum RFIDWriteValidationOutcome
	{
		Success = 0,
		ReadbackFailed,
		ReadbackDataMismatch,
		InvalidCryptoHash
	}
}
