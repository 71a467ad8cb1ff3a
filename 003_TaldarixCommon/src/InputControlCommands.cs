/*
 * Numbers the commands that write or send data, mostly Set... counterparts of queries in
 * ControlCommands, plus flash writes, pass-through, diagnostics and debug level. No member has an
 * explicit value, so each takes its position from 0: PassThroughMode is 0, SetIntensity 22 and
 * SetSupplyVoltage 46, and inserting a line shifts every member after it.
 */
namespace Taldarix.Common
{
    public enum InputControlCommands
    {
        /// <summary>
        /// The two members not displayed in the menu still take numbers, 0 here and 14 for
        /// PrintTerminalDaignostics.
        /// </summary>
        PassThroughMode, // Not displayed in menu
        SendPowerBoardCommand,
        WriteToFlash,
        WriteCenterValuesToFlash,
        SetPowerBoardSerialNumber,
        SetTransducerCenterFrequency,
        SetTransducerImpedance,
        SetTransducerSerialNumber,
        SetTransducerModel,
        SetTransducerAcousticEfficiency,
        SetCalibrationImpedance,
        SetDegasSpeedSetpoint,
        SetDegasSpeed_DAC,
        SetFountainSpeed,
        PrintTerminalDaignostics, // Not displayed in menu
        SetDebugLevel,
        WriteToUART1, // used for the aspiration system
        SetInstrumentSerialNumber,
        SetInstrumentModel,
        SetReplyOptions,
        SetControllerSerialNumber,
        SetDegasSerialNumber,
        // treatment parameters
        SetIntensity,
        SetPIP,
        SetCPB,
        SetDutyFactor,
        SetRunTime,
        SetAdjustableVoltage,
        SetTempSetpoint,
        SetLowerTempLimit,
        SetUpperTempLimit,
        SetCirculationSpeed,
        SetVoltageAdjustDacGain,
        SetVoltageAdjustDacOffset,
        SetISquaredADCGain,
        SetISquaredADCOffset,
        SetRfPowerADCGain,
        SetRfPowerADCOffset,
        SetIntensityScaleGain,
        SetIntensityScaleOffset,
        SetVoltageAdjustAdcGain,
        SetVoltageAdjustAdcOffset,
        SetInputPowerAdcGain,
        SetInputPowerAdcOffset,
        SetFrequencySweepingPeriod,
        SetFrequencySweepingExcursion,
        SetSupplyVoltage,
    };
}
