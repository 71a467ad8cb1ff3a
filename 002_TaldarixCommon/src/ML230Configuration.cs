/*
 * Configures the shared static InstrumentConfiguration for the ML230, a touchscreen unit with an
 * embedded computer, a two-axis stage, RFID reached over the network, automatic water filling and
 * UV light. It first applies StripConfiguration and then overwrites individual settings one by
 * one. Every write goes to the same static properties, so a later SetInstrumentOverrides call
 * replaces these values. Each per-axis list holds two entries: index 0 for the axis named Y and
 * index 1 for Z, matching Motion_YAxis and Motion_ZAxis.
 */
using System.Collections.Generic;

namespace Taldarix.Common
{
    public static class ML230Configuration
    {
        public static void SetInstrumentOverrides()
        {
            // Runs first. It sets only Instrument_SupportedPlateSizes, which this method never
            // assigns, so the 4 and 8 strips stay in place.
            StripConfiguration.SetInstrumentOverrides();

            InstrumentConfiguration.Instrument = Interfaces.InstrumentType.ML230;
            InstrumentConfiguration.Instrument_IsTouchScreen = true;
            InstrumentConfiguration.Taldarix_AutoHideTaskbar = true;
            InstrumentConfiguration.Instrument_MinFirmwareVersion = "9761";
            // Uses AutoSampleSubnet here, where M230Configuration uses InstrumentIP.
            InstrumentConfiguration.IPValidationRequirementApproach = Interfaces.IPValidationRequirementApproach.AutoSampleSubnet;
            InstrumentConfiguration.MethodCreationAndEditingSupported = true;
            InstrumentConfiguration.HasMultipleColumns = false;
            InstrumentConfiguration.Instrument_SupportedInstrumentFamilies = "ML230,UNKNOWN230";
            InstrumentConfiguration.Instrument_HasEmbeddedComputer = true;
            InstrumentConfiguration.UI_MaximizeWindowOnStartup = true;
            InstrumentConfiguration.EmulatedInstrument = Interfaces.InstrumentType.ML230;

            InstrumentConfiguration.Exiting_ConfirmExitWithoutDraining = true;
            InstrumentConfiguration.Water_FillWaterLevel = 25;
            // The emulated start level, 10, is below the fill level, 25.
            InstrumentConfiguration.Water_EmulatedStartLevel = 10;
            InstrumentConfiguration.Water_WaitAfterFillFromEmpty = 5;
            InstrumentConfiguration.Water_WaitAfterFill = 5;
            InstrumentConfiguration.Water_MinimumTemperatureChangeRate = 0.005f;
            InstrumentConfiguration.Water_DrainIfWaterLevelTooLow = true;

            InstrumentConfiguration.Instrument_Cover = CoverType.ManualCover;

            // The cover and transducer axes get -1, while the stage uses indices 0 and 1. The
            // value -1 lies outside the index range of the two-entry per-axis lists below.
            InstrumentConfiguration.Motion_CoverAxis = -1;
            InstrumentConfiguration.Motion_TransducerAxis = -1;

            InstrumentConfiguration.Instrument_ServicePositionSupported = false;

            InstrumentConfiguration.Instrument_ConnectionType = ConnectionType.Ethernet;
            InstrumentConfiguration.Instrument_FrequencyHoppingName = "Hopping";
            InstrumentConfiguration.Instrument_UVLightSupported = true;
            InstrumentConfiguration.Instrument_HandlesHighWaterPressure = true;

            InstrumentConfiguration.Motion_HolderClearOfCoverHeight = 24f;

            // Each Coordinate holds two values, one per configured axis. The RFID scan starts at
            // (0, 0). The retries shift the first value by +2 and then -2, and the backoff moves
            // the second value to -10.
            InstrumentConfiguration.Motion_RFIDScanPosition = new Coordinate(new double[] { 0, 0 });
            List<Coordinate> rfidScanRetryPositions = new List<Coordinate>();
            rfidScanRetryPositions.Add(new Coordinate(new double[] { 2, 0 }));
            rfidScanRetryPositions.Add(new Coordinate(new double[] { -2, 0 }));
            InstrumentConfiguration.Motion_RFIDScanRetryPositions = rfidScanRetryPositions;
            InstrumentConfiguration.Motion_RFIDBackoffPosition = new Coordinate(new double[] { 0, -10 });
            InstrumentConfiguration.Motion_LoadPosition = new Coordinate(new double[] { 0, -5 });
            InstrumentConfiguration.Motion_WaterAdjust = new Coordinate(new double[] { 0, -5});
            // CenterPosition's second value, -42, stays inside that axis's reverse limit of -42.5
            // set below.
            InstrumentConfiguration.Motion_CenterPosition = new Coordinate(new double[] { 0, -42 });
            InstrumentConfiguration.Motion_ServicePosition = new Coordinate(new double[] { 0, 0 });

            InstrumentConfiguration.Motion_ZAxis = 1;
            InstrumentConfiguration.Motion_YAxis = 0;
            // The stage has only two axes, Y at 0 and Z at 1, so X gets -1 like the cover and
            // transducer axes.
            InstrumentConfiguration.Motion_XAxis = -1;
            // With 3200 microsteps per revolution and 1259.84 per mm, 3200 / 1259.84 ≈ 2.54, so by
            // these two settings one revolution moves about 2.54 mm on each axis.
            InstrumentConfiguration.Motion_MicrostepsPerMM = new List<double>() { 1259.84, 1259.84 };
            InstrumentConfiguration.Motion_MicrostepsPerRev = new List<double>() { 3200, 3200 };
            InstrumentConfiguration.Motion_AxisRadii = new List<double>() { 5 };
            InstrumentConfiguration.Motion_MicrostepsPerEncoderCounts = new List<double>() { 0, 6.4 };
            // Motion_NumberOfAxes must match the two entries in each per-axis list, and the two
            // axis names that are filled in.
            InstrumentConfiguration.Motion_NumberOfAxes = 2;
            InstrumentConfiguration.Motion_FirstAxisName = "Y";
            InstrumentConfiguration.Motion_SecondAxisName = "Z";
            InstrumentConfiguration.Motion_ThirdAxisName = "";
            InstrumentConfiguration.Motion_FourthAxisName = "";
            // Y may travel from -4.98 to 5 and Z from -42.5 to 0.5. Every stage position above
            // falls inside these limits, for example LoadPosition (0, -5).
            InstrumentConfiguration.Motion_ForwardLimits = new List<double>() { 5, .5 };
            InstrumentConfiguration.Motion_ReverseLimits = new List<double>() { -4.98, -42.5 };
            InstrumentConfiguration.Motion_AxisRanges = new List<double>() { 5.0, 48.0 };
            InstrumentConfiguration.Motion_MotorTypes = new List<double>() { 2, 2.5 };
            // Neither axis is marked as having an encoder installed.
            InstrumentConfiguration.Motion_EncoderInstalled = new List<double>() { 0, 0 };
            InstrumentConfiguration.Motion_EncoderOrientations = new List<double>() { 0, 13 };
            InstrumentConfiguration.Motion_StageOrientations = new List<double>() { 1, -1 };
            InstrumentConfiguration.Motion_AxisGains = new List<double>() { 1, 1 };
            InstrumentConfiguration.Motion_AxisCurrents = new List<double>() { 1, 1 };
            InstrumentConfiguration.Motion_EncoderTestSpeeds = new List<double>() { 4.23, 12.7 };
            InstrumentConfiguration.Motion_EncoderTestDistances = new List<double>() { 4, 4 };
            InstrumentConfiguration.Motion_MovementSpeeds = new List<double>() { 5, 15 };
            InstrumentConfiguration.Motion_Accelerations = new List<double>() { 200, 15.87 };
            InstrumentConfiguration.Motion_Decelerations = new List<double>() { 200, 15.87 };
            InstrumentConfiguration.Motion_MoveAAxisRightBeforeHome = false;
            InstrumentConfiguration.Motion_MoveCAxisDownBeforeHome = false;
            InstrumentConfiguration.Motion_MoveAroundRFIDReader = false;
            InstrumentConfiguration.Motion_AAxisResolution = 1;
            InstrumentConfiguration.Motion_BAxisResolution = 1;
            InstrumentConfiguration.Motion_CAxisResolution = 1;
            // Routine names are given exactly as written, including the leading #.
            InstrumentConfiguration.Motion_HomeRoutineName = "#HOME2";
            InstrumentConfiguration.Motion_DitherRoutineName = "#ADITH2";
            InstrumentConfiguration.Motion_HomeSlowSpeed = new List<double>() { 5, 5 };
            InstrumentConfiguration.Motion_HomeSlowestSpeed = new List<double>() { 2.5, 2.5 };
            // These assignments copy the list references, not the values. Homing and normal moves
            // therefore share one acceleration list and one deceleration list, and changing an
            // entry in either list changes both.
            InstrumentConfiguration.Motion_HomeAccelerations = InstrumentConfiguration.Motion_Accelerations;
            InstrumentConfiguration.Motion_HomeDecelerations = InstrumentConfiguration.Motion_Decelerations;
            InstrumentConfiguration.Motion_ThreeAxisMove = false;
            InstrumentConfiguration.Motion_MoveToLoadAfterHoming = true;

            // Only the A dither is enabled. The default template's process step carries radii for
            // A, B and C, all set to 0.
            InstrumentConfiguration.Method_ADitherSupported = true;
            InstrumentConfiguration.Method_BDitherSupported = false;
            InstrumentConfiguration.Method_CDitherSupported = false;
            // The RFID scan estimate, 6000, is almost twice the move-to-start estimate, 3500, in
            // whatever unit the two share.
            InstrumentConfiguration.Method_RFIDScanTimeEstimate = 6000;
            InstrumentConfiguration.Method_MoveToStartTimeEstimate = 3500;
            InstrumentConfiguration.Method_UV_Light_Off_During_Run = true;

            InstrumentConfiguration.RFID_EmulatedConsumablePartNumber = "520292";

            // Auto-fill and periodic fill are both enabled by default, and a message is shown when
            // periodic fill is off.
            InstrumentConfiguration.Water_AutoFillIsSupported = true;
            InstrumentConfiguration.Water_PeriodicFillDefaultIsEnabled = true;
            InstrumentConfiguration.Water_PeriodicFillShowOffMessage = true;

            InstrumentConfiguration.Acoustic_IP_Address = "192.168.0.22";
            InstrumentConfiguration.Acoustic_Port = 2222;

            InstrumentConfiguration.Motion_IP_Address = "192.168.0.5";
            // RFID is not set to serial communication; an IP address and port are given for it
            // below.
            InstrumentConfiguration.IsRFIDCommSerial = false;
            InstrumentConfiguration.RFID_IP_Address = "192.168.0.7";
            InstrumentConfiguration.RFID_IP_Port = 29;
            InstrumentConfiguration.RFID_CheckForBypass = false;

            InstrumentConfiguration.Downholder_IsSupported = false;

            // Replaces the whole template list with one method. The verbatim string must begin
            // directly with the XML declaration, and its inner quotes are doubled for C#. A
            // process step wraps the repeat of treatment and delay steps, targets sample position
            // A1, and sets all dither values to 0.
            InstrumentConfiguration.Method_DefaultTemplates = new List<string>()
            {
                @"<?xml version=""1.0"" encoding =""utf-8"" ?>
<Method xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Name>Pulsing</Name>
  <Version>1</Version>
  <IsTaldarix>false</IsTaldarix>
  <Instrument>ML230</Instrument>
  <CreationNotes>Repeat treat &amp; delay steps</CreationNotes>
  <RunDegas>true</RunDegas>
  <TempSetpoint>20</TempSetpoint>
  <TempOffset xsi:nil=""true"" />
  <MinRunningTemp>17</MinRunningTemp>
  <MinTempResumeValue>17.5</MinTempResumeValue>
  <MaxRunningTemp>23</MaxRunningTemp>
  <MaxTempResumeValue>22.5</MaxTempResumeValue>
  <CreatedBy />
  <CreatedOn>2022-04-18T15:17:52.7571978-04:00</CreatedOn>
  <LastEditedOn>2022-04-18T15:17:52.7571978-04:00</LastEditedOn>
  <LastEditedBy />
  <Locked>false</Locked>
  <HolderName></HolderName>
  <MethodSteps>
    <Step xsi:type=""ProcessStep"">
      <ID>59fb48aa-b64f-48d2-bc0e-507a650adfbc</ID>
      <InnerSteps>
        <Step xsi:type=""RepeatStep"">
          <ID>b9b320cb-2716-4acf-8d2d-e55ce6b7ad8d</ID>
          <InnerSteps>
            <Step xsi:type=""TreatmentStep"">
              <ID>61cf0675-94cd-4a16-9aa3-ab694b80fcd6</ID>
              <PIP>0</PIP>
              <DF>0</DF>
              <CPB>0</CPB>
              <Duration>0</Duration>
            </Step>
            <Step xsi:type=""DelayStep"">
              <ID>65a2486b-34d4-4b9a-82f6-15c8aa70e098</ID>
              <Duration>-1</Duration>
            </Step>
          </InnerSteps>
          <Iterations>-1</Iterations>
        </Step>
      </InnerSteps>
      <SampleLocations>
        <HolderInfo>
          <Position>A1</Position>
        </HolderInfo>
      </SampleLocations>
      <ADitherRadius>0</ADitherRadius>
      <BDitherRadius>0</BDitherRadius>
      <CDitherRadius>0</CDitherRadius>
      <DitherSpeed>0</DitherSpeed>
      <DitherPauseDuration>0</DitherPauseDuration>
    </Step>
  </MethodSteps>
  <Signature>v3.0_/OygDuTj5E4CI/ToP4oESXOtnrndbYP0efVOEfuNBAEUm7zuJKtTCIjgPHwd4ra0AydQH7iYKO1y+3Qw4tGXLA==</Signature>
</Method>"
            };
        }
    }
}
