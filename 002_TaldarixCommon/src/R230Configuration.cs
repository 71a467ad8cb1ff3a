/*
 * Applies the R230 instrument profile by writing fixed values into the static
 * InstrumentConfiguration settings, after PlateConfiguration has first applied its own overrides.
 * The one method runs top to bottom with no branches, so each call writes the same values. These
 * cover identity and firmware checks, water handling, cover and motion geometry, the per-axis
 * motor tables, schedule waits, network endpoints and a list of default method templates. All of
 * it is shared static state, so code that runs after this call reads these values, and calling it
 * again rewrites them. A few settings read values set earlier in the same method, so the order of
 * the assignments matters.
 */
using System.Collections.Generic;
using System;
using Taldarix.Common.Interfaces;


namespace Taldarix.Common
{
    /// <summary>
    /// Has no state of its own: every value it sets goes into InstrumentConfiguration, apart from
    /// whatever PlateConfiguration.SetInstrumentOverrides writes on its own.
    /// </summary>
    public static class R230Configuration
    {
        /// <summary>
        /// Overrides the default values defined in initial lines of InstrumentConfiguration class.
        /// </summary>
        public static void SetInstrumentOverrides()
        {
            // Runs before any R230 value is written. If this call sets any of the same properties,
            // the later assignments in this method overwrite them and win.
            PlateConfiguration.SetInstrumentOverrides();

            InstrumentConfiguration.Instrument = InstrumentType.R230; //Specifies which type of instrument the software should be initialized for
            InstrumentConfiguration.Instrument_MinFirmwareVersion = "9761"; //Specifies the minimum firmware version required to use this software

            //Specifies which method the instrument uses to determine version compatibility
            InstrumentConfiguration.IPValidationRequirementApproach = IPValidationRequirementApproach.PartNumberList;

            InstrumentConfiguration.MethodCreationAndEditingSupported = true; //Specifies if the software supports creating/editing methods
            InstrumentConfiguration.HasMultipleColumns = true; //Specifies if the instrument has multiple columns

            // The families are kept as one comma-separated string rather than a list; the first
            // name matches the InstrumentType used for Instrument and EmulatedInstrument.
            InstrumentConfiguration.Instrument_SupportedInstrumentFamilies = "R230,UNKNOWN230";

            // Scan steps are enabled here; the Multiple Scans template added at the end of this
            // method is built around a ScanStep.
            InstrumentConfiguration.Method_ScanStepSupported = true;
            // Emulation uses the same instrument type as Instrument, so real and emulated sessions
            // are set up for the same model.
            InstrumentConfiguration.EmulatedInstrument = InstrumentType.R230;
            // The emulated start level of 10.0 is a third of the 30 that Water_FillWaterLevel sets
            // as the filled level.
            InstrumentConfiguration.Water_EmulatedStartLevel = 10.0;
            InstrumentConfiguration.Exiting_ConfirmExitWithoutDraining = true; //Specifies if the software should ask the user if they really want to exit prior to draining wherein they have to drain it from the instrument first
            InstrumentConfiguration.Water_FillWaterLevel = 30f; //Specifies at what level the instrument considers the bath "filled"
            InstrumentConfiguration.Water_InitialUVDutyCycle = 1f; //Specifies the duty cycle to be used for UV when starting with a new batch of water
            InstrumentConfiguration.Water_WaitAfterFillFromEmpty = 20; //Specifies how long to wait prior to turning on the pump if the instrument was previously drained
            InstrumentConfiguration.Water_MinimumTemperatureChangeRate = 0.005f;
            InstrumentConfiguration.Water_PressureLowLimit = 1f;

            //Specifies what type of cover the instrument has (drag, fixed, or remote openable)
            InstrumentConfiguration.Instrument_Cover = CoverType.RemoteOpenableCover;
            //Specifies where the software should look for the cover axis when reading encoder counts
            InstrumentConfiguration.Motion_CoverAxis = 3;
            //Specifies where the software should look for the transducer axis when reading encoder counts (-1 = either a transducer isn't installed or the z-axis movement is actually representing it in hardware)
            InstrumentConfiguration.Motion_TransducerAxis = -1;
            //Specifies the coordinate where the instrument cover is open
            InstrumentConfiguration.Instrument_CoverOpenValue = -180.0;
            //Specifies the coordinate where the instrument cover is when it is first turned on (because instrument comes up in a R230-specific service position, this is necessary)
            InstrumentConfiguration.Instrument_InitialCoverOpenCoord = -165.0;
            //Specifies the coordinate where the instrument cover is when it is first turned on (because instrument comes up in a R230-specific service position, this is necessary)
            InstrumentConfiguration.Instrument_InitialCoverCloseCoord = -1.0;

            //Specifies if the instrument gets it wash/water level high enough w/extended inlet hose to touch the low water shut off switch
            InstrumentConfiguration.Instrument_ServicePositionSupported = true;
            //Specifies what kind of connection is made between the instrument and the PC
            InstrumentConfiguration.Instrument_ConnectionType = ConnectionType.Ethernet;
            //Specifies whether the instrument is mounted on our custom sample storage or LCT sample handling system
            InstrumentConfiguration.Instrument_IsOnDeckSystem = true;
            //Name of the hopping profile
            InstrumentConfiguration.Instrument_FrequencyHoppingName = "Hopping";
            // UV light, handling of both high and low water pressure, and RTD error monitoring are
            // all switched on for this instrument.
            InstrumentConfiguration.Instrument_UVLightSupported = true;
            InstrumentConfiguration.Instrument_HandlesHighWaterPressure = true;
            InstrumentConfiguration.Instrument_HandlesLowWaterPressure = true;
            InstrumentConfiguration.Instrument_MonitorsRTDErrors = true;

            InstrumentConfiguration.Method_ScanOffset = 7.5f;

            // The 24 here is the same value as the third component of Motion_WaterAdjust, which is
            // set further down.
            InstrumentConfiguration.Motion_HolderClearOfCoverHeight = 24f;
            // The RFID backoff position set below keeps the second, third and fourth components of
            // this scan position. It differs only in the first component, -77.0 instead of -102.0,
            // which puts it 25.0 higher.
            InstrumentConfiguration.Motion_RFIDScanPosition = new Coordinate(-102.0, -5.25, 20.0, 0.0);

            // Entries are added in a fixed order, and the list keeps that order. Twelve entries
            // come first, each changing only the first component, in sign pairs of 2, 4, 1, 3, 5
            // and 6. Six entries follow, each changing only the second component, in pairs of 2, 1
            // and 3. That makes eighteen coordinates in all, and every one has zero in its last
            // two components.
            List<Coordinate> retryPositions = new List<Coordinate>();
            retryPositions.Add(new Coordinate(2, 0, 0, 0));
            retryPositions.Add(new Coordinate(-2, 0, 0, 0));
            retryPositions.Add(new Coordinate(4, 0, 0, 0));
            retryPositions.Add(new Coordinate(-4, 0, 0, 0));
            retryPositions.Add(new Coordinate(1, 0, 0, 0));
            retryPositions.Add(new Coordinate(-1, 0, 0, 0));
            retryPositions.Add(new Coordinate(3, 0, 0, 0));
            retryPositions.Add(new Coordinate(-3, 0, 0, 0));
            retryPositions.Add(new Coordinate(5, 0, 0, 0));
            retryPositions.Add(new Coordinate(-5, 0, 0, 0));
            retryPositions.Add(new Coordinate(6, 0, 0, 0));
            retryPositions.Add(new Coordinate(-6, 0, 0, 0));
            retryPositions.Add(new Coordinate(0, 2, 0, 0));
            retryPositions.Add(new Coordinate(0, -2, 0, 0));
            retryPositions.Add(new Coordinate(0, 1, 0, 0));
            retryPositions.Add(new Coordinate(0, -1, 0, 0));
            retryPositions.Add(new Coordinate(0, 3, 0, 0));
            retryPositions.Add(new Coordinate(0, -3, 0, 0));

            // Assigned only after all eighteen entries have been added, so the configuration
            // receives the full list in the order built above.
            InstrumentConfiguration.Motion_RFIDScanRetryPositions = retryPositions;
            InstrumentConfiguration.Motion_RFIDBackoffPosition = new Coordinate(-77.0, -5.25, 20.0, 0.0);
            // The load, water-adjust and service positions are built with three components rather
            // than four, so any fourth value comes from the Coordinate constructor. Load and
            // service differ only in the third component, 35.0 against 50.0. The 50.0 stays inside
            // the third axis forward limit of 50.5 set below.
            InstrumentConfiguration.Motion_LoadPosition = new Coordinate(0.0, -5.0, 35.0);
            InstrumentConfiguration.Motion_WaterAdjust = new Coordinate(0, -5, 24);
            // Unlike the other fixed positions, the center position gives an explicit fourth
            // component, 90.0.
            InstrumentConfiguration.Motion_CenterPosition = new Coordinate(-57.5, -4.0, 0.2, 90.0);
            InstrumentConfiguration.Motion_ServicePosition = new Coordinate(0.0, -5.0, 50.0);

            // Each per-axis list in this method has four entries, one for each of the
            // Motion_NumberOfAxes axes. The second and third axes have about twice the microsteps
            // per millimetre of the first and fourth: 5039.37 against 2519.69. Dividing by the 6.4
            // microsteps per encoder count on the next line gives about 393.7 encoder counts per
            // millimetre for the first axis and 787.4 for the second.
            InstrumentConfiguration.Motion_MicrostepsPerMM = new List<double>() { 2519.69, 5039.37, 5039.37, 2519.69 };
            InstrumentConfiguration.Motion_MicrostepsPerEncoderCounts = new List<double>() { 6.4, 6.4, 6.4, 6.4 };
            // Four axes, which matches the length of every per-axis list assigned in this method;
            // a change to this count would need every one of those lists to change with it.
            InstrumentConfiguration.Motion_NumberOfAxes = 4;
            InstrumentConfiguration.Motion_FirstAxisName = "X";
            InstrumentConfiguration.Motion_SecondAxisName = "Y";
            InstrumentConfiguration.Motion_ThirdAxisName = "Z";
            InstrumentConfiguration.Motion_FourthAxisName = "X'";
            // The fourth forward and reverse entries are Int32.MaxValue and Int32.MinValue,
            // widened to double, so these lists put no practical travel bound on the fourth axis.
            // For the first axis the window runs from -118.0 to 0.5, a span of 118.5. For the
            // third axis it runs from -0.5 to 50.5, a span of 51.0.
            InstrumentConfiguration.Motion_ForwardLimits = new List<double>() { 0.5, 0.5, 50.5, Int32.MaxValue };
            InstrumentConfiguration.Motion_ReverseLimits = new List<double>() { -118.0, -10.0, -0.5, Int32.MinValue };
            // The fourth range, 179.0, equals the gap between the initial cover close coordinate
            // of -1.0 and the cover open value of -180.0 set earlier: -1.0 minus -180.0 is 179.0.
            InstrumentConfiguration.Motion_AxisRanges = new List<double>() { 120.0, 15.0, 56.0, 179.0 };

            InstrumentConfiguration.Motion_MotorTypes = new List<double>() { 2.5, 2.5, 2.5, 2 };
            // All four entries are 1. Like the other per-axis tables, this list holds doubles even
            // though the values here are whole numbers.
            InstrumentConfiguration.Motion_EncoderInstalled = new List<double>() { 1, 1, 1, 1 };
            InstrumentConfiguration.Motion_EncoderOrientations = new List<double>() { 12.0, 12.0, 12.0, 6.0 };
            // It is set to 12 to show WTG "encoder counts" = "Pos" in controller window.
            InstrumentConfiguration.Motion_StageOrientations = new List<double>() { -1.0, -1.0, +1.0, -1.0 };
            InstrumentConfiguration.Motion_AxisGains = new List<double>() { 1.0, 1.0, 1.0, 1.0 };
            InstrumentConfiguration.Motion_AxisCurrents = new List<double>() { 1.0, 1.0, 1.0, 1.0 };  // x1
            InstrumentConfiguration.Motion_EncoderTestSpeeds = new List<double>() { 12.7, 12.7, 12.7, 12.7 };
            InstrumentConfiguration.Motion_EncoderTestDistances = new List<double>() { 4, 4, 4, 4 };
            // The first and fourth axes move at 50 and the second and third at half that, 25. The
            // first three axes use 200 for both acceleration and deceleration. The fourth axis
            // accelerates at only 50 but decelerates at 200.
            InstrumentConfiguration.Motion_MovementSpeeds = new List<double>() { 50, 25, 25, 50 };
            InstrumentConfiguration.Motion_Accelerations = new List<double>() { 200, 200, 200, 50 };
            InstrumentConfiguration.Motion_Decelerations = new List<double>() { 200, 200, 200, 200 };

            // The pre-homing moves and the path around the RFID reader use the letters A, B and C.
            // These letters are separate from the X, Y, Z and X' axis names set above.
            InstrumentConfiguration.Motion_MoveAAxisRightBeforeHome = true;
            InstrumentConfiguration.Motion_MoveCAxisDownBeforeHome = true;
            InstrumentConfiguration.Motion_MoveAroundRFIDReader = true;
            InstrumentConfiguration.Motion_AAxisResolution = 1;
            InstrumentConfiguration.Motion_BAxisResolution = 2;
            InstrumentConfiguration.Motion_CAxisResolution = 2;

            // The routine names are plain strings, and the leading '#' is part of each name.
            InstrumentConfiguration.Motion_HomeRoutineName = "#HOME";
            InstrumentConfiguration.Motion_DitherRoutineName = "#DITHER";
            // On every axis the slow homing speed of 10 is twenty times the slowest speed of 0.5.
            InstrumentConfiguration.Motion_HomeSlowSpeed = new List<double>() { 10, 10, 10, 10 };
            InstrumentConfiguration.Motion_HomeSlowestSpeed = new List<double>() { 0.5, 0.5, 0.5, 0.5 };
            // These two lines read back the accelerations and decelerations assigned above instead
            // of repeating the numbers, so they must stay after those assignments. If they were
            // moved earlier, they would pick up whatever the properties held at that point, for
            // example a value written by PlateConfiguration.
            InstrumentConfiguration.Motion_HomeAccelerations = InstrumentConfiguration.Motion_Accelerations;
            InstrumentConfiguration.Motion_HomeDecelerations = InstrumentConfiguration.Motion_Decelerations;
            InstrumentConfiguration.Motion_ThreeAxisMove = true;

            // Dithering is on for A and B and off for C. The three pulsing templates below all
            // write CDitherRadius as 0.
            InstrumentConfiguration.Method_ADitherSupported = true;
            InstrumentConfiguration.Method_BDitherSupported = true;
            InstrumentConfiguration.Method_CDitherSupported = false;

            InstrumentConfiguration.Method_RFIDScanTimeEstimate = 8000; // 8 s
            InstrumentConfiguration.Method_MoveToStartTimeEstimate = 4500; // 4.5 s

            InstrumentConfiguration.Water_AutoFillIsSupported = true;

            // The TimeSpan arguments are hours, minutes and seconds. That gives ten minutes for
            // the water level wait and twenty minutes each for the degas and temperature waits.
            InstrumentConfiguration.Schedule_WaterLevelWaitTime = new TimeSpan(0, 10, 0);
            InstrumentConfiguration.Schedule_DegasWaitTime = new TimeSpan(0, 20, 0);
            InstrumentConfiguration.Schedule_TemperatureWaitTime = new TimeSpan(0, 20, 0);

            // The acoustic and motion endpoints are fixed network addresses, in line with the
            // Ethernet connection type chosen earlier. Of the two, only the acoustic endpoint is
            // given a port here.
            InstrumentConfiguration.Acoustic_IP_Address = "192.168.0.22";
            InstrumentConfiguration.Acoustic_Port = 2222;
            InstrumentConfiguration.Motion_IP_Address = "192.168.0.5";

            // The RFID link is marked as not serial, and the next two lines give it a network
            // address and port instead.
            InstrumentConfiguration.IsRFIDCommSerial = false;
            InstrumentConfiguration.RFID_IP_Address = "192.168.0.7";
            InstrumentConfiguration.RFID_IP_Port = 29;
            InstrumentConfiguration.RFID_EmulatedConsumablePartNumber = "520291";

            // Motion and scan use the same overhead factor, 1.7.
            InstrumentConfiguration.Taldarix_MotionOverhead = 1.7;  // Motion Jitter: this number is an educational guess, but not alot of data backing
            InstrumentConfiguration.Taldarix_ScanOverhead = 1.7;  // Scan Jitter: this number is an educational guess, but not alot of data backing

            //Templates for default methods that should always exist on the instrument
            //NOTE: everytime one of the following default methods changes, it will also break the signature unless the signature gets recreated
            InstrumentConfiguration.Method_DefaultTemplates = new List<string>();
            // This is the first of four templates. Each is a complete XML method document held in
            // one escaped string, with \r\n line breaks and its own Signature element, and the
            // list keeps them in the order they are added. This one, Multiple Scans, is a
            // RepeatStep around a single ScanStep that runs from A1 to A12 in the Forward
            // direction. It has no CDitherRadius element.
            InstrumentConfiguration.Method_DefaultTemplates.Add("<?xml version=\"1.0\" encoding =\"utf-8\" ?>\r\n<Method xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <Name>Multiple Scans</Name>\r\n  <Version>1</Version>\r\n  <IsTaldarix>false</IsTaldarix>\r\n  <Instrument>R230</Instrument>\r\n  <CreationNotes>Multiple scan steps</CreationNotes>\r\n  <RunDegas>true</RunDegas>\r\n  <TempSetpoint>20</TempSetpoint>\r\n  <TempOffset xsi:nil=\"true\" />\r\n  <MinRunningTemp>17</MinRunningTemp>\r\n  <MinTempResumeValue>17.5</MinTempResumeValue>\r\n  <MaxRunningTemp>23</MaxRunningTemp>\r\n  <MaxTempResumeValue>22.5</MaxTempResumeValue>\r\n  <CreatedBy />\r\n  <CreatedOn>2022-04-18T15:19:52.0827474-04:00</CreatedOn>\r\n  <LastEditedOn>2022-04-18T15:19:52.0827474-04:00</LastEditedOn>\r\n  <LastEditedBy />\r\n  <Locked>false</Locked>\r\n  <HolderName></HolderName>\r\n  <MethodSteps>\r\n    <Step xsi:type=\"RepeatStep\">\r\n      <ID>88d7d41b-a7e1-4c5d-8382-169e898b3243</ID>\r\n      <InnerSteps>\r\n        <Step xsi:type=\"ScanStep\">\r\n          <ID>777c65d6-27b9-4b6e-93a0-afc59e1a4c98</ID>\r\n          <PIP>0</PIP>\r\n          <DF>0</DF>\r\n          <CPB>0</CPB>\r\n          <Speed>0</Speed>\r\n          <BDitherRadius>0</BDitherRadius>\r\n          <DitherSpeed>0</DitherSpeed>\r\n          <StartPosition>A1</StartPosition>\r\n          <EndPosition>A12</EndPosition>\r\n          <ScanDirection>Forward</ScanDirection>\r\n        </Step>\r\n      </InnerSteps>\r\n      <Iterations>-1</Iterations>\r\n    </Step>\r\n  </MethodSteps>\r\n  <Signature>v3.0_d4KaIIwGI/qSH0Q+msayL7Fz2wsPU+gIiP6iMFgFizbbp1SE7KHbqGQXytBAd5hN2ZMHts032COdbSVMww+Lug==</Signature>\r\n</Method>");
            // In Pulsing for 1 Column, a single ProcessStep covers the twelve positions A1 to A12.
            // Inside it, a RepeatStep wraps a TreatmentStep followed by a DelayStep, so the repeat
            // sits inside the process step.
            InstrumentConfiguration.Method_DefaultTemplates.Add("<?xml version=\"1.0\" encoding =\"utf-8\" ?>\r\n<Method xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <Name>Pulsing for 1 Column</Name>\r\n  <Version>1</Version>\r\n  <IsTaldarix>false</IsTaldarix>\r\n  <Instrument>R230</Instrument>\r\n  <CreationNotes>Repeat treat &amp; delay steps for each column</CreationNotes>\r\n  <RunDegas>true</RunDegas>\r\n  <TempSetpoint>20</TempSetpoint>\r\n  <TempOffset xsi:nil=\"true\" />\r\n  <MinRunningTemp>17</MinRunningTemp>\r\n  <MinTempResumeValue>17.5</MinTempResumeValue>\r\n  <MaxRunningTemp>23</MaxRunningTemp>\r\n  <MaxTempResumeValue>22.5</MaxTempResumeValue>\r\n  <CreatedBy />\r\n  <CreatedOn>2022-04-18T15:17:52.7571978-04:00</CreatedOn>\r\n  <LastEditedOn>2022-04-18T15:17:52.7571978-04:00</LastEditedOn>\r\n  <LastEditedBy />\r\n  <Locked>false</Locked>\r\n  <HolderName></HolderName>\r\n  <MethodSteps>\r\n    <Step xsi:type=\"ProcessStep\">\r\n      <ID>59fb48aa-b64f-48d2-bc0e-507a650adfbc</ID>\r\n      <InnerSteps>\r\n        <Step xsi:type=\"RepeatStep\">\r\n          <ID>b9b320cb-2716-4acf-8d2d-e55ce6b7ad8d</ID>\r\n          <InnerSteps>\r\n            <Step xsi:type=\"TreatmentStep\">\r\n              <ID>61cf0675-94cd-4a16-9aa3-ab694b80fcd6</ID>\r\n              <PIP>0</PIP>\r\n              <DF>0</DF>\r\n              <CPB>0</CPB>\r\n              <Duration>0</Duration>\r\n            </Step>\r\n            <Step xsi:type=\"DelayStep\">\r\n              <ID>65a2486b-34d4-4b9a-82f6-15c8aa70e098</ID>\r\n              <Duration>-1</Duration>\r\n            </Step>\r\n          </InnerSteps>\r\n          <Iterations>-1</Iterations>\r\n        </Step>\r\n      </InnerSteps>\r\n      <SampleLocations>\r\n        <HolderInfo>\r\n          <Position>A1</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A2</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A3</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A4</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A5</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A6</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A7</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A8</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A9</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A10</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A11</Position>\r\n        </HolderInfo>\r\n        <HolderInfo>\r\n          <Position>A12</Position>\r\n        </HolderInfo>\r\n      </SampleLocations>\r\n      <ADitherRadius>0</ADitherRadius>\r\n      <BDitherRadius>0</BDitherRadius>\r\n      <CDitherRadius>0</CDitherRadius>\r\n      <DitherSpeed>0</DitherSpeed>\r\n      <DitherPauseDuration>0</DitherPauseDuration>\r\n    </Step>\r\n  </MethodSteps>\r\n  <Signature>v3.0_/OygDuTj5E4CI/ToP4oESXOtnrndbYP0efVOEfuNBAEUm7zuJKtTCIjgPHwd4ra0AydQH7iYKO1y+3Qw4tGXLA==</Signature>\r\n</Method>");
            // Pulsing for Multiple Columns reverses the nesting of the previous template. The
            // RepeatStep is outermost and wraps a ProcessStep that covers A1 to A12 with a single
            // TreatmentStep and no delay step.
            InstrumentConfiguration.Method_DefaultTemplates.Add("<?xml version=\"1.0\" encoding =\"utf-8\" ?>\r\n<Method xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <Name>Pulsing for Multiple Columns</Name>\r\n  <Version>1</Version>\r\n  <IsTaldarix>false</IsTaldarix>\r\n  <Instrument>R230</Instrument>\r\n  <CreationNotes>Treat all columns then repeat</CreationNotes>\r\n  <RunDegas>true</RunDegas>\r\n  <TempSetpoint>20</TempSetpoint>\r\n  <TempOffset xsi:nil=\"true\" />\r\n  <MinRunningTemp>17</MinRunningTemp>\r\n  <MinTempResumeValue>17.5</MinTempResumeValue>\r\n  <MaxRunningTemp>23</MaxRunningTemp>\r\n  <MaxTempResumeValue>22.5</MaxTempResumeValue>\r\n  <CreatedBy />\r\n  <CreatedOn>2022-04-18T15:19:14.4453757-04:00</CreatedOn>\r\n  <LastEditedOn>2022-04-18T15:19:14.4453757-04:00</LastEditedOn>\r\n  <LastEditedBy />\r\n  <Locked>false</Locked>\r\n  <HolderName></HolderName>\r\n  <MethodSteps>\r\n    <Step xsi:type=\"RepeatStep\">\r\n      <ID>23749d10-3457-41be-9245-edbdfa2eb3f0</ID>\r\n      <InnerSteps>\r\n        <Step xsi:type=\"ProcessStep\">\r\n          <ID>e804b3a6-55b1-445f-9c53-497edc15956f</ID>\r\n          <InnerSteps>\r\n            <Step xsi:type=\"TreatmentStep\">\r\n              <ID>e732e04b-f034-4641-858e-21fe0ee45099</ID>\r\n              <PIP>0</PIP>\r\n              <DF>0</DF>\r\n              <CPB>0</CPB>\r\n              <Duration>0</Duration>\r\n            </Step>\r\n          </InnerSteps>\r\n          <SampleLocations>\r\n            <HolderInfo>\r\n              <Position>A1</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A2</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A3</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A4</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A5</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A6</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A7</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A8</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A9</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A10</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A11</Position>\r\n            </HolderInfo>\r\n            <HolderInfo>\r\n              <Position>A12</Position>\r\n            </HolderInfo>\r\n          </SampleLocations>\r\n          <ADitherRadius>0</ADitherRadius>\r\n          <BDitherRadius>0</BDitherRadius>\r\n          <CDitherRadius>0</CDitherRadius>\r\n          <DitherSpeed>0</DitherSpeed>\r\n          <DitherPauseDuration>0</DitherPauseDuration>\r\n        </Step>\r\n      </InnerSteps>\r\n      <Iterations>-1</Iterations>\r\n    </Step>\r\n  </MethodSteps>\r\n  <Signature>v3.0_2FFhEWeM1TLrxHHXzTIakHkyXwJTqPS/epx1adhPvdYT1lr8OsPmyARa9f4Y8hfnVxaUyRsGOPSeTI4CudAzZQ==</Signature>\r\n</Method>");
            // Time Course is six ProcessSteps in a row, each covering a single position. In each
            // one the inner RepeatStep count grows with the position: A1 has Iterations 1, A2 has
            // 2, and so on up to A6 with 6. Every repeat wraps the same TreatmentStep and
            // DelayStep pair as the single-column pulsing template.
            InstrumentConfiguration.Method_DefaultTemplates.Add("<?xml version=\"1.0\" encoding =\"utf-8\" ?>\r\n<Method xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <Name>Time Course - Pulsing for 1 Column</Name>\r\n  <Version>1</Version>\r\n  <IsTaldarix>false</IsTaldarix>\r\n  <Instrument>R230</Instrument>\r\n  <CreationNotes>Treat 6 columns each with a different number of repeat iterations</CreationNotes>\r\n  <RunDegas>true</RunDegas>\r\n  <TempSetpoint>20</TempSetpoint>\r\n  <TempOffset xsi:nil=\"true\" />\r\n  <MinRunningTemp>17</MinRunningTemp>\r\n  <MinTempResumeValue>17.5</MinTempResumeValue>\r\n  <MaxRunningTemp>23</MaxRunningTemp>\r\n  <MaxTempResumeValue>22.5</MaxTempResumeValue>\r\n  <CreatedBy />\r\n  <CreatedOn>2022-04-29T16:13:35.3844777-04:00</CreatedOn>\r\n  <LastEditedOn>2022-04-29T16:13:35.3844777-04:00</LastEditedOn>\r\n  <LastEditedBy />\r\n  <Locked>false</Locked>\r\n  <HolderName></HolderName>\r\n  <MethodSteps>\r\n    <Step xsi:type=\"ProcessStep\">\r\n      <ID>59fb48aa-b64f-48d2-bc0e-507a650adfbc</ID>\r\n      <InnerSteps>\r\n        <Step xsi:type=\"RepeatStep\">\r\n          <ID>b9b320cb-2716-4acf-8d2d-e55ce6b7ad8d</ID>\r\n          <InnerSteps>\r\n            <Step xsi:type=\"TreatmentStep\">\r\n              <ID>61cf0675-94cd-4a16-9aa3-ab694b80fcd6</ID>\r\n              <PIP>0</PIP>\r\n              <DF>0</DF>\r\n              <CPB>0</CPB>\r\n              <Duration>0</Duration>\r\n            </Step>\r\n            <Step xsi:type=\"DelayStep\">\r\n              <ID>65a2486b-34d4-4b9a-82f6-15c8aa70e098</ID>\r\n              <Duration>-1</Duration>\r\n            </Step>\r\n          </InnerSteps>\r\n          <Iterations>1</Iterations>\r\n        </Step>\r\n      </InnerSteps>\r\n      <SampleLocations>\r\n        <HolderInfo>\r\n          <Position>A1</Position>\r\n        </HolderInfo>\r\n      </SampleLocations>\r\n      <ADitherRadius>0</ADitherRadius>\r\n      <BDitherRadius>0</BDitherRadius>\r\n      <CDitherRadius>0</CDitherRadius>\r\n      <DitherSpeed>0</DitherSpeed>\r\n      <DitherPauseDuration>0</DitherPauseDuration>\r\n    </Step>\r\n    <Step xsi:type=\"ProcessStep\">\r\n      <ID>59fb48aa-b64f-48d2-bc0e-507a650adfbc</ID>\r\n      <InnerSteps>\r\n        <Step xsi:type=\"RepeatStep\">\r\n          <ID>b9b320cb-2716-4acf-8d2d-e55ce6b7ad8d</ID>\r\n          <InnerSteps>\r\n            <Step xsi:type=\"TreatmentStep\">\r\n              <ID>61cf0675-94cd-4a16-9aa3-ab694b80fcd6</ID>\r\n              <PIP>0</PIP>\r\n              <DF>0</DF>\r\n              <CPB>0</CPB>\r\n              <Duration>0</Duration>\r\n            </Step>\r\n            <Step xsi:type=\"DelayStep\">\r\n              <ID>65a2486b-34d4-4b9a-82f6-15c8aa70e098</ID>\r\n              <Duration>-1</Duration>\r\n            </Step>\r\n          </InnerSteps>\r\n          <Iterations>2</Iterations>\r\n        </Step>\r\n      </InnerSteps>\r\n      <SampleLocations>\r\n        <HolderInfo>\r\n          <Position>A2</Position>\r\n        </HolderInfo>\r\n      </SampleLocations>\r\n      <ADitherRadius>0</ADitherRadius>\r\n      <BDitherRadius>0</BDitherRadius>\r\n      <CDitherRadius>0</CDitherRadius>\r\n      <DitherSpeed>0</DitherSpeed>\r\n      <DitherPauseDuration>0</DitherPauseDuration>\r\n    </Step>\r\n    <Step xsi:type=\"ProcessStep\">\r\n      <ID>59fb48aa-b64f-48d2-bc0e-507a650adfbc</ID>\r\n      <InnerSteps>\r\n        <Step xsi:type=\"RepeatStep\">\r\n          <ID>b9b320cb-2716-4acf-8d2d-e55ce6b7ad8d</ID>\r\n          <InnerSteps>\r\n            <Step xsi:type=\"TreatmentStep\">\r\n              <ID>61cf0675-94cd-4a16-9aa3-ab694b80fcd6</ID>\r\n              <PIP>0</PIP>\r\n              <DF>0</DF>\r\n              <CPB>0</CPB>\r\n              <Duration>0</Duration>\r\n            </Step>\r\n            <Step xsi:type=\"DelayStep\">\r\n              <ID>65a2486b-34d4-4b9a-82f6-15c8aa70e098</ID>\r\n              <Duration>-1</Duration>\r\n            </Step>\r\n          </InnerSteps>\r\n          <Iterations>3</Iterations>\r\n        </Step>\r\n      </InnerSteps>\r\n      <SampleLocations>\r\n        <HolderInfo>\r\n          <Position>A3</Position>\r\n        </HolderInfo>\r\n      </SampleLocations>\r\n      <ADitherRadius>0</ADitherRadius>\r\n      <BDitherRadius>0</BDitherRadius>\r\n      <CDitherRadius>0</CDitherRadius>\r\n      <DitherSpeed>0</DitherSpeed>\r\n      <DitherPauseDuration>0</DitherPauseDuration>\r\n    </Step>\r\n    <Step xsi:type=\"ProcessStep\">\r\n      <ID>59fb48aa-b64f-48d2-bc0e-507a650adfbc</ID>\r\n      <InnerSteps>\r\n        <Step xsi:type=\"RepeatStep\">\r\n          <ID>b9b320cb-2716-4acf-8d2d-e55ce6b7ad8d</ID>\r\n          <InnerSteps>\r\n            <Step xsi:type=\"TreatmentStep\">\r\n              <ID>61cf0675-94cd-4a16-9aa3-ab694b80fcd6</ID>\r\n              <PIP>0</PIP>\r\n              <DF>0</DF>\r\n              <CPB>0</CPB>\r\n              <Duration>0</Duration>\r\n            </Step>\r\n            <Step xsi:type=\"DelayStep\">\r\n              <ID>65a2486b-34d4-4b9a-82f6-15c8aa70e098</ID>\r\n              <Duration>-1</Duration>\r\n            </Step>\r\n          </InnerSteps>\r\n          <Iterations>4</Iterations>\r\n        </Step>\r\n      </InnerSteps>\r\n      <SampleLocations>\r\n        <HolderInfo>\r\n          <Position>A4</Position>\r\n        </HolderInfo>\r\n      </SampleLocations>\r\n      <ADitherRadius>0</ADitherRadius>\r\n      <BDitherRadius>0</BDitherRadius>\r\n      <CDitherRadius>0</CDitherRadius>\r\n      <DitherSpeed>0</DitherSpeed>\r\n      <DitherPauseDuration>0</DitherPauseDuration>\r\n    </Step>\r\n    <Step xsi:type=\"ProcessStep\">\r\n      <ID>59fb48aa-b64f-48d2-bc0e-507a650adfbc</ID>\r\n      <InnerSteps>\r\n        <Step xsi:type=\"RepeatStep\">\r\n          <ID>b9b320cb-2716-4acf-8d2d-e55ce6b7ad8d</ID>\r\n          <InnerSteps>\r\n            <Step xsi:type=\"TreatmentStep\">\r\n              <ID>61cf0675-94cd-4a16-9aa3-ab694b80fcd6</ID>\r\n              <PIP>0</PIP>\r\n              <DF>0</DF>\r\n              <CPB>0</CPB>\r\n              <Duration>0</Duration>\r\n            </Step>\r\n            <Step xsi:type=\"DelayStep\">\r\n              <ID>65a2486b-34d4-4b9a-82f6-15c8aa70e098</ID>\r\n              <Duration>-1</Duration>\r\n            </Step>\r\n          </InnerSteps>\r\n          <Iterations>5</Iterations>\r\n        </Step>\r\n      </InnerSteps>\r\n      <SampleLocations>\r\n        <HolderInfo>\r\n          <Position>A5</Position>\r\n        </HolderInfo>\r\n      </SampleLocations>\r\n      <ADitherRadius>0</ADitherRadius>\r\n      <BDitherRadius>0</BDitherRadius>\r\n      <CDitherRadius>0</CDitherRadius>\r\n      <DitherSpeed>0</DitherSpeed>\r\n      <DitherPauseDuration>0</DitherPauseDuration>\r\n    </Step>\r\n    <Step xsi:type=\"ProcessStep\">\r\n      <ID>59fb48aa-b64f-48d2-bc0e-507a650adfbc</ID>\r\n      <InnerSteps>\r\n        <Step xsi:type=\"RepeatStep\">\r\n          <ID>b9b320cb-2716-4acf-8d2d-e55ce6b7ad8d</ID>\r\n          <InnerSteps>\r\n            <Step xsi:type=\"TreatmentStep\">\r\n              <ID>61cf0675-94cd-4a16-9aa3-ab694b80fcd6</ID>\r\n              <PIP>0</PIP>\r\n              <DF>0</DF>\r\n              <CPB>0</CPB>\r\n              <Duration>0</Duration>\r\n            </Step>\r\n            <Step xsi:type=\"DelayStep\">\r\n              <ID>65a2486b-34d4-4b9a-82f6-15c8aa70e098</ID>\r\n              <Duration>-1</Duration>\r\n            </Step>\r\n          </InnerSteps>\r\n          <Iterations>6</Iterations>\r\n        </Step>\r\n      </InnerSteps>\r\n      <SampleLocations>\r\n        <HolderInfo>\r\n          <Position>A6</Position>\r\n        </HolderInfo>\r\n      </SampleLocations>\r\n      <ADitherRadius>0</ADitherRadius>\r\n      <BDitherRadius>0</BDitherRadius>\r\n      <CDitherRadius>0</CDitherRadius>\r\n      <DitherSpeed>0</DitherSpeed>\r\n      <DitherPauseDuration>0</DitherPauseDuration>\r\n    </Step>\r\n  </MethodSteps>\r\n  <Signature>v3.0_2FFhEWeM1TLrxHHXzTIakHkyXwJTqPS/epx1adhPvdYT1lr8OsPmyARa9f4Y8hfnVxaUyRsGOPSeTI4CudAzZQ==</Signature>\r\n</Method>");
        }
    }
}
