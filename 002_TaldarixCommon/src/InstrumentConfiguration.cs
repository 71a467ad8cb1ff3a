using Taldarix.Common.Interfaces;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Unity;

namespace Taldarix.Common
{
	/// <summary>
	/// This class contains properties mapping to the settings in the InstrumentConfiguration.xml file.
	/// </summary>
	public static class InstrumentConfiguration
	{
        /// <summary>
        /// The FileBasedConfigValues instance invokes this at the end of its Init method.
        /// </summary>
        /// <remarks>
        /// At the time of this class' static constructor, FileBasedConfigValues.Init() has not been run, so we don't
        /// know if user settings have been loaded. For this reason it is necessary for the FileBasedConfigValues
        /// object to notify us when it has read the config values files.
        ///
        /// Views may also be notified that the InstrumentConfiguration file and user settings have finished loading,
        /// so that they may respond after configuration file state has been applied.
        /// </remarks>
        public static void NotifyConfigFilesLoaded()
        {
            // PRO4-8467
            Taldarix_ConsumableUsageLimit_Enabled_InitialValue = Taldarix_ConsumableUsageLimit_Enabled;
        }

        [Description("Indicates which Taldarix application is using the InstrumentConfiguration.")]
        [DisplayableByDefault]
        [Editable(false)]
        [MeaningfulDefault]
        public static ApplicationType ApplicationType { get; set; }
		
		
		[Description("On all instruments, determines how long (in ms) SonoLab will wait for reconnect attempts to succeed before abandoning the reconnect attempt and advising user to power-cycle instrument.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Reconnect_Max_WaitTime { get; private set; }

		[Description("SonoLab requires a minimum version of the acoustics firmware to operate correctly.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static string Instrument_MinFirmwareVersion { get; set; }
		
		[Description("Text appended to the version information displayed in the SonoLab main window.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static string Version_SpecialInfo { get; set; }

		[Description("When true, application will beep after certain events.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Application_Beep { get; set; }

		[Description("SonoLab can validate a holder by either testing whether that holder requires validation, or whether the part number stored on the holder requires validation.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static IPValidationRequirementApproach IPValidationRequirementApproach { get; set; }

		[Description("SonoLab plate files contain a computer-generated signature used to validate the holder. Older plate files lack this signature. This setting controls whether SonoLab will allow a plate file lacking the signature to be used.")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		// Ideally we shouldn't allow any plate files without a valid signature, but for backwards compatibility
		// we need to support the older plate definition files.
		// PRO4-445
		public static bool Instrument_PlateDefinitionRequiresValidSignature { get; set; }

		[Description("Controls whether SonoLab provides a UI for creating and editing methods.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool MethodCreationAndEditingSupported { get; set; }

		[Description("Indicates whether SonoLab is controlling an instrument with multi-column holders.")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault(false)]
		[Editable(true)]
		public static bool HasMultipleColumns { get; set; }

		[Description("If SonoLab was launched from the ClusterManager, this is the unique name for the instrument. Use ClusterManager to (re)name an instrument.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[Editable(false)]
		public static string ClusterInstrumentName { get; set; }

		private static bool _isClusterInstrument;
		[Description("If true, SonoLab was launched from the ClusterManager and this instrument will have a unique IP for acoustic, motion, RFID and API and the UI will be have the relevant changes.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[Editable(false)]
		public static bool IsClusterInstrument
		{
			get => _isClusterInstrument;
			set => _isClusterInstrument = value;
		}

		[Description("The maximum number of allowed instruments number in a cluster")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		public static int Cluster_MaxNumberOfInstruments { get; set; }

		private static InstrumentType _instrumentType;
		[Description("Indicates which Taldarix instrument SonoLab is being used to control.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static InstrumentType Instrument
		{
			get => _instrumentType;
			set
			{
				_instrumentType = value;
				Motion_System = _instrumentType.GetMotionSystem();
				Instrument_TransducerShape = _instrumentType.GetTransducerShape();
				Water_ControlScheme = _instrumentType.GetWaterControlScheme();
			}
		}

		[Description("When SonoLab is being run in emulation mode, indicates which Taldarix instrument is being emulated.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static InstrumentType EmulatedInstrument { get; set; }

		[Description("When SonoLab is being run in emulation mode, it will display this instrument serial number.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static string EmulatedInstrumentSN { get; set; }

		[Description("When SonoLab is being run in emulation mode, it will display this instrument serial number.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool EmulatedUndefinedInstrument { get; set; }

		[Description("Valid serial numbers consist of numbers only. This setting can be used to override this behavior, such that alphanumeric text can be entered in ManField.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Instrument_AllowAlphaNumericSN { get; set; }

		[Description("Transducer acoustic efficiency to use during emulation. Defaults to 1.0.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static float EmulatedAcousticEfficiency { get; set; }

		[Description("Identifies the water control scheme (pumps, valves, chiller) of this instrument; set from the instrument type.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static WaterControlScheme Water_ControlScheme { get; set; }

		/// <summary>
		/// Indicates the maximum water level (in mm) allowed without causing an error while running a method.
		/// </summary>
		[Description("Indicates the maximum water level (in mm) allowed without causing an error while running a method.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Water_LevelMax { get; set; }
		/// <summary>
		/// Indicates the minimum water level (in mm) allowed without causing an error while running a method.
		/// </summary>
		[Description("Indicates the minimum water level (in mm) allowed without causing an error while running a method.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Water_LevelMin { get; set; }
        // PRO4-9137
	    [Description("When SonoLab is running in emulation, this level will be reported at startup.")]
	    [DisplayableByDefault]
	    [MeaningfulDefault]
	    [RequiresRestart]
        public static double Water_EmulatedStartLevel { get; set; }

		/// <summary>
		/// Indicates the maximum temperature (in degrees C) allowed without causing an error while running a method.
		/// </summary>
		[Description("Indicates the maximum temperature (in degrees C) allowed without causing an error while running a method.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Water_TemperatureMax { get; set; }
		/// <summary>
		/// Indicates the minimum temperature (in degrees C) allowed without causing an error while running a method.
		/// </summary>
		[Description("Indicates the minimum temperature (in degrees C) allowed without causing an error while running a method.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Water_TemperatureMin { get; set; }

        // PRO4-8008
        [Description("When the instrument is put in standby mode, air is forced through the degas pump valve to empty it of water. This setting controls for how many seconds that purge will last.")]
        [DisplayableByDefault]
        [MeaningfulDefault]
        public static int Water_PurgeDegasLineSeconds { get; set; }

	    // PRO4-8008
	    [Description("When the instrument is put in standby mode, air is forced through the degas pump valve to empty it of water. This setting controls the pump speed used while purging. Nominal range accepted by the pump is 8.33-91.67 RPS, although in practice, the degas pump may not run if set to a speed lower than 15 RPS.")]
        [DisplayableByDefault]
        [MeaningfulDefault]
        public static float Water_PurgeDegasLinePumpSpeed { get; set; }

        [Description("Determines the temperature (in degrees C) to which the bath water will be driven when no method is selected.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static float Water_DefaultTemperatureSetpoint { get; set; }

		[Description("The length of time to wait for the water to settle (in ms) following a move, before adjusting the water to the method run level.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_SetRunWaterLevel_Delay { get; set; }
		[Description("The length of time to wait for the water to settle (in ms) following a move, before adjusting the water to the method load level.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_SetLoadWaterLevel_Delay { get; set; }
		// PRO4-8033
		[Description("The length of time to wait for the water to settle (in ms) after water has been added manually, before concluding there is sufficient waterr in the tank.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_ManualFillSettleTime { get; set; }

		[Description("If the selected method has no defined temperature offset, this offset (in degrees C) is added to the method's TempSetPoint, and the bath is driven to the resulting temperature before running the method.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Water_TemperatureOffset { get; set; }

		[Description("If the water temperature does not change quickly enough, SonoLab decides there is a problem with water control and aborts the method. Units are degrees C per minute.If zero, then water temperature change rate is not checked.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Water_MinimumTemperatureChangeRate { get; set; }

		[Description("The number of seconds after starting to wait for temperature to come into range before the first time we check if temperature change rate is being met.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_FirstTemperatureCheckInterval { get; set; }

		[Description("The number of seconds to wait to check if temperature rate is being met, after the first check.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_SubsequentTemperatureCheckInterval { get; set; }

		[Description("The number of seconds to wait for a water adjust to complete successfully or fail.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_WaitForLevelTimeout { get; set; }

		[Description("The number of seconds to wait for SonoLab to successfully set the instrument to circulate, 230 Instrument only.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_WaitForCirculationTimeout { get; set; }

		[Description("The number of seconds to wait to wait for confirmation that the circulation pump is running, after sending the command to turn it on, 230 Instrument only.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_WaitForCirculationPumpToTurnOnTimeout { get; set; }

		[Description("The number of seconds after a water level adjustment has been started before checking if the level has changed at all.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_CheckIfLevelChangingTimeout { get; set; }

		[Description("The amount of time (in ms) that will be added to the total degassing requirement per each millimeter of water added to the bath.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_DegasTimePerMillimeterAdded { get; set; }
		[Description("The maximum amount of water (in mm) that can be added without requiring additional degas time.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Water_MaxNoDegasLevelChange { get; set; }

		[Description("The water level depth (in mm) at which the instrument's tank will be considered full.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static float Water_FillWaterLevel { get; set; }

		[Description("The maximum amount of time (in milliseconds) that the degas timer can be off before it gets reset to max value.")]
		[DisplayableByDefault]
		public static float Water_MaxTimeForDegasTimerOffBeforeReset { get; set; }

		[Description("If SonoLab is run emulating a 220 instrument, this setting controls whether manual fills willbe emulated by generating increasing water level readings.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Water_ManualFillEmulated { get; set; }

		[Description("On 220 instruments, a level in mm that is added to the plate definition's minimum water level to determine the actual minimum to run a method with that plate.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Water_MinimumWaterLevelFineTuneInMm { get; set; }

		[Description("If the firmware reports a chiller alarm, SonoLab takes steps to clear the alarm, then retries its action. This setting controls how long it will wait (in ms) for the alarm to clear.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Water_ChillerClearAlarmsTime { get; set; }

		[Description("An offset in mm added to the plate's run water level to arrive at an actual run water level. Originally 0.5 for ML230; now 0.0 for all instruments.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Water_RunLevelOffset { get; set; }

		[Description("Time (in seconds) that must elapse after filling to Run level, before any treatment can start. Needed for ML230 to purge air bubbles.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_WaitAfterFill { get; set; }

		[Description("Duration (in seconds) to wait after water level fill before running method: water stabilization wait time.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Water_WaitAfterFillFromEmpty { get; set; }

		[Description("Range is 0 to 1.0; < 0 means don't initialize UV duty cycle.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Water_InitialUVDutyCycle { get; set; }

		[Description("The time (in seconds) between checking the water level samples while filling on a 220 Instrument")]
		[DisplayableByDefault]
		public static int Water_TimeBetweenCheckWaterLevelSampling_sec { get; set; }

		[Description("Tolerance (in mm) for determining if a given water level reading indicates we are at the desired level.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Water_LevelTolerance { get; set; }
		
		[Description("When true, incoming water level readings are ignored while AFA treatment is being performed. Needed because the ultrasonics produced by the transducer can interfere with ultrasonics-based water level sensors.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Water_IgnoreWaterLevelReadingsDuringAFA { get; set; }

		[Description("Applies only to 230 instruments. Water pressure (in PSI) error low limit.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Water_PressureLowLimit { get; set; }


		[Description("The number of axes of motion for this Taldarix instrument SonoLab is controlling.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Motion_NumberOfAxes { get; set; }
		[Description("The human-readable name of the 1st axis of motion. (For example, this is 'X' on all current instruments.) Mostly used for logging and UI labels.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static string Motion_FirstAxisName { get; set; }
		[Description("The human-readable name of the 2d axis of motion. (For example, this is 'Y' on all 220 instruments.) Mostly used for logging and UI labels.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static string Motion_SecondAxisName { get; set; }
		[Description("The human-readable name of the 3d axis of motion (if there is one). (For example, this is 'Z' on all 220 instruments.) Mostly used for logging and UI labels.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static string Motion_ThirdAxisName { get; set; }
		[Description("The human-readable name of the 4th axis of motion (if there is one). (For example, this is 'Z''' on all 220 instruments.) Mostly used for logging and UI labels.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static string Motion_FourthAxisName { get; set; }

		[Description("Motion configuration settings are in units of mm, but the motion controller expects arguments in units of microsteps. This setting provides the conversion factor.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_MicrostepsPerMM { get; set; }
		[Description("The ML230 motion controller performs dithering by partial revolutions of a semi-circular axis. This setting provides the conversion between microsteps and revolutions.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<double> Motion_MicrostepsPerRev { get; set; }
		[Description("Applies only to the ML230 instrument. The ML230 motion controller performs dithering by partial revolutions of a semi-circular axis. This setting defines the radius of each semi-circle.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<double> Motion_AxisRadii { get; set; }
		[Description("When using encoders, some motion controller commands take encoder counts as an argument. This setting provides the conversion between microsteps and encoder counts.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_MicrostepsPerEncoderCounts { get; set; }

		[Description("Defines the distance from the home position in the forward direction beyond which movements will fail.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_ForwardLimits { get; set; }
		[Description("Overrides the configured Motion_ForwardLimits setting. Toggle soft limits off and on to apply while avoiding a restart.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<double> Motion_OverrideForwardLimits { get; set; }
		[Description("Defines the distance from the home position in the reverse direction beyond which movements will fail.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_ReverseLimits { get; set; }
		[Description("Overrides the standard Motion_ReverseLimits. Toggle soft limits off and on to apply while avoiding a restart.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<double> Motion_OverrideReverseLimits { get; set; }

		[Description("Used to define the range of motion on each axis as the motion controller is initialized.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_AxisRanges { get; set; }
		[Description("Used to define the type of motor in use on each axis as the motion controller is initialized. Must be one of the motor types recognized by Galil. Only applied after the motion board is power-cycled.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_MotorTypes { get; set; }
		[Description("When using encoders, defines the (quadrature, pulse, direction) of each encoder as the motion controller is initialized. Must be a combination of the bit flags recognized by Galil. Only applied after the motion board is power-cycled.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_EncoderOrientations { get; set; }
		[Description("Used to define the orientation of each stage as the motion controller is initialized. Should be +1 or -1. Only applied after the motion board is power-cycled.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_StageOrientations { get; set; }
		[Description("Defines the gain applied to each axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_AxisGains { get; set; }
		[Description("Defines the current applied to each axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_AxisCurrents { get; set; }
		// PRO4-346
		[Description("Defines the speeds used on each axis while testing the encoders. Only applied after the motion board is power-cycled.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_EncoderTestSpeeds { get; set; }
		[Description("Defines the distances used for each axis while testing the encoders. Only applied after the motion board is power-cycled.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_EncoderTestDistances { get; set; }

        
		[Description("Defines the speeds used on each axis when SonoLab makes a move (except while homing).")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<double> Motion_MovementSpeeds { get; set; }
		[Description("Defines the accelerations used on each axis when SonoLab makes a move (except while homing). Comma-separated floating point values, one per axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<double> Motion_Accelerations { get; set; }
		[Description("Defines the speeds used on each axis during the first-pass homing move of the (X or Z) axes.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_HomeSlowSpeed { get; set; }
		[Description("Defines the speeds used on each axis during the second-pass homing moves.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_HomeSlowestSpeed { get; set; }
		[Description("Defines the accelerations used on each axis when SonoLab is homing.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<double> Motion_HomeAccelerations { get; set; }
		[Description("Defines the decelerations used on each axis when SonoLab is homing.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<double> Motion_HomeDecelerations { get; set; }
		[Description("Defines the decelerations used on each axis when SonoLab makes a move (except while homing). Comma-separated floating point values, one per axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<double> Motion_Decelerations { get; set; }
		[Description("Indicates whether to move the X axis to its rightmost range during first-pass homing. (False for ML230 instruments.) Only applied after the motion board is power-cycled.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Motion_MoveAAxisRightBeforeHome { get; set; }
		[Description("Indicates whether to move the Z axis to its lowest range during first-pass homing. (False for ML230 instruments.)")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Motion_MoveCAxisDownBeforeHome { get; set; }
		[Description("Indicates whether this instrument has a built-in RFID reader; if so, X-Y motions must be made at a level below the RFID position.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Motion_MoveAroundRFIDReader { get; set; }
		[Description("A list of comma-separated 1's and 0's. For each axis, indicates whether encoder hardware is present.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static List<double> Motion_EncoderInstalled { get; set; }

		[Description("Identifies the motion system used for this instrument.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static MotionSystem Motion_System { get; private set; }

		[Description("Coordinates (in mm) of the load position, one for each axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static Coordinate Motion_LoadPosition { get; set; }
		[Description("Coordinates (in mm) of the position SonoLab moves to prior to adjusting the water level, one for each axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static Coordinate Motion_WaterAdjust { get; set; }
		
		[Description("Coordinates (in mm) of the service position. One coordinate value for each axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]

		public static Coordinate Motion_ServicePosition { get; set; }

		[Description("Coordinates (in mm) of the position to which SonoLab moves prior to performing an RFID scan using the built-in reader. One coordinate value for each axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static Coordinate Motion_RFIDScanPosition { get; set; }
		[Description("Offsets (in mm) from the standard RFID read position, one for each axis. Bar-separated list of comma-separated mm offsets, ordered by preferred retry order; each bar group defines an offset from the configured RFID scan position at which to retry a failed RFID read.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<Coordinate> Motion_RFIDScanRetryPositions { get; set; }

		[Description("Coordinates (in mm) of the emulated RFID scan position, one for each axis. Only effect is what position is logged or displayed after an emulated move to the RFID position.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static Coordinate Motion_EmulatedRFIDScanPosition { get; set; }
		[Description("Coordinates (in mm) of the position SonoLab moves to prior to performing an RFID scan using the built-in reader, one for each axis, but not saved in flash memory.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static Coordinate Motion_OverrideRFIDScanPosition { get; set; }
		
		[Description("The Manfield RFID tab contains a test that repeatedly moves to the RFID position, performs a scan, then moves to a back-off position. This setting defines the back-off position.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static Coordinate Motion_RFIDBackoffPosition { get; set; }

		// PRO4-195
		[Description("Coordinates (in mm) of the position centered above the transducer, one for each axis, saved in motion controller flash. Required for correct positioning during movements. Use ManField Motion tab to edit this position.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static Coordinate Motion_CenterPosition { get; set; }

		[Description("When saving the center position to flash memory, indicates whether to use flash memory on the acoustics board or the motion controller board.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Motion_CenterPositionOnAcousticsBoard { get; set; }

		[Description("Resolution of the A axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Motion_AAxisResolution { get; set; }

		[Description("Resolution of the B axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Motion_BAxisResolution { get; set; }

		[Description("Resolution of the C axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Motion_CAxisResolution { get; set; }

		[Description("SonoLab coordinates always one value for each axis present on the system. This setting indicates which of these values corresponds to the X axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static int Motion_XAxis { get; set; }
		[Description("SonoLab coordinates always one value for each axis present on the system. This setting indicates which of these values corresponds to the Y axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static int Motion_YAxis { get; set; }
		[Description("SonoLab coordinates always one value for each axis present on the system. This setting indicates which of these values corresponds to the Z axis.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static int Motion_ZAxis { get; set; }
		[Description("SonoLab coordinates always contain one value for each axis present on the system. This setting indicates which of these values corresponds to the cover.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static int Motion_CoverAxis { get; set; }
		[Description("SonoLab coordinates always one value for each axis present on the system. This setting indicates which of these values corresponds to the transducer.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static int Motion_TransducerAxis { get; set; }

		[Description("Indicates the vertical clearance (in mm) required to safely move the holder in X-Y below the cover.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Motion_HolderClearOfCoverHeight { get; set; }

        // PRO4-9056
        [Description("Indicates that only 3 axes in a coordinate should affect a move. Used to prevent accidental moves of the cover (on R230s) or transducer (on 220s).")]
        [DisplayableByDefault]
        [MeaningfulDefault]
        [Editable(false)]
        public static bool Motion_ThreeAxisMove { get; set; }

        [Description("The name of the routine in the Galil code to be executed when SonoLab homes. Allows Galil code containing different homing routines to be uploaded to the motion controller.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static string Motion_HomeRoutineName { get; set; }

		[Description("The name of the routine in the Galil code to be executed when SonoLab dithers. Allows different dithering routines to be specified for each instrument.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static string Motion_DitherRoutineName { get; set; }

		// PRO4-9808
		[Description("SonoLab will normally prompt the user to empty the holder, to avoid potential collisions with the RFID reader during homing. This setting allows that behavior to be overridden.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Motion_PromptToEmptySampleHolderBeforeHoming { get; set; }

		// PRO4-9750
		[Description("With this setting, SonoLab can be configured to automatically move to the load position following a successful homing.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Motion_MoveToLoadAfterHoming { get; set; }

		// PRO4-10111
		[Description("When commands to the motion controller timeout, the motion controller communication buffer is emptied before the next retry. This setting determines how many times the buffer is emptied.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Motion_MaxGReadSpins { get; set; }

        // PRO4-8180
	    [Description("When true SonoLab will communicate with the Gcaps service provided by Galil, else it communicates directly with the Galil board.")]
        [DisplayableByDefault]
        [MeaningfulDefault]
        [RequiresRestart]
        public static bool Motion_UseGcapsService { get; set; }

        // PRO4-8542
	    [Description("When true, during startup SonoLab issues the IK 1 command to the Galil board, which tells it to ignore most commands from non-standard ports.")]
        [DisplayableByDefault]
        [MeaningfulDefault]
        [RequiresRestart]
        public static bool Motion_BlockPorts { get; set; }

		[Description("Serial port tried first for communication with 220 acoustics board.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[RequiresRestart]
		public static string AcousticPort { get; set; }

		[Description("IP Address for the 230 acoustics board. Cannot be modified directly, but ClusterManager application can be used to calculate and apply new IP address.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[Editable(false)]
		[RequiresRestart]
		public static string Acoustic_IP_Address { get; set; }

		[Description("IP Port for the 230 acoustics board. Do not edit unless the 230 acoustics board has been configured to connect on a different port.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[RequiresRestart]
		public static int Acoustic_Port { get; set; }

		// PRO4-319
		[Description("On 220 systems, identifies the serial port last used to communicate with the motion controller during the last SonoLab sessions. Allows SonoLab to try this port first when (re-)connecting.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[RequiresRestart]
		public static string Motion_LastMotionControllerPort { get; set; }

		// PRO4-10167
		[Description("IP Address Motion Controller when used with a 230 acoustics board. Cannot be modified directly, but ClusterManager application can be used to calculate and apply new IP address.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[Editable(false)]
		[RequiresRestart]
		public static string Motion_IP_Address { get; set; }



		[Description("Indicates whether SonoLab is being displayed on a touch-screen device. Enables the on-screen keyboard.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Instrument_IsTouchScreen { get; set; }

		[Description("Indicates whether the door to the bath is manually operated or controlled by software, and whether the door has a lock.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static CoverType Instrument_Cover { get; set; }

		[Description("Indicates whether the Taldarix instrument being controlled by SonoLab has a light curtain.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Instrument_LightCurtainSupported { get; set; }

		[Description("Indicates whether the door to the bath should be automatically closed before running a method, and whether a failure to close the door will generate an alarm.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Instrument_CloseCoverWhileRunningMethod { get; set; }

		[Description("The initial position (in mm) to which the Z' axis should be moved when closing the cover on an R230. (Closing the cover is performed in 2 steps.)")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Instrument_InitialCoverCloseCoord { get; set; }
		[Description("The initial position (in mm) to which the Z' axis should be moved when opening the cover on an R230. (Opening the cover is performed in 2 steps.)")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Instrument_InitialCoverOpenCoord { get; set; }
		[Description("The final position (in mm) to which the Z' axis should be moved when opening the cover on an R230. (Opening the cover is performed in 2 steps.)")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Instrument_CoverOpenValue { get; set; }

		[Description("If true, SonoLab will always execute the startup homing logic. If false, SonoLab will only execute the startup homing logic if it is not already homed.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Instrument_AlwaysHomeOnStartup { get; set; }
		[Description("If true, when executing startup homing logic, SonoLab will ask the user if they want to home the instrument. If false, when executing startup homing logic, the instrument will always be homed.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Instrument_ShowHomeOnStartupDialog { get; set; }

		[Description("On 220 instruments, determines how often (in ms) SonoLab will test if any subsystem has disconnected and, if so, will attempt to reconnect.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Instrument_ReconnectTimerInterval { get; set; }
		[Description("On 220 instruments, determines how often (in ms) SonoLab will query the acoustics board for status.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Instrument_AccousticStatusTimerInterval { get; set; }
		[Description("On all instruments, determines how often (in ms) SonoLab will query the motion controller board for status.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Instrument_MotionStatusTimerInterval { get; set; }
		[Description("On 230 instruments, determines how often (in ms) SonoLab will checks the instrument for water level/status issues.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Instrument_WaterMonitorTimerInterval { get; set; }

		[Description("Indicates whether the Taldarix instrument SonoLab is controlling has a service position.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(true)]
		public static bool Instrument_ServicePositionSupported { get; set; }

		
		[Description("Indicates whether communication with the instrument is done via serial port or over Ethernet.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static ConnectionType Instrument_ConnectionType { get; set; }

		[Description("Indicates whether the instrument transducer can be moved.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Instrument_FixedTransducer { get; set; }

		[Description("Indicates whether the instrument is an on-deck system.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Instrument_IsOnDeckSystem { get; set; }

		[Description("Indicates whether SonoLab is running on a computer built in to the instrument.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Instrument_HasEmbeddedComputer { get; set; }

		[Description("Indicates whether the Taldarix instrument SonoLab is controlling has a line or point transducer.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static TransducerShape Instrument_TransducerShape { get; private set; }

        [Description("On 220 instruments, scan timing is achieved by adjusting motion speed.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Instrument_ScanUsesMotionForTiming { get; set; }

		[Description("Determines whether Sweeping or Hopping is used to achieve frequency hopping.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static string Instrument_FrequencyHoppingName { get; set; }

		[Description("On 220 instruments, determines the number of RF watchdog errors that that will be ignored within a single method before causing that method to pause.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Instrument_MaxRfWatchdogErrors { get; set; }

		[Description("On 220 instruments, determines the number of all other power board errors that will be ignored within the configured tolerance period, before causing a running method to pause.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Instrument_MaxOtherRfErrors { get; set; }

		[Description("Applied to 220 instruments only. Determines the period (in ms) in which occurence of the configured number of power board errors will cause a running method to pause.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Instrument_RfErrorTolerancePeriodInMilliseconds { get; set; }
		
		[Description("Indicates whether the Taldarix instrument under SonoLab control has UV light hardware.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Instrument_UVLightSupported { get; set; }

		// PRO4-9186 
		[Description("Comma-separated list of instrument families supported by the running version of SonoLab.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static string Instrument_SupportedInstrumentFamilies { get; set; }

		[Description("Determines whether the user will be prompted whether to move to the service position as SonoLab shuts down.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Instrument_PromptToMoveToServiceWhenExiting { get; set; }
		[Description("Only applies to instruments that can be drained. Determines whether the water is drained, if the water level is below minimum level and periodic fill is off.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Water_DrainIfWaterLevelTooLow { get; set; }
		[Description("When true, and if the instrument supports draining, the user will be prompted to drain the tank upon exiting SonoLab.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Water_PromptToDrainWhenExiting { get; set; }

		[Description("The water tank's width in mm. Used to calculate volume of water required for manual fill on some 220 instruments.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Instrument_TankWidthInMm { get; set; }

		[Description("The water tank's length in mm. Used to calculate volume of water required for manual fill on some 220 instruments.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Instrument_TankLengthInMm { get; set; }

		// PRO4-9412
		[Description("The list of supported plate sizes, displayed in the Method & Plate Editor.")]
		[DisplayableByDefault]
		[Editable(false)]
		[MeaningfulDefault]
		public static List<PlateSize> Instrument_SupportedPlateSizes { get; set; }

		// PRO4-10030
		[Description("When true, custom plate sizes can be created in the Method & Plate Editor.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Instrument_AllowCustomPlateSizes { get; set; }

		// PRO4-8436
		[Description("When true, the instrument monitors the water pressure and turns off the circulation pump when the pressure is too high.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Instrument_HandlesHighWaterPressure { get; set; }

		// PRO4-8436
		[Description("When true, the instrument monitors the water pressure and turns off the circulation pump when the pressure is too low.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Instrument_HandlesLowWaterPressure { get; set; }

		// PRO4-10655
		[Description("Applies to 230 instruments only. When true, the instrument monitors the chiller RTD error pressure and turns off the circulation pump when the error is detected.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Instrument_MonitorsRTDErrors { get; set; }

		[Description("When true, history files are written as a method is run, else no history files are written.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool History_IsEnabled { get; set; }

		[Description("When true, SonoLab issues a warning at startup if the disk space used by history files is a significant fraction of the free disk space remaining.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool History_WarnAboutHistoryFolderDiskUsage { get; set; }

		[Description("SonoLab issues warnings about disk space used by history files only if the GB of disk space free falls below this number.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int History_WarnIfBelowMinimumDiskSpaceInGB { get; set; }

		[Description("The interval (in milliseconds) at which power and temperature are sampled, with the values saved to the history measurements file.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int History_SampleInterval { get; set; }

		[Description("When true the periodic task runner will be started, else not.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool PeriodicTaskRunner_IsEnabled { get; set; }

		[Description("The number of milliseconds between each time the periodic task runner runs")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int PeriodicTaskRunner_Period { get; set; }

		[Description("True if the instrument is capable of adding water to the bath. Water could come from a reservoir, carboy, or be plumbed.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Water_AutoFillIsSupported { get; set; }

		[Description("Determines whether periodic fill is enabled by default.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Water_PeriodicFillDefaultIsEnabled { get; set; }

		[Description("Determines whether a message prompt will be displayed to the user, if Sonolab is shut down and periodic fill is off.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Water_PeriodicFillShowOffMessage { get; set; }

		[Description("Time (in minutes) between PeriodicFill tasks.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static TimeSpan Water_PeriodicFillDefaultInterval { get; set; }

		[Description("If true, after a periodic fill completes (with or without success), the instrument will be moved back to the position it was at prior to the periodic fill.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Water_PeriodicFillRestorePosition { get; set; }

		[Description("When true, periodic fill will not run while a script is running.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool PeriodicFill_SkipIfScriptIsRunning { get; set; }

		[Description("Determines whether the Schedule tab is displayed and, if the scheduler is enabled, whether to run scheduled methods.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Schedule_IsSupported { get; set; }

		[Description("Time (in minutes) for scheduler to wait to reach target water level.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static TimeSpan Schedule_WaterLevelWaitTime { get; set; }
		[Description("Time (in minutes) for scheduler to wait for degassing to complete.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static TimeSpan Schedule_DegasWaitTime { get; set; }
		[Description("Time (in minutes) for scheduler to wait for the termperature to reach its target.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static TimeSpan Schedule_TemperatureWaitTime { get; set; }
		[Description("Determines if when the Scheduler Off action occurs, the holder is moved to the Service postion (and degas pump turned off).")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Schedule_MoveToServiceUponOff { get; set; }
		[Description("Determines if when the Scheduler Ready action occurs, the system is first homed.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Schedule_HomeUponReady { get; set; }
		[Description("When true, schedule Ready and Off events will not run while a script is running.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Schedule_SkipIfScriptIsRunning { get; set; }


		[Description("First AFA treatment in a method will not run until temperature within this tolerance range (in degrees C) of the setpoint.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_InitialTemperatureTolerance { get; set; }
		[Description("Used to calculate min/max temp resume values when a method is saved. MinTempResumeValue = method.MinRunningTemp + Method_ResumeTempDelta, and MaxTempResumeValue = method.MaxRunningTemp - Method_ResumeTempDelta")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_ResumeTempDelta { get; set; }

		// PRO4-10475
		[Description("Maximum value of PIP that overrides both the plate file and the parameter xml.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_PIP_Max_Override { get; set; }

		// PRO4-10475
		[Description("Maximum value of AIP that overrides both the plate file and the parameter xml.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_AIP_Max_Override { get; set; }

		[Description("Indicates whether dithering on the 1st axis is supported on this instrument.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Method_ADitherSupported { get; set; }
		[Description("Indicates whether dithering on the 2nd axis is supported on this instrument.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Method_BDitherSupported { get; set; }
		[Description("Indicates whether dithering on the 3rd axis is supported on this instrument.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Method_CDitherSupported { get; set; }

		// PRO4-10869
		[Description("Indicates whether this instrument supports scan steps.")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		public static bool Method_ScanStepSupported { get; set; }

		// PRO4-8189
		[Description("The speed the plate holder moves at when traveling to the start position of a scan.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Method_ScanReturnSpeed { get; set; }

		[Description("Indicates whether consumable-based method selection is supported.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Method_ConsumableBasedMethodSelectionSupported { get; set; }

		[Description("Indicates whether consumable-based method selection is supported for all users.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Method_DefaultConsumableBasedMethodSelection { get; set; }

		[Description("Indicates whether the UV light should be automatically turned off while running methods.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Method_UV_Light_Off_During_Run { get; set; }


		[Description("Indicates the maximum number of seconds SonoLab will dither at a given position.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Method_MaxSecondsDitheringAtPosition { get; set; }
		[Description("Provides an estimate of the number of milliseconds an RFID scan takes. Used to provide a more accurate value for the displayed method run time.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Method_RFIDScanTimeEstimate { get; set; }
		[Description("Provides an estimate of the number of milliseconds required to move to the method start position. Used to provide a more accurate value for the displayed method run time.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Method_MoveToStartTimeEstimate { get; set; }

        [Description("Applies only to 220 instruments. SonoLab monitors power levels during treatments. If the power level goes out of range more than a configurable number of times, the method may be paused. This setting scales the treatment's AIP to determine the upper end of the range.")]
        [DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_MaxAIPFactor { get; set; }
		
		[Description("Applies only to 220 instruments. SonoLab monitors power levels during treatments. If the power level goes out of range more than a configurable number of times, the method may be paused.  This setting scales the treatment's AIP to determine the lower end of the range.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_MinAIPFactor { get; set; }

	    [Description("Applies only to 220 instruments. SonoLab monitors power levels during treatments. If this setting is true, a number of consecutive power readings out of range will cause the method to pause; if false, just logging will occur.")]
	    [DisplayableByDefault]
	    [MeaningfulDefault]
	    public static bool Method_PauseMethodIfPowerOutOfRange { get; private set; }
        
		[Description("Applies only to 220 instruments. SonoLab monitors power levels during treatments. This setting determines the number of times a power reading above the upper range will be tolerated before pausing the method. Setting it to 0 disables this pausing behavior.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Method_MaxNumberOfHighAIPReadings { get; set; }
		
		[Description("Applies only to 220 instruments. SonoLab monitors power levels during treatments. This setting determines the number of times a power reading below the lower range will be tolerated before pausing the method. Setting it to 0 disables this pausing behavior.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Method_MaxNumberOfLowAIPReadings { get; set; }
		

		[Description("The time (in seconds) it takes for a treatment to reach full power. Power readings before then will not considered out of range")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Method_TreatmentStartupTime { get; set; }

		[Description("The distance (in mm) before/after the start/end column’s center position where the scan motion will start/stop.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_ScanOffset { get; set; }
		[Description("The distance (in mm) before/after the start/end column’s center position where the scan motion will start/stop. Defaults to Method_ScanOffset if not explicitly set.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_ScanStartMotionOffset { get => _method_ScanStartMotionOffset ?? Method_ScanOffset; set => _method_ScanStartMotionOffset = value; }
		private static float? _method_ScanStartMotionOffset;

		[Description("The distance (in mm) after the end column’s center position where the scan motion will start. Defaults to Method_ScanOffset if not explicitly set.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_ScanEndMotionOffset { get => _method_ScanEndMotionOffset ?? Method_ScanOffset; set => _method_ScanEndMotionOffset = value; }
		private static float? _method_ScanEndMotionOffset;

		[Description("The distance (in mm) before the start column’s center position where AFA will start. Defaults to Method_ScanOffset if not explicitly set.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_ScanStartAFAOffset { get => _method_ScanStartAFAOffset ?? Method_ScanOffset; set => _method_ScanStartAFAOffset = value; }
		private static float? _method_ScanStartAFAOffset;

		[Description("The distance (in mm) after the end column’s center position where AFA will stop. Defaults to Method_ScanOffset if not explicitly set.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Method_ScanEndAFAOffset { get => _method_ScanEndAFAOffset ?? Method_ScanOffset; set => _method_ScanEndAFAOffset = value; }
		private static float? _method_ScanEndAFAOffset;

		[Description("Determines whether SonoLab will automatically scroll the method display to keep the currently-executing step in view.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool UI_KeepActiveStepInView { get; set; }

		[Description("Determines whether SonoLab will display an indicator label when running in emulation mode.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool UI_ShowEmulationModeText { get; set; }

		[Description("When true, the SonoLab main window is maximized when it is first displayed. Used to maximize the UI on ML230 instruments.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool UI_MaximizeWindowOnStartup { get; set; }

		[Description("When true, SonoLab will display a diaog when the user clicks Abort, asking for confirmation before aborting the method.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart(false)]
		public static bool UI_ConfirmAbortWithDialog { get; set; }

        // PRO4-8869
	    [Description("When true, administrator can set power display to Measured Power or Effective Power. Affects Method and History Details tabs.")]
        [DisplayableByDefault]
        [MeaningfulDefault]
        [RequiresRestart]
        public static bool UI_PowerDisplayOptionSupported { get; set; }

		[Description("The only supported HolderType is Plate.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static HolderType HolderType { get; private set; } = HolderType.Plate;


		private static bool _user_EmulationMode;
		[Description("When true, all subsystems are emulated.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool User_EmulationMode {
			get => _user_EmulationMode;
			set {
				_user_EmulationMode = value;
				bool emulationModeValue = _user_EmulationMode;
				Taldarix_EmulateHandheldRFID = emulationModeValue;
				Taldarix_EmulateRFIDComm = emulationModeValue;
				Taldarix_EmulateMotionController = emulationModeValue;
				Taldarix_EmulateAcousticController = emulationModeValue;
			}
		}

		// PRO4-9033
		[Description("If this setting identifies a valid path, SonoLab will make a copy of the treatements file to that path at the end of a method.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static string User_LIMSFileCopyPath { get; set; }

		// PRO4-7924
		[Description("When true, the remote API server is started as SonoLab starts, else it's not.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool API_IsEnabled { get; set; }
		[Description("Ethernet address at which client applications may automate SonoLab using the SonoLab API.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		public static string API_IPAddress { get; set; }
		[Description("Ethernet port on which client applications may automate SonoLab using the SonoLab API.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[RequiresRestart]
		public static ushort API_Port { get; set; }
		
		// PRO4-10480
		[Description("Controls whether requests for device status received over the SonoLab API are logged. Since clients generate device status requests frequently, this reduces unneeded logging.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool API_LogGetDeviceStatus { get; set; }
		// PRO4-11449
        	[Description("When true, the HTTP API server is started as SonoLab starts, else it's not.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool HttpApi_IsEnabled { get; set; }
		[Description("Ethernet address for the HTTP API.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		public static string HttpApi_IPAddress { get; set; }
		[Description("Ethernet port for the HTTP API.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[RequiresRestart]
		public static ushort HttpApi_Port { get; set; }

		// PRO4-7893
		[Description("When false, SonoLab will not try to talk to the built-in RFID reader. It can run methods that don't require RFID scanning, or use the handheld, but will fail methods that require the built-in RFID.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool RFID_Supported { get; set; }

		// PRO4-7893
		[Description("This setting controls whether the software tries to use serial I/O (via the USR-VCOM driver) or network I/O (via the connection to the EBox switch) to talk to the BitConverter device (and therefore the built-in RFID scanner).")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool IsRFIDCommSerial { get; set; }

		[Description("IP Address used to communicate with the built-in RFID (via the BitConverter), when RFID communication is not serial. Use ClusterManager to reconfigure instrument board addresses.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[Editable(false)]
		public static string RFID_IP_Address { get; set; }

		[Description("IP Port used to communicate with the built-in RFID (via the BitConverter), when RFID communication is not serial.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[RequiresRestart]
		public static int RFID_IP_Port { get; set; }

		[Description("Serial port initially tried, when attempting to establish communication with the built-in RFID, when RFID communication is serial.")]
		[DisplayableByDefault]
		[MeaningfulDefault(false)]
		[RequiresRestart]
		public static string RFID_Serial_Port { get; set; }

		// PRO4-8948
		[Description("If true, SonoLab performs an extra RFID scan  after moving to the first sample position, to confirm that the RFID system is not being bypassed.")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		public static bool RFID_CheckForBypass { get; set; }

		[Description("The RFID emulator returns this part number in the simulated RFID scan result.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static string RFID_EmulatedConsumablePartNumber { get; set; }

		[Description("The RFID emulator will generate this many pseudo-random, unique tag IDs. If more reads are performed than this value, a previously-generated ID will be re-used.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		// PRO4-8107
		public static int RFID_NumberOfEmulatedTags { get; set; }

		// PRO4-9043
		[Description("The default behavior during an RFID scan is to try up to 3 reads. If they all fail, reset the RFID controller and try up to 3 reads again. The reset and second 3x reads can be prevented with this setting.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool RFID_IssueResetAfterFailedReads { get; set; }

		// PRO4-11196
		[Description("Determines how long, in milliseconds, SonoLab will wait for a response when testing a port for a connected handheld.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart(false)]
		public static int HandheldRFID_PortTestTimeout { get; set; }

		[Description("Determines the minimum length of a new user name SonoLab will accept.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int UserManagement_MinimumUsernameLength { get; set; }
		[Description("Determines the maximum length of a new user name SonoLab will accept.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int UserManagement_MaximumUsernameLength { get; set; }
		[Description("Defines the set of non-alphanumeric characters SonoLab will accept in a new user name.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static string UserManagement_ValidUsernameSymbols { get; set; }
		[Description("Determines the minimum length of a user password SonoLab will accept.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int UserManagement_MinimumPasswordLength { get; set; }
		[Description("Determines the maximum length of a user password SonoLab will accept.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int UserManagement_MaximumPasswordLength { get; set; }
		[Description("Defines the set of non-alphanumeric characters SonoLab will accept in a password.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static string UserManagement_ValidPasswordSymbols { get; set; }

		[Description("SonoLab will allow up to this many users to share the same password.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int UserManagement_NumberOfPasswordsThatCantBeReused { get; set; }

		[Description("Determines whether SonoLab will perform a database transaction each time it reads a value, or whether it will return cached values from the same read. This will only produce different results if another program is being used to communicate with the database at the same time as SonoLab.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Database_UseCache { get; set; }

		[Description("If specified, it is used as a path to a SQLite database file instead of the standard path, both during startup and during subequent database operations.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static string Database_OverrideFilePath { get; set; }

		[Description("Controls whether parameters are collected automatically at startup or for methods.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool ParamsDatabase_Collect230Parameters { get; set; }

	    [Description("Determines whether downholder UI is visible and if API calls to downholder functionality will run.")]
        [DisplayableByDefault]
        [MeaningfulDefault]
        public static bool Downholder_IsSupported { get; set; }

        // PRO4-8097
		[Description("Specifies whether the preventative maintenance reminders will be shown to the user.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Service_ShowPMReminders { get; set; }

		// PRO4-8097
		[Description("Specifies the default time between preventative maintenance visits.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static TimeSpan Service_TimeBetweenPMs { get; set; }

		// PRO4-8097
		[Description("Specifies the number of weeks before preventative maintenance reminders start appearing.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Service_NumberOfWeeksBeforeFirstPMReminder { get; set; }

		// PRO4-8097
		[Description("Specifies the maximum number of preventative maintenace reminders to display.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Service_NumberOfWeeklyPMReminders { get; set; }

		// PRO4-10639
		[Description("If true, and if SonoLab is installed to launch when Windows starts, then prevent launching on startup.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Startup_SuppressLaunchOnStartup { get; set; }

		// PRO4-9158
		[Description("If true then the user is asked to confirm that SonoLab should exit with water in the bath.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Exiting_ConfirmExitWithoutDraining { get; set; }

		[Description("Defines the level at which logging occurs in the main SonoLab log.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static LoggingLevel Logging_MainLogMinLevel { get; set; }

		[Description("If true, additional logging occurs while running a method, to help capture on what steps time is being spent.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Logging_LogTimingData { get; set; }

		[Description("Indicates whether use of a barcode scanner is supported. If true, SonoLab will expect bar codes to be scanned before running a method.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Barcoding_IsSupported { get; set; }

		[Description("Determines if SonoLab checks if consumables have expired.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Consumable_IsExpirationPeriodSupported { get; set; }
		[Description("Determines how long after a consumable's build date SonoLab will consider it usable.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static TimeSpan Consumable_ExpirationPeriod { get; set; }

		[Description("Indicates whether a separate connection is used for each API request.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Scripting_API_MultipleRequestsPerConnection { get; set; }

		[Description("Contains a list of hard-coded method templates for the current instrument type (which may be empty).")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		public static List<string> Method_DefaultTemplates { get; set; }

		[Description("When SonoLab displays a dialog directing users to request support from an email address, this address is used.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(true)]
		public static string Taldarix_SupportEmailAddress { get; set; }
		[Description("When true, SonoLab is run as the Manfield standalone program.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[Editable(false)]
		public static bool Taldarix_ManField_Standalone { get; set; }

		
		[Description("Determines whether SonoLab will emulate the acoustics controller (unless overridden by the User_Emulation setting).")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_EmulateAcousticController { get; set; }
		[Description("Determines whether SonoLab will emulate the motion controller (unless overridden by the User_Emulation setting).")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_EmulateMotionController { get; set; }
		[Description("Determines whether SonoLab will emulate the built-in RFID (unless overridden by the User_Emulation setting).")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_EmulateRFIDComm { get; set; }


		[Description("Determines whether SonoLab will emulate always show the Method tab at start-up. (Manfield standalone normally does not.)")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_AlwaysShowMethod { get; set; }
		[Description("Determines whether SonoLab will emulate always show the Manfield tab at start-up. (Elevated login is normally required.)")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_AlwaysShowManField { get; set; }
		[Description("Determines whether SonoLab will emulate always show the Engineering tab at start-up. (Elevated login is normally required.)")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_AlwaysShowEngineering { get; set; }
		[Description("Determines whether SonoLab will emulate the handheld RFID (unless overridden by the User_Emulation setting).")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_EmulateHandheldRFID { get; set; }
		[Description("If true, degassing never occurs. Used by SQA when testing software where degassing is unimportant.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_AlwaysOverride_Degas { get; set; }
		[Description("If true, the water temperature is not changed for a method. Used by SQA when testing software where temperature is unimportant.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_AlwaysOverride_Temp { get; set; }
		[Description("If true, then water level will not be adjusted when running a method.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Taldarix_Method_Override_WaterLevel { get; set; }
		[Description("If true, no movements take place when running a method. Used internally on test fixtures that do not have a motion system hooked up.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Taldarix_Method_Suppress_Motion { get; set; }
		[Description("If false, SonoLab never tries to fill or drain.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Taldarix_Water_AdjustWaterLevel { get; set; }
		[Description("SonoLab will normally not allow a method to run if the chiller is not connected. This setting can be used to override that behavior.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Taldarix_OverrideChillerConnection { get; set; }


		[Description("This setting will override reading the TemperatureControlFault from the instrument and set it to always be false.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Taldarix_OverrideTemperatureFault { get; set; }
		
		[Description("ML230 normally auto-hides the TaskBar when SonoLab starts, but this behavior can be suppressed by setting this to false.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_AutoHideTaskbar { get; set; }

		[Description("Prevents the splash screen from showing during startup. Useful when running with the debugger.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_ShowSplashScreen { get; set; }

		[Description("When true, at SonoLab startup, the value of each setting in the InstrumentConfiguration, including the Taldarix_ ones intended for internal use, are output at the INFO level to the log file.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_LogConfiguration { get; set; }

		[Description("When true, at SonoLab startup, the values of all XML parameter data are written to the log.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_LogParameters { get; set; }
		
		[Description("When true on 230 instruments, SET messages and replies are logged.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Taldarix_DebugInstrumentSetCommands { get; set; }
		[Description("When true on 230 instruments, GET messages and replies are logged.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Taldarix_DebugInstrumentGetCommands { get; set; }
		[Description("When true on 230 instruments, messages and events received from the firmware are logged.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Taldarix_DebugInstrumentParamUpdates { get; set; }
		
		[Description("Determines if at startup,  SonoLab automatically restores the board settings of the connected instrument to the ones saved in the backup file.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_RestoreBoardSettings { get; set; }
		
		// PRO4-8643
		[Description("The number of digits to which a stored board setting and the corresponding value read from the instrument are compared. Defaults to 5, meaning that values that are identical when rounded to 5 decimal digits are considered the same.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Taldarix_AcousticCalibrationSignificantDigits { get; set; }

		private static bool _taldarix_ConsumableUsageLimit_Enabled = true;

	    /// <summary>
	    /// Controls whether the number of allowed uses of the current consumable will limited.
	    /// </summary>
	    /// <remarks>
	    /// By using this accessor method we can pub/sub the changing of the setting.
	    /// </remarks>
	    [Description("When true, SonoLab will limit the number of times that a consumable can be used to run a method.")]
	    [DisplayableByDefault(false)]
	    [MeaningfulDefault]
	    public static bool Taldarix_ConsumableUsageLimit_Enabled
	    {
		    get => _taldarix_ConsumableUsageLimit_Enabled;
		    set
		    {
			    var changed = _taldarix_ConsumableUsageLimit_Enabled != value;
			    _taldarix_ConsumableUsageLimit_Enabled = value;
			    if (changed)
                { 
                    // PRO4-8468
                    UnityContainerSingleton.Instance.Resolve<IEventAggregator>().GetEvent<Events.ConsumableUsageLimitsEnabledChanged>().Publish(_taldarix_ConsumableUsageLimit_Enabled);
                }
			}
        }

	    private static bool _consumableUsageLimitEnabled_InitialValue = true;
	    /// <summary>
	    /// The initial value Taldarix_ConsumableUsageLimit_Enabled is assigned to during NotifyConfigFilesLoaded.
	    /// </summary>
	    /// <remarks>
	    /// Because we have a publish mechanism in place for Taldarix_ConsumableUsageLimits_Enabled we need
	    /// a way to allow client code to react to when these settings are read at startup.
	    /// </remarks>
	    public static bool Taldarix_ConsumableUsageLimit_Enabled_InitialValue
	    {
		    get => _consumableUsageLimitEnabled_InitialValue;
		    private set => _consumableUsageLimitEnabled_InitialValue = value;
	    }

		// PRO4-8468
		[Description("The maximum number of usage records to store.")]
        [DisplayableByDefault(false)]
        [MeaningfulDefault]
        public static int Taldarix_ConsumableUsageLimit_MaxNumberOfRecords { get; set; }

		// PRO4-8711
		[Description("Controls the display of the instrument status current substate in the SonoLab UI. Used by SQA to track SonoLab's current state.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_DisplaySubStates { get; set; }

	    // PRO4-8476
		[Description("When true and running in emulation, SonoLab starts up with emulated instrument homed.")]
        [DisplayableByDefault]
        [MeaningfulDefault]
        [RequiresRestart]
        public static bool Taldarix_EmulationStartupHomed { get; set; }

		// PRO4-8255
		[Description("This is the average amount of additonal time (in seconds) it takes to complete a move action beyond the calculated time. Used to fine-tine the method runtime display.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Taldarix_MotionOverhead { get; set; }

		// PRO4-8255
		[Description("This is the average amount of additonal time (in seconds) it takes for a scan that is the first motion step to complete beyond the calculated time. Used to fine-tine the method run time display.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static double Taldarix_ScanOverhead { get; set; }

		[Description("When Taldarix_QuickShutdown is true, SonoLab will shutdown right away, bypassing normal checks and prompts to the user.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Taldarix_QuickShutdown { get; set; }

		// PRO4-8606
		[Description("The first n attempts to scan will fail, even if a tag was read. This setting is used by SQA to simulate failure scenarios. Changes to this setting will not take effect until the next SonoLab session.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Taldarix_RFID_EmulatedScanFailures { get; set; }

		// PRO4-8606
		[Description("The first n reads of RFID controller info will behave as if all-zeros were read in the serial number field (which initiates a reset and retry). This setting is used by SQA to simulate failure scenarios.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Taldarix_RFID_EmulatedBadSerialNumbers { get; set; }

		// PRO4-8606
		[Description("SonoLab expects each scan to yield unique data. If duplicate scan data is read, SonoLab fails IP validation. This setting can be used by SQA to override this behavior, when only a limited number of tags are available.")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		public static bool Taldarix_AcceptDuplicateScansFromHandheld { get; set; }

		[Description("This setting defines a delay (in ms) after the handheld completes a scan and sounds the beeper. This gives the user time to move the tag away from the scanner, and helps avoid double-scanning.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Taldarix_DelayBetweenHandheldScans { get; set; }
		[Description("When running in emulation, this setting defines a delay (in ms) after the handheld completes a scan and sounds the beeper. A second setting is used, to avoid the longer delay required when scanning real tags.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static int Taldarix_DelayBetweenEmulatedHandheldScans { get; set; }

		// PRO4-10111
		[Description("When true SonoLab will use a test version of the InstrumentStatus class that will allow testing the 'dither completion timeout' error code")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		public static bool Taldarix_TestDitherCompletionTimeout { get; set; }

		// PRO4-9510
		[Description("When larger or equal to a value of 0, SonoLab will emulate a bad water sensor that does not change its value, starting from the assigned value.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static float Taldarix_EmulateBadWaterSensorAboveLevel { get; set; }


		[Description("Returns the folder where the cluster manager can find the SonoLab 10.0 exe (for R230). In general, this will be under \\ProgramFiles(x86)\\Taldarix, but can be overidden for debugging.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static string Taldarix_SonoLab10_0_ExePath { get; set; }
		[Description("Returns the folder where the cluster manager can find the SonoLab 10.1 exe (for ML30). In general, this will be under \\ProgramFiles(x86)\\Taldarix, but can be overidden for debugging.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static string Taldarix_SonoLab10_1_ExePath { get; set; }
		[Description("When true, allows Cluster Manager to use ML230 instruments in an instrument cluster.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static bool Taldarix_IncludeML230InCluster { get; set; }
		[Description("When true, displays the test tab in Cluster Manager.")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault(false)]
		public static bool Taldarix_ShowClusterTestTab { get; set; }
		// PRO4-10863
		[Description("When true, makes a button visible on ManField Motion tab that allows SQA to force a local reconnect to the motion controller.")]
		[DisplayableByDefault(false)]
		[MeaningfulDefault]
		[RequiresRestart]
		public static bool Taldarix_AllowForceLocalReconnect { get; set; }

		
		
		[Description("A list of 220 board parameter ids to collect when diagnostics zip file is created.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		public static List<string> Diagnostics_220_BoardParametersToCollect { get; set; }

		[Description("This setting is a convenience for SQA, who can emulated a failure to copy the exported data file by setting this number to non-zero.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Taldarix_DiagnosticData_EmulateNotEnoughRoom { get; set; }
		[Description("This setting is a convenience for SQA, who can emulated a failure to copy the exported data file by setting this number to non-zero.")]
		[DisplayableByDefault]
		[MeaningfulDefault]
		[RequiresRestart]
		public static int Taldarix_DiagnosticData_EmulateFileCopyFailure { get; set; }

		/// <summary>
		/// Sets a default value for all settings in the Taldarix_*, Instrument_*, and Motion_* groups.
		/// </summary>
		/// <remarks>
		/// Default values must be set before the FileBasedConfigValues startup has a chance to overwrite them.
		/// </remarks>
		public static void SetDefaultValues()
		{
			Version_SpecialInfo = String.Empty;
			Application_Beep = true;

			Cluster_MaxNumberOfInstruments = 4;

            Instrument = InstrumentType.None;
			
			Instrument_MinFirmwareVersion = "-1";

			IPValidationRequirementApproach = IPValidationRequirementApproach.Holder;
			MethodCreationAndEditingSupported = true;
			HasMultipleColumns = true;
			Instrument_FixedTransducer = true;
			Instrument_HasEmbeddedComputer = false;
			Instrument_MaxRfWatchdogErrors = 3;
			Instrument_MaxOtherRfErrors = 5;
			Instrument_RfErrorTolerancePeriodInMilliseconds = 60000;
			Instrument_TankWidthInMm = 0;
			Instrument_TankLengthInMm = 0;

			EmulatedInstrument = InstrumentType.None;
			EmulatedInstrumentSN = "";
			EmulatedUndefinedInstrument = false;
			Instrument_AllowAlphaNumericSN = false;
			EmulatedAcousticEfficiency = 1.0f;

			Water_LevelMax = 0;
			Water_LevelMin = 0;
			Water_EmulatedStartLevel = 0;
			Water_TemperatureMax = 0;
			Water_TemperatureMin = 0;
			Water_DefaultTemperatureSetpoint = 20.0f;
			Water_PurgeDegasLineSeconds = 10;
            Water_PurgeDegasLinePumpSpeed = 20;
            Water_SetRunWaterLevel_Delay = 5000;
			Water_SetLoadWaterLevel_Delay = 2000;
			Water_DegasTimePerMillimeterAdded = 60000;
			Water_MaxNoDegasLevelChange = 5;
			Water_MaxTimeForDegasTimerOffBeforeReset = 10000;
			Water_TemperatureOffset = 0;
			Water_MinimumTemperatureChangeRate = 0.10000000149011612;
			Water_FirstTemperatureCheckInterval = 240;
            Water_SubsequentTemperatureCheckInterval = 240;
            Water_WaitForLevelTimeout = 300;
			Water_WaitForCirculationTimeout = 120;
			Water_CheckIfLevelChangingTimeout = 0;
			Water_WaitAfterFillFromEmpty = 0;
			Water_ChillerClearAlarmsTime = 10000.0;
			Water_WaitForCirculationPumpToTurnOnTimeout = 4000;
			Water_InitialUVDutyCycle = -1.0f;
			Water_WaitAfterFill = 0;
			Water_RunLevelOffset = 0;
			Water_LevelTolerance = 0.5f;
			Water_TimeBetweenCheckWaterLevelSampling_sec = 15;
			Water_MinimumWaterLevelFineTuneInMm = 0;
			Water_PromptToDrainWhenExiting = true;
			Water_DrainIfWaterLevelTooLow = false;
			Water_ManualFillEmulated = false;
			Water_ManualFillSettleTime = 5000;
			Water_IgnoreWaterLevelReadingsDuringAFA = true;
			Water_PressureLowLimit = 0;

			Motion_NumberOfAxes = 0;
			Motion_FirstAxisName = "X";
			Motion_SecondAxisName = "Y";
			Motion_ThirdAxisName = "Z";
			Motion_FourthAxisName = "Z'";

			Motion_MicrostepsPerMM = new List<double>();
			Motion_MicrostepsPerRev = new List<double>();
			Motion_AxisRadii = new List<double>();
			Motion_MicrostepsPerEncoderCounts = new List<double>();
			Motion_ForwardLimits = new List<double>();
			Motion_ReverseLimits = new List<double>();
			Motion_AxisRanges = new List<double>();
			Motion_MotorTypes = new List<double>();
			Motion_EncoderOrientations = new List<double>();
			Motion_StageOrientations = new List<double>();
			Motion_AxisGains = new List<double>();
			Motion_AxisCurrents = new List<double>();
			Motion_EncoderTestSpeeds = new List<double>();
			Motion_EncoderTestDistances = new List<double>();
			Motion_MovementSpeeds = new List<double>();
			Motion_Accelerations = new List<double>();
			Motion_HomeSlowSpeed = new List<double>();
			Motion_HomeSlowestSpeed = new List<double>();
			Motion_HomeAccelerations = new List<double>();
			Motion_Decelerations = new List<double>();
			Motion_EncoderInstalled = new List<double>();
			Motion_MoveCAxisDownBeforeHome = false;
			Motion_LoadPosition = null;
			Motion_ServicePosition = null;
			Motion_OverrideRFIDScanPosition = null;
			Motion_OverrideForwardLimits = null;
			Motion_OverrideReverseLimits = null;
			Motion_RFIDScanPosition = null;
			Motion_RFIDScanRetryPositions = new List<Coordinate>();
			Motion_RFIDBackoffPosition = null;
			Motion_CenterPosition = null;
			Motion_CenterPositionOnAcousticsBoard = false;
			Motion_XAxis = 0;
			Motion_YAxis = 1;
			Motion_ZAxis = 2;
			Method_ScanOffset = 0.0f;
			Motion_ThreeAxisMove = false;
			Motion_HomeRoutineName = "#HOME";
			Motion_LastMotionControllerPort = "";
			Motion_PromptToEmptySampleHolderBeforeHoming = true;
			Motion_MoveAroundRFIDReader = true;
			Motion_MoveToLoadAfterHoming = false;
			Motion_MaxGReadSpins = 2;
			Motion_EmulatedRFIDScanPosition = null;
			Motion_UseGcapsService = false;
		    Motion_BlockPorts = true;
            AcousticPort = String.Empty;
			Instrument_IsTouchScreen = false;
			Instrument_Cover = CoverType.Unknown;
			Instrument_LightCurtainSupported = false;
			Instrument_CloseCoverWhileRunningMethod = true;
			Motion_CoverAxis = -1;
			Motion_TransducerAxis = -1;
			Instrument_CoverOpenValue = double.MinValue;
			Instrument_InitialCoverOpenCoord = double.MinValue;
			Instrument_InitialCoverCloseCoord = double.MinValue;
			Instrument_AlwaysHomeOnStartup = true;
			Instrument_ShowHomeOnStartupDialog = true;
			Instrument_ServicePositionSupported = true;
			Instrument_ConnectionType = ConnectionType.Unknown;
			Instrument_IsOnDeckSystem = false;
			Instrument_UVLightSupported = false;
			Instrument_SupportedInstrumentFamilies = "";
			Instrument_PromptToMoveToServiceWhenExiting = false;
			Instrument_ScanUsesMotionForTiming = false;
			Instrument_SupportedPlateSizes = null;
			Instrument_AllowCustomPlateSizes = true;
			Instrument_PlateDefinitionRequiresValidSignature = true;
			Instrument_HandlesHighWaterPressure = false;
			Instrument_HandlesLowWaterPressure = false;
			Instrument_MonitorsRTDErrors = false;
			Instrument_AccousticStatusTimerInterval = 500;
			Instrument_MotionStatusTimerInterval = 100;
			Instrument_ReconnectTimerInterval = 1000 * 10; // 10 seconds.
			Instrument_WaterMonitorTimerInterval = 1000 * 120; // 2 minutes.
			History_IsEnabled = true;
			History_WarnAboutHistoryFolderDiskUsage = true;
			History_WarnIfBelowMinimumDiskSpaceInGB = 20;
			History_SampleInterval = 700;
			PeriodicTaskRunner_IsEnabled = true;
			PeriodicTaskRunner_Period = 60000;
			Water_AutoFillIsSupported = false;
			Schedule_IsSupported = true;
			Water_PeriodicFillDefaultIsEnabled = false;
			Water_PeriodicFillShowOffMessage = false;
			Water_PeriodicFillDefaultInterval = new TimeSpan(0, 15, 0); // 15 minutes.
			Water_PeriodicFillRestorePosition = true;
			PeriodicFill_SkipIfScriptIsRunning = true;
			Schedule_WaterLevelWaitTime = new TimeSpan(0, 10, 0); // 10 minutes.
			Schedule_DegasWaitTime = new TimeSpan(0, 20, 0); // 20 minutes.
			Schedule_TemperatureWaitTime = new TimeSpan(0, 20, 0); // 20 minutes.
			Schedule_MoveToServiceUponOff = false;
			Schedule_HomeUponReady = true;
			Schedule_SkipIfScriptIsRunning = true;

			Method_InitialTemperatureTolerance = 1.0f;
			Method_ResumeTempDelta = 0.5f;
			Method_PIP_Max_Override = 0;
			Method_AIP_Max_Override = 0;
			Method_ADitherSupported = true;
			Method_BDitherSupported = true;
			Method_CDitherSupported = true;
			Method_ScanStepSupported = false;
			Method_ScanReturnSpeed = 20.0;
			Method_ConsumableBasedMethodSelectionSupported = true;
			Method_DefaultConsumableBasedMethodSelection = false;
			Method_UV_Light_Off_During_Run = false;
			Method_MaxSecondsDitheringAtPosition = 3600;
			Method_RFIDScanTimeEstimate = 0;
			Method_MoveToStartTimeEstimate = 0;
			Method_MaxAIPFactor = 1.50f;
			Method_MinAIPFactor = 0.50f;
			Method_PauseMethodIfPowerOutOfRange = true;
            Method_MaxNumberOfHighAIPReadings = 9;
			Method_MaxNumberOfLowAIPReadings = 9;
			Method_TreatmentStartupTime = 4.00;

			UI_KeepActiveStepInView = true;
			UI_ShowEmulationModeText = true;
			UI_MaximizeWindowOnStartup = false;
			UI_ConfirmAbortWithDialog = true;
			UI_PowerDisplayOptionSupported = false;

			User_EmulationMode = false;
			User_LIMSFileCopyPath = null;
			API_IsEnabled = true;
			API_IPAddress = null;
			API_Port = 8100;
			API_LogGetDeviceStatus = false;
		    HttpApi_IsEnabled = false;
		    HttpApi_IPAddress = "127.0.0.1";
		    HttpApi_Port = 50567;
			Acoustic_IP_Address = "127.0.0.1";
            Acoustic_Port = 80;
            Motion_IP_Address = "127.0.0.1";
			Reconnect_Max_WaitTime = 300000;

			RFID_Supported = true;
			IsRFIDCommSerial = false;
			RFID_IP_Address = "192.168.0.7";
			RFID_IP_Port = 29;
			RFID_Serial_Port = String.Empty;
			RFID_CheckForBypass = true;
			RFID_EmulatedConsumablePartNumber = "EMULAT";
			RFID_NumberOfEmulatedTags = 1;
			RFID_IssueResetAfterFailedReads = true;

			HandheldRFID_PortTestTimeout = 10000;
			UserManagement_MinimumUsernameLength = 3;
			UserManagement_MaximumUsernameLength = 20;
			UserManagement_MinimumPasswordLength = 5;
			UserManagement_MaximumPasswordLength = 64;
			UserManagement_NumberOfPasswordsThatCantBeReused = 4;
			UserManagement_ValidUsernameSymbols = "_-., ()<>[];:'\"!?@#$%^&*/";
			UserManagement_ValidPasswordSymbols = UserManagement_ValidUsernameSymbols;
			Database_UseCache = true;
			Database_OverrideFilePath = null;
			ParamsDatabase_Collect230Parameters = true;

			Taldarix_SupportEmailAddress = "techsupport@instrument-vendor.example";
			Taldarix_ManField_Standalone = false;
			Taldarix_Water_AdjustWaterLevel = true;
			Taldarix_EmulateAcousticController = false;
			Taldarix_EmulateMotionController = false;
			Taldarix_EmulateRFIDComm = false;
			Taldarix_AlwaysOverride_Degas = false;
			Taldarix_AlwaysOverride_Temp = false;
			Taldarix_Method_Override_WaterLevel = false;
			Taldarix_Method_Suppress_Motion = false;
			Taldarix_AlwaysShowMethod = false;
			Taldarix_AlwaysShowManField = false;
			Taldarix_AlwaysShowEngineering = false;
			Taldarix_OverrideChillerConnection = false;
			Taldarix_AutoHideTaskbar = false;
			Taldarix_ShowSplashScreen = true;
			Taldarix_LogConfiguration = false;
			Taldarix_DebugInstrumentSetCommands = false;
			Taldarix_DebugInstrumentGetCommands = false;
			Taldarix_DebugInstrumentParamUpdates = false;
			Taldarix_RestoreBoardSettings = false;
			Taldarix_AcousticCalibrationSignificantDigits = 5;
			Taldarix_ConsumableUsageLimit_Enabled = true;
			Taldarix_ConsumableUsageLimit_MaxNumberOfRecords = 12000;
			Taldarix_DisplaySubStates = false;
			Taldarix_RFID_EmulatedScanFailures = 0;
			Taldarix_RFID_EmulatedBadSerialNumbers = 0;
			Taldarix_EmulationStartupHomed = false;
			Taldarix_MotionOverhead = 0.0;
			Taldarix_ScanOverhead = 0.0;
			Taldarix_AcceptDuplicateScansFromHandheld = false;
			Taldarix_EmulateHandheldRFID = false;
			Taldarix_QuickShutdown = false;
			Taldarix_DelayBetweenEmulatedHandheldScans = 2500;
			Taldarix_DelayBetweenHandheldScans = 1000;
			Taldarix_DiagnosticData_EmulateNotEnoughRoom = 0;
			Taldarix_DiagnosticData_EmulateFileCopyFailure = 0;
			Taldarix_EmulateBadWaterSensorAboveLevel = -1f;
			Taldarix_TestDitherCompletionTimeout = false;

			var programFilePath = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
			Taldarix_SonoLab10_0_ExePath = programFilePath + @"\Taldarix\SonoLab 10.0\SonoLab_10_0.exe";
			Taldarix_SonoLab10_1_ExePath = programFilePath + @"\Taldarix\SonoLab 10.1\SonoLab_10_1.exe";
			Taldarix_IncludeML230InCluster = false;
			Taldarix_ShowClusterTestTab = false;
			Taldarix_AllowForceLocalReconnect = false;

			Diagnostics_220_BoardParametersToCollect = new List<string> { "IA", "IE", "GA", "RW", "SWC", "SWD", "SWI", "LS", "TCQ", "TCK", "RB", "TCS", "GS", "GR", "BSrd" };

			Startup_SuppressLaunchOnStartup = false;
			Exiting_ConfirmExitWithoutDraining = false;
			Logging_MainLogMinLevel = LoggingLevel.Info;
			Logging_LogTimingData = false;
			Barcoding_IsSupported = false;
			Consumable_IsExpirationPeriodSupported = false;
			Consumable_ExpirationPeriod = new TimeSpan(732, 0, 0, 0, 0);
			Scripting_API_MultipleRequestsPerConnection = false;
			Method_DefaultTemplates = new List<string>();
			Downholder_IsSupported = true;
			Service_ShowPMReminders = false;
			Service_TimeBetweenPMs = new TimeSpan(366, 0, 0, 0);
			Service_NumberOfWeeksBeforeFirstPMReminder = 4;
			Service_NumberOfWeeklyPMReminders = 3;
		}
	}
}
