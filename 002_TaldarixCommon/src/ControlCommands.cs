/*
 * Lists instrument control commands: queries for versions, serial numbers, errors, status,
 * calibration and readings, plus actions that switch, clear or save. Commands that set a value are
 * listed separately in InputControlCommands, and many members here read what a setter there
 * writes, for example GetTempSetpoint and SetTempSetpoint. Members take implicit values by
 * position starting at 0, so inserting or reordering one renumbers every member after it.
 */
namespace Taldarix.Common
{
    public enum ControlCommands
    {
        /// <summary>
        /// Firmware, error, status and watchdog queries, plus clearing of latched errors.
        /// </summary>
        Firmware_VER,
        PwrBrd_Firmware_VER,
        GetErrorCode,
        AcousticBoardErrorString,
        GetStatusCode,
        GetInternalBoardError,
        RFBoard_ErrorInt,
        RFBoard_ErrorString,
        ClearWatchdog,
        GetWatchdogCause,
        ClearLatchedErrors,
        GetControllerStatus,
        /// <summary>
        /// Degas and transducer on-time counters, flash saves, and the calibration, gain and offset
        /// values that have setters in InputControlCommands.
        /// </summary>
        Degas_OnTime,
        Transducer_OnTime,
        ClearTransducer_OnTime,
        SaveScratchpadFlash,
        GetCalibrationFlash,
        GetCalibratedCenterValues,
        SavePowerBoardFlash,
        GetTransducerCenterFrequency,
        GetTransducerImpedance,
        GetTransducerSerialNumber,
        GetPowerBoardSerialNumber,
        GetPowerBoardVersion,
        GetPowerBoardFirmwareVersion,
        GetTransducerModel,
        GetTransducerAcousticEfficiency,
        GetCalibrationImpedance,
        GetVoltageAdjustDacGain,
        GetVoltageAdjustDacOffset,
        GetISquaredADCGain,
        GetISquaredADCOffset,
        GetRfPowerADCGain,
        GetRfPowerADCOffset,
        GetIntensityScaleGain,
        GetIntensityScaleOffset,
        GetVoltageAdjustAdcGain,
        GetVoltageAdjustAdcOffset,
        GetInputPowerAdcGain,
        GetInputPowerAdcOffset,
        KeepSupplyOnBetweenTreatments,
        GetFrequencySweepingPeriod,
        GetFrequencySweepingExcursion,
        /// <summary>
        /// Door, tank light, degas, fountain, simulation, FOE and HB test modes, and motor
        /// switching, each with its status query.
        /// </summary>
        Lock_Door,
        UnlockDoor,
        GetDoorState,
        TurnTankLightOn,
        TurnTankLightOff,
        GetLightState,
        TurnDegasOn,
        TurnDegasOff,
        GetDegasSpeedSetpoint,
        GetDegasSpeed_DAC,
        GetDegasSpeed,
        TurnFountainOn,
        TurnFountainOff,
        GetFountainSpeed,
        GetFountainSpeed_Hz,
        TurnOnSimulation,
        TurnOffSimulation,
        TurnOnFOE_Mode,
        TurnOffFOE_Mode,
        FOE_ModeStatus,
        TurnOnHB_Test,
        TurnOffHB_Test,
        HB_TestStatus,
        TurnOnMotor,
        TurnOffMotor,
        MotorStatus,
        GetInstrumentSerialNumber,
        GetInstrumentModel,
        GetReplyOptions,
        GetControllerSerialNumber,
        GetControllerBoardVersion,
        GetDegasSerialNumber,
        GetGainAndOffset,
        GetImpedanceValues,
        /// <summary>
        /// Treatment start and end, followed by the readings and settings of a run.
        /// </summary>
        BeginTreatment,
        EndTreatment,
        GetPower,
        /// <summary>
        /// Bath temperature, setpoint, chiller and temperature limit commands.
        /// </summary>
        GetBathTemp,
        GetIntensity,
        GetPIP,
        GetCPB,
        GetDutyFactor,
        GetRunTime,
        GetAdjustableVoltage,
        GetTempSetpoint,
        GetChillerSetpoint,
        TurnOnTempOutput,
        TurnOffTempOutput,
        TempRealTimeStatus,
        Temperature_Error,
        TurnOnChillerRemoteControl,
        TurnOffChillerRemoteControl,
        GetChillerRemoteControlState,
        GetChillerStatus,
        GetStoredBathTemp,
        GetPowerDelivered,
        GetTempRegulatingStatus,
        GetLowerTempLimit,
        GetUpperTempLimit,
        /// <summary>
        /// Supply, waste and bypass valves, each with on, off and status commands; supply and waste
        /// also have a count that can be cleared.
        /// </summary>
        TurnSupplyOn,
        TurnSupplyOff,
        GetSupplyStatus,
        GetSupplyCount,
        ClearSupplyCount,
        TurnWasteOn,
        TurnWasteOff,
        GetWasteStatus,
        GetWasteCount,
        ClearWasteCount,
        TurnBypassOn,
        TurnBypassOff,
        GetBypassStatus,
        /// <summary>
        /// Reservoir, cabinet and water pressure readings, circulation commands, and the bath water
        /// level query.
        /// </summary>
        GetSupplyReservoirLevel,
        GetWasteReservoirLevel,
        GetCabinetHumidity,
        GetCabinetTemperature,
        GetWaterPressure,
        TurnCirculationOn,
        TurnCirculationOff,
        GetCirculationSpeed,
        GetPumpOnTime,
        ClearPumpOnTime,
        Get_MS230_Error,
        Get_MS230_Status,
        GetWaterLevel
    }
}
