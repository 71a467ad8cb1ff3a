/*
 * Sets up the process-wide instrument configuration for the LE220PRSC by first applying the
 * LE220Plus settings and then assigning instrument-specific values to the static
 * InstrumentConfiguration properties. Everything it changes is shared static state, so any code
 * that reads InstrumentConfiguration sees these values only after SetInstrumentOverrides has run.
 * The second class holds four XML method definitions as string constants. SetInstrumentOverrides
 * registers all four as the instrument's default templates. Each template is a Method document
 * with nested steps and ends in a Signature element.
 */
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common.Interfaces;
using Unity;

namespace Taldarix.Common
{
    /// <summary>
    /// LE220PRSCConfiguration is for the 4x6 version of the LE220PRSC instrument
    /// Uses settings in LE220PlusConfiguration and overrides the ones below
    /// </summary>
    public static class LE220PRSCConfiguration
    {
        /// <summary>
        /// Builds the configuration in layers. It calls the base LE220Plus setup first, then
        /// assigns values directly to the static properties. The result is a mix: the base settings
        /// stay in place unless a line below assigns the same property again. Calling it more than
        /// once rebuilds the same state, because every value here is either a constant or a newly
        /// created object.
        /// </summary>
        public static void SetInstrumentOverrides()
        {
            // The base call must come first. These assignments replace any value the base call
            // gives to the same properties. If the call moved after them, the base values would
            // overwrite the LE220PRSC ones for any property both set.
            LE220PlusConfiguration.SetInstrumentOverrides();

            // Instrument identifier
            InstrumentConfiguration.Instrument = InstrumentType.LE220PRSC;
            // The flag is set to true here regardless of what the base call set. The LE220RPlus
            // configuration in this document sets it to true as well.
            InstrumentConfiguration.Instrument_ScanUsesMotionForTiming = true;
            // The tank is not square. The width is 286.5 mm and the length is 254 mm, so the width
            // is 32.5 mm greater. The LE220RPlus configuration in this document uses 254 mm for
            // both dimensions.
            InstrumentConfiguration.Instrument_TankWidthInMm = 286.5;
            // The length matches the LE220RPlus configuration, so only the width differs between
            // the two instruments.
            InstrumentConfiguration.Instrument_TankLengthInMm = 254;
            // This instrument requires a valid signature. The LE220RPlus configuration sets this
            // flag to false. All four default templates registered at the end of this method carry
            // a Signature element.
            InstrumentConfiguration.Instrument_PlateDefinitionRequiresValidSignature = true;
            // Picks the Error member of IPValidationRequirementApproach for this instrument. What
            // happens on a failed validation depends on the code that reads this setting.
            InstrumentConfiguration.IPValidationRequirementApproach = IPValidationRequirementApproach.Error;
            // Scan steps are enabled for this instrument. MethodMultipleScans, the first default
            // template registered below, is built around a ScanStep that runs from A1 to A12
            // inside a RepeatStep. The other templates use only treatment and delay steps.
            InstrumentConfiguration.Method_ScanStepSupported = true;
            // A Coordinate here takes four values, the same count as the Motion_ForwardLimits and
            // Motion_AxisRanges lists set at the end of this method. This is the only position in
            // the method whose third value is not zero.
            InstrumentConfiguration.Motion_CenterPosition = new Coordinate(61.0, 56.0, -75.0, 0);
            // The F suffix makes this a float literal, 11.0.
            InstrumentConfiguration.Method_ScanOffset = 11.0F;
            // Sets the base position for RFID scanning. The backoff position further down lies
            // near it, 5.5 greater in the first value and 2 smaller in the second.
            InstrumentConfiguration.Motion_RFIDScanPosition = new Coordinate(39.5, 72.0, 0, 0);
            // Defines twelve retry coordinates, all far smaller in size than the RFID scan
            // position above. The first eight change only the first value: +1 through +4, then -1
            // through -4. The last four change only the second value: +2, +4, -2, -4. Within each
            // group the positive values come before the negative ones, and the list keeps that
            // order.
            InstrumentConfiguration.Motion_RFIDScanRetryPositions = new List<Coordinate>
            {
                new Coordinate(1.0, 0.0, 0, 0),
                new Coordinate(2.0, 0.0, 0, 0),
                new Coordinate(3.0, 0.0, 0, 0),
                new Coordinate(4.0, 0.0, 0, 0),
                new Coordinate(-1.0, 0.0, 0, 0),
                new Coordinate(-2.0, 0.0, 0, 0),
                new Coordinate(-3.0, 0.0, 0, 0),
                new Coordinate(-4.0, 0.0, 0, 0),
                new Coordinate(0.0, 2.0, 0, 0),
                new Coordinate(0.0, 4.0, 0, 0),
                new Coordinate(0.0, -2.0, 0, 0),
                new Coordinate(0.0, -4.0, 0, 0)
            };
            // The backoff position sits next to the RFID scan position. Taking the differences
            // from the scan position (39.5, 72.0), this point is 45.0 - 39.5 = 5.5 greater in the
            // first value and 70.0 - 72.0 = -2 in the second.
            InstrumentConfiguration.Motion_RFIDBackoffPosition = new Coordinate(45.0, 70.0, 0, 0);
            // The first value, 125.0, lies 1.5 below the first forward limit of 126.5 set two
            // lines down. Both are below the first axis range of 130. The LE220RPlus configuration
            // uses 100.0 here, 25 less, matching a 25 mm difference in stated tank width that is
            // smaller than the 32.5 mm actual difference.
            InstrumentConfiguration.Motion_LoadPosition = new Coordinate(125.0, 65.0, 0, 0);
            // The first value is 75.0, which is 25 more than the 50.0 the LE220RPlus configuration
            // uses. The shift is the same as the one applied to the load position. The second
            // value, 65.0, is shared with the load position in both configurations.
            InstrumentConfiguration.Motion_WaterAdjust = new Coordinate(75.0, 65.0, 0, 0);
            // The array literal mixes integer and decimal literals, so C# infers double[], and
            // ToList turns it into a List<double>. The list holds four limits. Each one is below
            // the matching entry in Motion_AxisRanges: 126.5 < 130, 87 < 105, 0.5 < 105, and 102.5
            // < 152.4. The third limit, 0.5, is close to zero.
            InstrumentConfiguration.Motion_ForwardLimits = new[] { 126.5, 87, 0.5, 102.5 }.ToList();
            // The int literals are widened to double because of 4 * 38.1, so the array is
            // double[]. That product is evaluated at compile time in floating point and comes to
            // about 152.4, not exactly 152.4. The list keeps the same four-entry order as the
            // forward limits.
            InstrumentConfiguration.Motion_AxisRanges = new[] { 130, 105, 105, 4 * 38.1 }.ToList();
            // Registers the four template strings in this order: multiple scans, each column,
            // multiple columns, time course. The time-course template holds six ProcessSteps for
            // A1 to A6, with repeat iterations of 1 to 6. The each-column and multiple-columns
            // templates both list all twelve positions, A1 to A12. This assignment replaces the
            // list as a whole, so no template set by the base call is kept.
            InstrumentConfiguration.Method_DefaultTemplates = new[] { LE220PRSC_DefaultTemplates.MethodMultipleScans, LE220PRSC_DefaultTemplates.MethodEachColumn, LE220PRSC_DefaultTemplates.MethodMultipleColumns, LE220PRSC_DefaultTemplates.MethodEachColumnTimeCourse }.ToList();
        }
    }

    /// <summary>
    /// Default templates for the LE220PRSC
    /// </summary>
    public static class LE220PRSC_DefaultTemplates
    {
        /// <summary>
        /// Initial method with 12 scans.
        /// </summary>
        public const string MethodMultipleScans = @"<?xml version=""1.0"" encoding =""utf-8"" ?>
<Method xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Name>Multiple Scans</Name>
  <Version>1</Version>
  <IsTaldarix>false</IsTaldarix>
  <Instrument>LE220PRSC</Instrument>
  <CreationNotes>Multiple scan steps</CreationNotes>
  <RunDegas>true</RunDegas>
  <TempSetpoint>20</TempSetpoint>
  <TempOffset xsi:nil=""true"" />
  <MinRunningTemp>17</MinRunningTemp>
  <MinTempResumeValue>17.5</MinTempResumeValue>
  <MaxRunningTemp>23</MaxRunningTemp>
  <MaxTempResumeValue>22.5</MaxTempResumeValue>
  <CreatedBy />
  <CreatedOn>2022-04-18T15:19:52.0827474-04:00</CreatedOn>
  <LastEditedOn>2022-04-18T15:19:52.0827474-04:00</LastEditedOn>
  <LastEditedBy />
  <Locked>false</Locked>
  <HolderName></HolderName>
  <MethodSteps>
    <Step xsi:type=""RepeatStep"">
      <ID>88d7d41b-a7e1-4c5d-8382-169e898b3243</ID>
      <InnerSteps>
        <Step xsi:type=""ScanStep"">
          <ID>777c65d6-27b9-4b6e-93a0-afc59e1a4c98</ID>
          <PIP>0</PIP>
          <DF>0</DF>
          <CPB>0</CPB>
          <Speed>0</Speed>
          <BDitherRadius>0</BDitherRadius>
          <DitherSpeed>0</DitherSpeed>
          <StartPosition>A1</StartPosition>
          <EndPosition>A12</EndPosition>
          <ScanDirection>Forward</ScanDirection>
        </Step>
      </InnerSteps>
      <Iterations>-1</Iterations>
    </Step>
  </MethodSteps>
  <Signature>v3.0_d4KaIIwGI/qSH0Q+msayL7Fz2wsPU+gIiP6iMFgFizbbp1SE7KHbqGQXytBAd5hN2ZMHts032COdbSVMww+Lug==</Signature>
</Method>";


        /// <summary>
        /// Method that repeats treatment and delay steps for each column.
        /// The instrument plate definition always has 12 columns
        /// It's easier to convert the information to a dictionary when all the keys are defined
        /// </summary>
        public const string MethodEachColumn = @"<?xml version=""1.0"" encoding =""utf-8"" ?>
<Method xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Name>Pulsing for 1 Column</Name>
  <Version>1</Version>
  <IsTaldarix>false</IsTaldarix>
  <Instrument>LE220PRSC</Instrument>
  <CreationNotes>Repeat treat &amp; delay steps for each column</CreationNotes>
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
        <HolderInfo>
          <Position>A2</Position>
        </HolderInfo>
        <HolderInfo>
          <Position>A3</Position>
        </HolderInfo>
        <HolderInfo>
          <Position>A4</Position>
        </HolderInfo>
        <HolderInfo>
          <Position>A5</Position>
        </HolderInfo>
        <HolderInfo>
          <Position>A6</Position>
        </HolderInfo>
        <HolderInfo>
          <Position>A7</Position>
        </HolderInfo>
        <HolderInfo>
          <Position>A8</Position>
        </HolderInfo>
        <HolderInfo>
          <Position>A9</Position>
        </HolderInfo>
        <HolderInfo>
          <Position>A10</Position>
        </HolderInfo>
        <HolderInfo>
          <Position>A11</Position>
        </HolderInfo>
        <HolderInfo>
          <Position>A12</Position>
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
</Method>";


        /// <summary>
        /// Method that treats all columns and then repeats.
        /// </summary>
        public const string MethodMultipleColumns = @"<?xml version=""1.0"" encoding =""utf-8"" ?>
<Method xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Name>Pulsing for Multiple Columns</Name>
  <Version>1</Version>
  <IsTaldarix>false</IsTaldarix>
  <Instrument>LE220PRSC</Instrument>
  <CreationNotes>Treat all columns then repeat</CreationNotes>
  <RunDegas>true</RunDegas>
  <TempSetpoint>20</TempSetpoint>
  <TempOffset xsi:nil=""true"" />
  <MinRunningTemp>17</MinRunningTemp>
  <MinTempResumeValue>17.5</MinTempResumeValue>
  <MaxRunningTemp>23</MaxRunningTemp>
  <MaxTempResumeValue>22.5</MaxTempResumeValue>
  <CreatedBy />
  <CreatedOn>2022-04-18T15:19:14.4453757-04:00</CreatedOn>
  <LastEditedOn>2022-04-18T15:19:14.4453757-04:00</LastEditedOn>
  <LastEditedBy />
  <Locked>false</Locked>
  <HolderName></HolderName>
  <MethodSteps>
    <Step xsi:type=""RepeatStep"">
      <ID>23749d10-3457-41be-9245-edbdfa2eb3f0</ID>
      <InnerSteps>
        <Step xsi:type=""ProcessStep"">
          <ID>e804b3a6-55b1-445f-9c53-497edc15956f</ID>
          <InnerSteps>
            <Step xsi:type=""TreatmentStep"">
              <ID>e732e04b-f034-4641-858e-21fe0ee45099</ID>
              <PIP>0</PIP>
              <DF>0</DF>
              <CPB>0</CPB>
              <Duration>0</Duration>
            </Step>
          </InnerSteps>
          <SampleLocations>
            <HolderInfo>
              <Position>A1</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A2</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A3</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A4</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A5</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A6</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A7</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A8</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A9</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A10</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A11</Position>
            </HolderInfo>
            <HolderInfo>
              <Position>A12</Position>
            </HolderInfo>
          </SampleLocations>
          <ADitherRadius>0</ADitherRadius>
          <BDitherRadius>0</BDitherRadius>
          <CDitherRadius>0</CDitherRadius>
          <DitherSpeed>0</DitherSpeed>
          <DitherPauseDuration>0</DitherPauseDuration>
        </Step>
      </InnerSteps>
      <Iterations>-1</Iterations>
    </Step>
  </MethodSteps>
  <Signature>v3.0_2FFhEWeM1TLrxHHXzTIakHkyXwJTqPS/epx1adhPvdYT1lr8OsPmyARa9f4Y8hfnVxaUyRsGOPSeTI4CudAzZQ==</Signature>
</Method>";


        /// <summary>
        /// Each column repeated several times method for time course.
        /// </summary>
        public const string MethodEachColumnTimeCourse = @"<?xml version=""1.0"" encoding =""utf-8"" ?>
<Method xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Name>Time Course - Pulsing for 1 Column</Name>
  <Version>1</Version>
  <IsTaldarix>false</IsTaldarix>
  <Instrument>LE220PRSC</Instrument>
  <CreationNotes>Treat 6 columns each with a different number of repeat iterations</CreationNotes>
  <RunDegas>true</RunDegas>
  <TempSetpoint>20</TempSetpoint>
  <TempOffset xsi:nil=""true"" />
  <MinRunningTemp>17</MinRunningTemp>
  <MinTempResumeValue>17.5</MinTempResumeValue>
  <MaxRunningTemp>23</MaxRunningTemp>
  <MaxTempResumeValue>22.5</MaxTempResumeValue>
  <CreatedBy />
  <CreatedOn>2022-04-29T16:13:35.3844777-04:00</CreatedOn>
  <LastEditedOn>2022-04-29T16:13:35.3844777-04:00</LastEditedOn>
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
          <Iterations>1</Iterations>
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
          <Iterations>2</Iterations>
        </Step>
      </InnerSteps>
      <SampleLocations>
        <HolderInfo>
          <Position>A2</Position>
        </HolderInfo>
      </SampleLocations>
      <ADitherRadius>0</ADitherRadius>
      <BDitherRadius>0</BDitherRadius>
      <CDitherRadius>0</CDitherRadius>
      <DitherSpeed>0</DitherSpeed>
      <DitherPauseDuration>0</DitherPauseDuration>
    </Step>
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
          <Iterations>3</Iterations>
        </Step>
      </InnerSteps>
      <SampleLocations>
        <HolderInfo>
          <Position>A3</Position>
        </HolderInfo>
      </SampleLocations>
      <ADitherRadius>0</ADitherRadius>
      <BDitherRadius>0</BDitherRadius>
      <CDitherRadius>0</CDitherRadius>
      <DitherSpeed>0</DitherSpeed>
      <DitherPauseDuration>0</DitherPauseDuration>
    </Step>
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
          <Iterations>4</Iterations>
        </Step>
      </InnerSteps>
      <SampleLocations>
        <HolderInfo>
          <Position>A4</Position>
        </HolderInfo>
      </SampleLocations>
      <ADitherRadius>0</ADitherRadius>
      <BDitherRadius>0</BDitherRadius>
      <CDitherRadius>0</CDitherRadius>
      <DitherSpeed>0</DitherSpeed>
      <DitherPauseDuration>0</DitherPauseDuration>
    </Step>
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
          <Iterations>5</Iterations>
        </Step>
      </InnerSteps>
      <SampleLocations>
        <HolderInfo>
          <Position>A5</Position>
        </HolderInfo>
      </SampleLocations>
      <ADitherRadius>0</ADitherRadius>
      <BDitherRadius>0</BDitherRadius>
      <CDitherRadius>0</CDitherRadius>
      <DitherSpeed>0</DitherSpeed>
      <DitherPauseDuration>0</DitherPauseDuration>
    </Step>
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
          <Iterations>6</Iterations>
        </Step>
      </InnerSteps>
      <SampleLocations>
        <HolderInfo>
          <Position>A6</Position>
        </HolderInfo>
      </SampleLocations>
      <ADitherRadius>0</ADitherRadius>
      <BDitherRadius>0</BDitherRadius>
      <CDitherRadius>0</CDitherRadius>
      <DitherSpeed>0</DitherSpeed>
      <DitherPauseDuration>0</DitherPauseDuration>
    </Step>
  </MethodSteps>
  <Signature>v3.0_2FFhEWeM1TLrxHHXzTIakHkyXwJTqPS/epx1adhPvdYT1lr8OsPmyARa9f4Y8hfnVxaUyRsGOPSeTI4CudAzZQ==</Signature>
</Method>";
    }
}
