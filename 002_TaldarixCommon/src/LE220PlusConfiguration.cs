/*
 * Configures the shared InstrumentConfiguration settings for one instrument model in a single
 * call. SetInstrumentOverrides first lets PlateConfiguration apply its own overrides, then assigns
 * identity and firmware settings, water level and temperature limits, four-axis motion tables and
 * fixed stage positions. It continues with RFID scan behaviour and timing estimates, and ends with
 * three default method templates stored as XML strings. The third template is assembled from six
 * TimeCourseStep calls, each of which stamps fresh GUIDs, so that template's text changes on every
 * call. Apart from those calls, the method reads back only the shared microstep field and the
 * acceleration and deceleration lists it reuses for homing.
 */
using Taldarix.Common.Interfaces;
using System.Collections.Generic;

namespace Taldarix.Common
{
    /// <summary>
    /// Holds the settings that determine how the UI and methodology functions.
    /// </summary>
    public static class LE220PlusConfiguration
    {
        /// <summary>
        /// Set overrides for the define instrument parameters.
        /// </summary>
        public static void SetInstrumentOverrides()
        {
            // Runs before every assignment below. If the plate overrides also set a value that
            // this method sets, the value from this method is the one that remains; moving this
            // call to the end would reverse that.
            PlateConfiguration.SetInstrumentOverrides();

            InstrumentConfiguration.Instrument = InstrumentType.E220P;

            // The minimum firmware version is held as the string "10378", not as a number.
            InstrumentConfiguration.Instrument_MinFirmwareVersion = "10378";

            InstrumentConfiguration.IPValidationRequirementApproach = IPValidationRequirementApproach.None;

            InstrumentConfiguration.Instrument_FixedTransducer = false;

            // One comma-separated string of three family names with no spaces. Instrument and
            // EmulatedInstrument are both E220P, and the method templates below name LE220P; both
            // names appear in this list.
            InstrumentConfiguration.Instrument_SupportedInstrumentFamilies = "LE220P,E220P,UNKNOWN220";

            InstrumentConfiguration.EmulatedInstrument = InstrumentType.E220P;

            InstrumentConfiguration.ParamsDatabase_Collect230Parameters = false;

            // Auto fill is off. In the level values that follow, the fill target of 65 sits below
            // the maximum of 70, and the emulated start level of 40 sits below both, so an
            // emulated run starts 25 short of the fill level.
            InstrumentConfiguration.Water_AutoFillIsSupported = false;
            InstrumentConfiguration.Water_LevelMax = 70f;
            InstrumentConfiguration.Water_FillWaterLevel = 65f;
            InstrumentConfiguration.Water_EmulatedStartLevel = 40;
            // Water temperature limits span 4 to 53. The default templates below ask for a
            // setpoint of 20 with running limits of 17 and 23, all inside this span.
            InstrumentConfiguration.Water_TemperatureMax = 53;
            InstrumentConfiguration.Water_TemperatureMin = 4;

            //Small sample container left behind that's blocking the covers
            InstrumentConfiguration.Water_WaitForLevelTimeout = 20 * 60; 

            // 300 for the level-change check is a quarter of the 1200 that 20 * 60 gives for the
            // wait-for-level timeout above.
            InstrumentConfiguration.Water_CheckIfLevelChangingTimeout = 300;

            InstrumentConfiguration.Instrument_LightCurtainSupported = true;

            InstrumentConfiguration.Instrument_Cover = CoverType.LockableDoor;

            // The tank is square, 254 by 254.
            InstrumentConfiguration.Instrument_TankWidthInMm = 254;
            InstrumentConfiguration.Instrument_TankLengthInMm = 254;

            InstrumentConfiguration.Instrument_PlateDefinitionRequiresValidSignature = false;

            InstrumentConfiguration.Instrument_FrequencyHoppingName = "Sweeping";

            InstrumentConfiguration.Water_MinimumTemperatureChangeRate = 0.05f;

            InstrumentConfiguration.Instrument_ConnectionType = ConnectionType.Serial;

            InstrumentConfiguration.Instrument_PromptToMoveToServiceWhenExiting = true;

            InstrumentConfiguration.Schedule_MoveToServiceUponOff = true;
            

            // Four axes. Every per-axis list below holds exactly four entries in X, Y, Z, C order,
            // indexed 0 to 3, and every Coordinate is built from a four-element array in the same
            // order. Adding or removing an axis means changing all of them together.
            InstrumentConfiguration.Motion_NumberOfAxes = 4;

            // Together with the reverse limits, this gives X a travel of -0.5 to 102.5, Y -0.5 to
            // 87, Z -102.5 to 0.5 and C -0.5 to 102.5. Every fixed position set later in this
            // method falls inside these spans.
            InstrumentConfiguration.Motion_ForwardLimits = new List<double>
            {
                102.5, //X
                87, //Y
                0.5, //Z
                102.5 //C
            };

            // Listed in the same X, Y, Z, C order as the forward limits; each reverse value is
            // below its forward value.
            InstrumentConfiguration.Motion_ReverseLimits = new List<double>
            {
                -0.5, //X
                -0.5, //Y
                -102.5, //Z
                -0.5, //C
            };

			InstrumentConfiguration.Motion_AxisRanges = new List<double>
            {
                105, //X
                105, //Y
                105, //Z - meant only for display; not used to calculate moves
                152.4  //C - meant only for display; not used to calculate moves
            };

            // All four entries come from the single field at the end of the class, so one edit
            // there changes every axis.
            InstrumentConfiguration.Motion_MicrostepsPerMM = new List<double>
            {
                MICROSTEPS_PER_MM,
                MICROSTEPS_PER_MM,
                MICROSTEPS_PER_MM,
                MICROSTEPS_PER_MM
            };

            // Every axis uses the same ratio of 6.4. The C entry has no inline note but holds the
            // same value as the other three.
            InstrumentConfiguration.Motion_MicrostepsPerEncoderCounts = new List<double>
            {
                6.4, //For inch-based
                6.4, //For inch-based
                6.4, //For inch-based
                6.4
            };

            // Every axis is given motor type 2, and the next list marks an encoder as installed
            // (1.0) on all four axes. These values are stored as doubles like the other per-axis
            // tables.
            InstrumentConfiguration.Motion_MotorTypes = new List<double>
            {
                2, //X
                2, //Y
                2, //Z
                2, // rotation axis - not relevant
            };

            InstrumentConfiguration.Motion_EncoderInstalled = new List<double>
            {
                1.0, //X
                1.0, //Y
                1.0, //Z
                1.0, //C
            };
            
            // Encoder orientation differs only for Y, which takes 4 where X, Z and C take 6.
            InstrumentConfiguration.Motion_EncoderOrientations = new List<double>
            {
                6, //X
                4, //Y
                6, //Z
                6, //C
            };

            // Z alone is given -1; the other three axes are given 1.
            InstrumentConfiguration.Motion_StageOrientations = new List<double>
            {
                1, //X
                1, //Y
                -1, //Z
                1, //C
            };
            
            // Only C gets a gain of 1; X, Y and Z get 0.
            InstrumentConfiguration.Motion_AxisGains = new List<double>
            {
                0, //X
                0, //Y
                0, //Z
                1, //C
            };

            InstrumentConfiguration.Motion_AxisCurrents = new List<double>
            {
                1, //X
                1, //Y
                1, //Z
                1, //C
            };

            // 0.5 * 25.4 is evaluated at run time to 12.7 for each axis, paired with a test
            // distance of 25 on every axis in the next list.
            InstrumentConfiguration.Motion_EncoderTestSpeeds = new List<double>
            {
                0.5 * 25.4, //X
                0.5 * 25.4, //Y
                0.5 * 25.4, //Z
                0.5 * 25.4, //C
            };

            InstrumentConfiguration.Motion_EncoderTestDistances = new List<double>
            {
                25, //X
                25, //Y
                25, //Z
                25, //C
            };

            // X and Y move at 15 and Z and C at 11, while the accelerations in the next list are
            // 75 on every axis.
            InstrumentConfiguration.Motion_MovementSpeeds = new List<double>
            {
                15,      // X
                15,      // Y
                11,      // Z
                11,      // C
			};

			InstrumentConfiguration.Motion_Accelerations = new List<double>
            {
                75,       // X
                75,       // Y
                75,       // Z
                75,       // C
			};

			// Deceleration is 406.4 on Y, Z and C, and half that, 203.2, on X.
			InstrumentConfiguration.Motion_Decelerations = new List<double>
			{
				203.2,      //X
				406.4,      //Y
				406.4,      //Z  slow drive down.
				406.4,      //C
			};

			// Homing uses two slower speeds. 0.25 * 25.4 gives 6.35 here, and 0.1 * 25.4 gives
			// 2.54 in the next list; both are below the 12.7 encoder test speed.
			InstrumentConfiguration.Motion_HomeSlowSpeed = new List<double>
			{
				0.25 * 25.4, //X
				0.25 * 25.4, //Y
				0.25 * 25.4, //Z
				0.25 * 25.4, //C
			};

			InstrumentConfiguration.Motion_HomeSlowestSpeed = new List<double>
            {
                0.1 * 25.4,  //X
                0.1 * 25.4,  //Y
                0.1 * 25.4,  //Z
                0.1 * 25.4,  //C
            };

            // Reads back the acceleration and deceleration lists assigned above, so these two
            // lines must stay after those assignments. Placed earlier, they would pick up whatever
            // those settings held before, such as a value left by the plate overrides or by an
            // earlier call.
            InstrumentConfiguration.Motion_HomeAccelerations = InstrumentConfiguration.Motion_Accelerations;

            InstrumentConfiguration.Motion_HomeDecelerations = InstrumentConfiguration.Motion_Decelerations;

			InstrumentConfiguration.Motion_DitherRoutineName = "#DITHER";

            InstrumentConfiguration.Motion_MoveAroundRFIDReader = true;

            // Twelve coordinates in this order: X values 1 to 4, then -1 to -4, then Y values 2
            // and 4, then -2 and -4. The other axes are 0 in every entry, so each entry changes
            // exactly one axis.
            InstrumentConfiguration.Motion_RFIDScanRetryPositions = new List<Coordinate>
            {
                new Coordinate( new double []{ 1, 0, 0, 0 } ), // move x
                new Coordinate( new double []{ 2, 0, 0, 0 } ), // move x
                new Coordinate( new double []{ 3, 0, 0, 0 } ), // move x
                new Coordinate( new double []{ 4, 0, 0, 0 } ), // move x

                new Coordinate( new double []{ -1, 0, 0, 0 } ), // move x
                new Coordinate( new double []{ -2, 0, 0, 0 } ), // move x
                new Coordinate( new double []{ -3, 0, 0, 0 } ), // move x
                new Coordinate( new double []{ -4, 0, 0, 0 } ), // move x

                new Coordinate( new double []{ 0, 2, 0, 0 } ), // move y
                new Coordinate( new double []{ 0, 4, 0, 0 } ), // move y

                new Coordinate( new double []{ 0, -2, 0, 0 } ), // move y
                new Coordinate( new double []{ 0, -4, 0, 0 } ), // move y
            };

			// The A, B and C axis resolutions are all set to 1.
			InstrumentConfiguration.Motion_AAxisResolution = 1;

			InstrumentConfiguration.Motion_BAxisResolution = 1;

			InstrumentConfiguration.Motion_CAxisResolution = 1;

			// The water adjust and load positions share Y 0.5 and Z -38 and differ only in X, 48
			// against 98. Both X values lie inside the X span of -0.5 to 102.5.
			InstrumentConfiguration.Motion_WaterAdjust = new Coordinate(new double[]
			{
			    48, //X
				0.5, //Y
				-38, //Z
				0, //C	- not relevant
			});

			InstrumentConfiguration.Motion_LoadPosition = new Coordinate(new double[]
			{
				98, //X
				0.5, //Y
				-38, //Z
				0 ,// C - not relevant
			});

			// The RFID scan and backoff positions share Y 70 and Z 0 and differ only in X, 20
			// against 45. Y 70 stays inside the Y forward limit of 87.
			InstrumentConfiguration.Motion_RFIDScanPosition = new Coordinate(new double[]
			{
				20, //X
				70, //Y
				0, //Z
				0, //C
			});

			InstrumentConfiguration.Motion_RFIDBackoffPosition = new Coordinate(new double[]
            {
                45, //X
                70, //Y
                0, //Z
                0, //C
            });

            // Only C is nonzero. 102.4 lies 0.1 inside the C forward limit of 102.5, so lowering
            // that limit below 102.4 would put this position outside the configured travel.
            InstrumentConfiguration.Motion_ServicePosition = new Coordinate(new double[]
            {
                0, //X
                0, //Y
                0, //Z
                102.4 //C
            });
            
            // Z -75 lies within the Z span of -102.5 to 0.5, and X 50 and Y 56 lie within their
            // spans as well.
            InstrumentConfiguration.Motion_CenterPosition = new Coordinate(new double[]
            {
                50, //X
                56, //Y
                -75, //Z
                0, //C - not relevant
            });

            InstrumentConfiguration.Motion_CenterPositionOnAcousticsBoard = true;

            // -1 is outside the 0 to 3 index range of the per-axis lists. The transducer axis
            // below is 3, the index of the C entry in those lists.
            InstrumentConfiguration.Motion_CoverAxis = -1;

            InstrumentConfiguration.Motion_TransducerAxis = 3;

            InstrumentConfiguration.Method_ScanOffset = 1f;

            // The move-to-start estimate of 30000 is two and a half times the RFID scan estimate
            // of 12000.
            InstrumentConfiguration.Method_RFIDScanTimeEstimate = 12000;

            InstrumentConfiguration.Method_MoveToStartTimeEstimate = 30000;

			// RFID communication is marked serial, the same as the Instrument_ConnectionType set
			// above.
			InstrumentConfiguration.IsRFIDCommSerial = true;

            InstrumentConfiguration.RFID_EmulatedConsumablePartNumber = "520272";

            InstrumentConfiguration.Taldarix_MotionOverhead = 4;

            InstrumentConfiguration.Taldarix_ScanOverhead = 1.5;

            // Three complete serialized Method templates share one temperature block: setpoint 20,
            // running limits 17 and 23, and resume values 17.5 and 22.5, each 0.5 inside its
            // running limit. The first two use fixed step IDs, so their text is the same on every
            // call. The first nests a treat-and-delay RepeatStep inside one ProcessStep over A1 to
            // A12. The second nests a treat-only ProcessStep over A1 to A12 inside a RepeatStep.
            // That nesting order alone separates repeating per column from repeating the whole
            // set. The third template is built from six TimeCourseStep calls.
            InstrumentConfiguration.Method_DefaultTemplates = new List<string>()
            {
                //Pulsing for 1 Column
                "<?xml version=\"1.0\" encoding =\"utf-8\" ?>\r\n" +
                "<Method xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n" +
                "  <Name>Pulsing for 1 Column</Name>\r\n" +
                "  <Version>1</Version>\r\n" +
                "  <IsTaldarix>false</IsTaldarix>\r\n" +
                "  <Instrument>LE220P</Instrument>\r\n" +
                "  <CreationNotes>Repeat treat &amp; delay steps for each column</CreationNotes>\r\n" +
                "  <RunDegas>true</RunDegas>\r\n" +
                "  <TempSetpoint>20</TempSetpoint>\r\n" +
                "  <TempOffset xsi:nil=\"true\" />\r\n" +
                "  <MinRunningTemp>17</MinRunningTemp>\r\n" +
                "  <MinTempResumeValue>17.5</MinTempResumeValue>\r\n" +
                "  <MaxRunningTemp>23</MaxRunningTemp>\r\n" +
                "  <MaxTempResumeValue>22.5</MaxTempResumeValue>\r\n" +
                "  <CreatedBy />\r\n" +
                "  <CreatedOn>2022-04-18T15:17:52.7571978-04:00</CreatedOn>\r\n" +
                "  <LastEditedOn>2022-04-18T15:17:52.7571978-04:00</LastEditedOn>\r\n" +
                "  <LastEditedBy />\r\n" +
                "  <Locked>false</Locked>\r\n" +
                "  <HolderName></HolderName>\r\n" +
                "  <MethodSteps>\r\n" +
                "    <Step xsi:type=\"ProcessStep\">\r\n" +
                "      <ID>59fb48aa-b64f-48d2-bc0e-507a650adfbc</ID>\r\n" +
                "      <InnerSteps>\r\n" +
                "        <Step xsi:type=\"RepeatStep\">\r\n" +
                "          <ID>b9b320cb-2716-4acf-8d2d-e55ce6b7ad8d</ID>\r\n" +
                "          <InnerSteps>\r\n" +
                "            <Step xsi:type=\"TreatmentStep\">\r\n" +
                "              <ID>61cf0675-94cd-4a16-9aa3-ab694b80fcd6</ID>\r\n" +
                "              <PIP>0</PIP>\r\n" +
                "              <DF>0</DF>\r\n" +
                "              <CPB>0</CPB>\r\n" +
                "              <Duration>0</Duration>\r\n" +
                "            </Step>\r\n" +
                "            <Step xsi:type=\"DelayStep\">\r\n" +
                "              <ID>65a2486b-34d4-4b9a-82f6-15c8aa70e098</ID>\r\n" +
                "              <Duration>-1</Duration>\r\n" +
                "            </Step>\r\n" +
                "          </InnerSteps>\r\n" +
                "          <Iterations>-1</Iterations>\r\n" +
                "        </Step>\r\n" +
                "      </InnerSteps>\r\n" +
                "      <SampleLocations>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A1</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A2</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A3</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A4</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A5</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A6</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A7</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A8</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A9</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A10</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A11</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>A12</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "      </SampleLocations>\r\n" +
                "      <ADitherRadius>0</ADitherRadius>\r\n" +
                "      <BDitherRadius>0</BDitherRadius>\r\n" +
                "      <CDitherRadius>0</CDitherRadius>\r\n" +
                "      <DitherSpeed>0</DitherSpeed>\r\n" +
                "      <DitherPauseDuration>0</DitherPauseDuration>\r\n" +
                "    </Step>\r\n" +
                "  </MethodSteps>\r\n" +
                "  <Signature>v3.0_/OygDuTj5E4CI/ToP4oESXOtnrndbYP0efVOEfuNBAEUm7zuJKtTCIjgPHwd4ra0AydQH7iYKO1y+3Qw4tGXLA==</Signature>\r\n" +
                "</Method>",

            //Pulsing for Multiple Columns
                "<?xml version=\"1.0\" encoding =\"utf-8\" ?>\r\n" +
                "<Method xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n" +
                "  <Name>Pulsing for Multiple Columns</Name>\r\n" +
                "  <Version>1</Version>\r\n" +
                "  <IsTaldarix>false</IsTaldarix>\r\n" +
                "  <Instrument>LE220P</Instrument>\r\n" +
                "  <CreationNotes>Treat all columns then repeat</CreationNotes>\r\n" +
                "  <RunDegas>true</RunDegas>\r\n" +
                "  <TempSetpoint>20</TempSetpoint>\r\n" +
                "  <TempOffset xsi:nil=\"true\" />\r\n" +
                "  <MinRunningTemp>17</MinRunningTemp>\r\n" +
                "  <MinTempResumeValue>17.5</MinTempResumeValue>\r\n" +
                "  <MaxRunningTemp>23</MaxRunningTemp>\r\n" +
                "  <MaxTempResumeValue>22.5</MaxTempResumeValue>\r\n" +
                "  <CreatedBy />\r\n" +
                "  <CreatedOn>2022-04-18T15:19:14.4453757-04:00</CreatedOn>\r\n" +
                "  <LastEditedOn>2022-04-18T15:19:14.4453757-04:00</LastEditedOn>\r\n" +
                "  <LastEditedBy />\r\n" +
                "  <Locked>false</Locked>\r\n" +
                "  <HolderName></HolderName>\r\n" +
                "  <MethodSteps>\r\n" +
                "    <Step xsi:type=\"RepeatStep\">\r\n" +
                "      <ID>23749d10-3457-41be-9245-edbdfa2eb3f0</ID>\r\n" +
                "      <InnerSteps>\r\n" +
                "        <Step xsi:type=\"ProcessStep\">\r\n" +
                "          <ID>e804b3a6-55b1-445f-9c53-497edc15956f</ID>\r\n" +
                "          <InnerSteps>\r\n" +
                "            <Step xsi:type=\"TreatmentStep\">\r\n" +
                "              <ID>e732e04b-f034-4641-858e-21fe0ee45099</ID>\r\n" +
                "              <PIP>0</PIP>\r\n" +
                "              <DF>0</DF>\r\n" +
                "              <CPB>0</CPB>\r\n" +
                "              <Duration>0</Duration>\r\n" +
                "            </Step>\r\n" +
                "          </InnerSteps>\r\n" +
                "          <SampleLocations>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A1</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A2</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A3</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A4</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A5</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A6</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A7</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A8</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A9</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A10</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A11</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "            <HolderInfo>\r\n" +
                "              <Position>A12</Position>\r\n" +
                "            </HolderInfo>\r\n" +
                "          </SampleLocations>\r\n" +
                "          <ADitherRadius>0</ADitherRadius>\r\n" +
                "          <BDitherRadius>0</BDitherRadius>\r\n" +
                "          <CDitherRadius>0</CDitherRadius>\r\n" +
                "          <DitherSpeed>0</DitherSpeed>\r\n" +
                "          <DitherPauseDuration>0</DitherPauseDuration>\r\n" +
                "        </Step>\r\n" +
                "      </InnerSteps>\r\n" +
                "      <Iterations>-1</Iterations>\r\n" +
                "    </Step>\r\n" +
                "  </MethodSteps>\r\n" +
                "  <Signature>v3.0_2FFhEWeM1TLrxHHXzTIakHkyXwJTqPS/epx1adhPvdYT1lr8OsPmyARa9f4Y8hfnVxaUyRsGOPSeTI4CudAzZQ==</Signature>\r\n" +
                "</Method>",

            //Time Course - Pulsing for 1 Column
                "<?xml version=\"1.0\" encoding =\"utf-8\" ?>\r\n" +
                "<Method xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n" +
                "  <Name>Time Course - Pulsing for 1 Column</Name>\r\n" +
                "  <Version>1</Version>\r\n" +
                "  <IsTaldarix>false</IsTaldarix>\r\n" +
                "  <Instrument>LE220P</Instrument>\r\n" +
                "  <CreationNotes>Treat 6 columns each with a different number of repeat iterations</CreationNotes>\r\n" +
                "  <RunDegas>true</RunDegas>\r\n" +
                "  <TempSetpoint>20</TempSetpoint>\r\n" +
                "  <TempOffset xsi:nil=\"true\" />\r\n" +
                "  <MinRunningTemp>17</MinRunningTemp>\r\n" +
                "  <MinTempResumeValue>17.5</MinTempResumeValue>\r\n" +
                "  <MaxRunningTemp>23</MaxRunningTemp>\r\n" +
                "  <MaxTempResumeValue>22.5</MaxTempResumeValue>\r\n" +
                "  <CreatedBy />\r\n" +
                "  <CreatedOn>2022-04-29T16:13:35.3844777-04:00</CreatedOn>\r\n" +
                "  <LastEditedOn>2022-04-29T16:13:35.3844777-04:00</LastEditedOn>\r\n" +
                "  <LastEditedBy />\r\n" +
                "  <Locked>false</Locked>\r\n" +
                "  <HolderName></HolderName>\r\n" +
                "  <MethodSteps>\r\n" +
                TimeCourseStep(1, "A1") +
                TimeCourseStep(2, "A2") +
                TimeCourseStep(3, "A3") +
                TimeCourseStep(4, "A4") +
                TimeCourseStep(5, "A5") +
                TimeCourseStep(6, "A6") +
                "  </MethodSteps>\r\n" +
                "  <Signature>v3.0_2FFhEWeM1TLrxHHXzTIakHkyXwJTqPS/epx1adhPvdYT1lr8OsPmyARa9f4Y8hfnVxaUyRsGOPSeTI4CudAzZQ==</Signature>\r\n" +
                "</Method>"

            };
        }

        /// <summary>
        /// Builds one process step of the time course template: a treat and delay repeated the given number of times at one position.
        /// </summary>
        private static string TimeCourseStep(int iterations, string position)
        {
            // Concatenates one ProcessStep holding a RepeatStep of a treatment and a delay. The
            // iterations argument goes into Iterations, and position goes into the single
            // HolderInfo. Each of the four ID elements gets a new Guid.NewGuid(), written in its
            // default hyphenated form like the fixed IDs in the other templates. The position text
            // is copied in as given, so callers pass plain labels such as A3. For example,
            // TimeCourseStep(3, "A3") yields a step for A3 whose repeat has Iterations 3. The six
            // calls above give A1 through A6 with 1 through 6 iterations and 24 new IDs in all.
            return
                "    <Step xsi:type=\"ProcessStep\">\r\n" +
                "      <ID>" + System.Guid.NewGuid() + "</ID>\r\n" +
                "      <InnerSteps>\r\n" +
                "        <Step xsi:type=\"RepeatStep\">\r\n" +
                "          <ID>" + System.Guid.NewGuid() + "</ID>\r\n" +
                "          <InnerSteps>\r\n" +
                "            <Step xsi:type=\"TreatmentStep\">\r\n" +
                "              <ID>" + System.Guid.NewGuid() + "</ID>\r\n" +
                "              <PIP>0</PIP>\r\n" +
                "              <DF>0</DF>\r\n" +
                "              <CPB>0</CPB>\r\n" +
                "              <Duration>0</Duration>\r\n" +
                "            </Step>\r\n" +
                "            <Step xsi:type=\"DelayStep\">\r\n" +
                "              <ID>" + System.Guid.NewGuid() + "</ID>\r\n" +
                "              <Duration>-1</Duration>\r\n" +
                "            </Step>\r\n" +
                "          </InnerSteps>\r\n" +
                "          <Iterations>" + iterations + "</Iterations>\r\n" +
                "        </Step>\r\n" +
                "      </InnerSteps>\r\n" +
                "      <SampleLocations>\r\n" +
                "        <HolderInfo>\r\n" +
                "          <Position>" + position + "</Position>\r\n" +
                "        </HolderInfo>\r\n" +
                "      </SampleLocations>\r\n" +
                "      <ADitherRadius>0</ADitherRadius>\r\n" +
                "      <BDitherRadius>0</BDitherRadius>\r\n" +
                "      <CDitherRadius>0</CDitherRadius>\r\n" +
                "      <DitherSpeed>0</DitherSpeed>\r\n" +
                "      <DitherPauseDuration>0</DitherPauseDuration>\r\n" +
                "    </Step>\r\n";
        }

        /// <summary>
        /// Microsteps per millimetre shared by all four entries of Motion_MicrostepsPerMM. As a
        /// static field with an initializer, it is set before SetInstrumentOverrides first reads
        /// it, even though it is declared after the method.
        /// </summary>
        private static double MICROSTEPS_PER_MM = 2519.68;
    }
}
