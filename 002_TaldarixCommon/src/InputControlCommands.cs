/*
 * Lists instrument commands that send a value or pass data through; most are setters matching
 * getters in ControlCommands, such as SetCirculationSpeed for GetCirculationSpeed.
 */
namespace Taldarix.Common
{
    public enum InputControlCommands
    {
        PassThroughMode,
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
        PrintTerminalDaignostics,
        SetDebugLevel,
        WriteToUART1,
        SetInstrumentSerialNumber,
        SetInstrumentModel,
        SetReplyOptions,
        SetControllerSerialNumber,
        SetDegasSerialNumber,
        /// <summary>
        /// Treatment parameters and temperature limits, mirroring the run settings read back
        /// through ControlCommands.
        /// </summary>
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
        /// <summary>
        /// Calibration gain and offset setters, in the same order as their getters in
        /// ControlCommands.
        /// </summary>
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
        SetFrequencySweepingExcursion
    };
}
