/*
 * Writes M230 values into the shared static InstrumentConfiguration, where any later read of those
 * properties sees them. It sets an Ethernet, touchscreen, manual-cover instrument and turns off
 * scheduling, the periodic task runner, all three dither axes, RFID, the downholder and the
 * service position. It sets no motion values and calls neither StripConfiguration nor
 * PlateConfiguration, so every property it does not assign keeps its earlier value. All setup
 * methods write the same static properties, so the one that runs last decides each shared value.
 */
using System.Collections.Generic;

namespace Taldarix.Common
{
    public class M230Configuration
    {
        public static void SetInstrumentOverrides()
        {
            // Instrument here and EmulatedInstrument below are separate settings, so changing the
            // model means changing both.
            InstrumentConfiguration.Instrument = Interfaces.InstrumentType.M230;
            InstrumentConfiguration.Instrument_IsTouchScreen = true;
            InstrumentConfiguration.Instrument_MinFirmwareVersion = "9761";
            InstrumentConfiguration.IPValidationRequirementApproach = Interfaces.IPValidationRequirementApproach.InstrumentIP;
            InstrumentConfiguration.MethodCreationAndEditingSupported = true;
            InstrumentConfiguration.HasMultipleColumns = false;
            // Both supported families go into one comma-separated string rather than a list.
            InstrumentConfiguration.Instrument_SupportedInstrumentFamilies = "M230,UNKNOWN230";
            InstrumentConfiguration.EmulatedInstrument = Interfaces.InstrumentType.M230;

            InstrumentConfiguration.UI_MaximizeWindowOnStartup = true;
            InstrumentConfiguration.Water_MinimumTemperatureChangeRate = 0.005f;

            InstrumentConfiguration.Taldarix_OverrideChillerConnection = true;

            InstrumentConfiguration.Instrument_Cover = CoverType.ManualCover;
            InstrumentConfiguration.Instrument_ServicePositionSupported = false;

            InstrumentConfiguration.Instrument_ConnectionType = ConnectionType.Ethernet;
            InstrumentConfiguration.Instrument_FrequencyHoppingName = "Hopping";
            InstrumentConfiguration.Instrument_UVLightSupported = false;

            // Scheduling and the periodic task runner are turned off here; ML230Configuration
            // never assigns them, so it keeps whatever values they already held.
            InstrumentConfiguration.Schedule_IsSupported = false;
            InstrumentConfiguration.PeriodicTaskRunner_IsEnabled = false;

            InstrumentConfiguration.Method_ADitherSupported = false;
            InstrumentConfiguration.Method_BDitherSupported = false;
            InstrumentConfiguration.Method_CDitherSupported = false;
            InstrumentConfiguration.Method_ConsumableBasedMethodSelectionSupported = false;
            InstrumentConfiguration.Method_UV_Light_Off_During_Run = true;

            InstrumentConfiguration.Acoustic_IP_Address = "192.168.0.22";
            InstrumentConfiguration.Acoustic_Port = 2222;

            // RFID support and bypass checking are both off, and no RFID address or port is set.
            InstrumentConfiguration.RFID_Supported = false;
            InstrumentConfiguration.RFID_CheckForBypass = false;

            InstrumentConfiguration.Downholder_IsSupported = false;

            // Replaces the whole template list with a single method. The verbatim string starts
            // directly with the XML declaration, which XML requires when a declaration is present.
            // Quotes inside are doubled for C#, and &amp; is the XML escape for an ampersand. The
            // repeat step nests a treatment step and a delay step.
            InstrumentConfiguration.Method_DefaultTemplates = new List<string>()
            {
                @"<?xml version=""1.0"" encoding =""utf-8"" ?>
<Method xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Name>M230 Pulsing</Name>
  <Version>1</Version>
  <IsTaldarix>false</IsTaldarix>
  <Instrument>M230</Instrument>
  <CreationNotes>Repeat treat &amp; delay steps</CreationNotes>
  <RunDegas>true</RunDegas>
  <TempSetpoint>20</TempSetpoint>
  <TempOffset xsi:nil=""true"" />
  <MinRunningTemp>17</MinRunningTemp>
  <MinTempResumeValue>17.5</MinTempResumeValue>
  <MaxRunningTemp>23</MaxRunningTemp>
  <MaxTempResumeValue>22.5</MaxTempResumeValue>
  <CreatedBy />
  <CreatedOn>2022-04-20T11:02:07.6863292-04:00</CreatedOn>
  <LastEditedOn>2022-04-20T11:02:07.6863292-04:00</LastEditedOn>
  <LastEditedBy />
  <Locked>false</Locked>
  <MethodSteps>
    <Step xsi:type=""RepeatStep"">
      <ID>3074ef56-afc0-4a67-be76-f21f4db4e28c</ID>
      <InnerSteps>
        <Step xsi:type=""TreatmentStep"">
          <ID>2e1779fe-b283-41dd-9b88-97c30b38cf95</ID>
          <PIP>0</PIP>
          <DF>0</DF>
          <CPB>0</CPB>
          <Duration>0</Duration>
        </Step>
        <Step xsi:type=""DelayStep"">
          <ID>11dc1a81-7dc9-4a24-bbb9-712ebf9dd162</ID>
          <Duration>-1</Duration>
        </Step>
      </InnerSteps>
      <Iterations>-1</Iterations>
    </Step>
  </MethodSteps>
  <Signature>v3.0_IfmUGsc56OJr+Di+HSsUEA4XeIiVmBBOS6kXmIxzudffwIqsMq6UtPm+J/lqPVc3xKehtrN9wWYlu9tzMc0gyw==</Signature>
</Method>"
            };
        }
    }
}
