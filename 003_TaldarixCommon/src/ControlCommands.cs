/*
 * Numbers every query and switch command for the instrument controller with a fixed integer,
 * grouped by subsystem: firmware and error reporting, watchdog, power board and transducer
 * calibration, door, light, degas, fountain, simulation and test modes, treatment values,
 * temperature and chiller, water valves and reservoirs, and pumps. Most subsystems follow a
 * Turn...On, Turn...Off, Get... pattern, while values that are written rather than read are
 * numbered separately in InputControlCommands. Every member has an explicit value, so the numbers
 * do not depend on declaration order.
 */
namespace Taldarix.Common
{
    public enum ControlCommands
    {
        /// <summary>
        /// Values run without gaps or duplicates from 0 here to 136 at GetWaterLevel, 137 members
        /// in all, so a new command needs the next unused number, 137; reusing a number would make
        /// two names compare equal.
        /// </summary>
        Firmware_VER =  0,
        PwrBrd_Firmware_VER = 1,
        GetErrorCode = 2,
        AcousticBoardErrorString = 3,
        GetStatusCode = 4,
        GetInternalBoardError = 5,
        RFBoard_ErrorInt = 6,
        RFBoard_ErrorString = 7,

        ClearWatchdog = 8,
        GetWatchdogCause = 9,
        ClearLatchedErrors = 10,
        GetControllerStatus = 11,

        Degas_OnTime = 12,
        Transducer_OnTime = 13,
        ClearTransducer_OnTime = 14,
        GetSupplyVoltage = 15,
        GetActualVoltage = 16,
        GetActualPipWattage = 17,
        GetActualDutyFactor = 18,
        SaveScratchpadFlash = 19, // saves to power board 
        GetCalibrationFlash = 20,
        GetCalibratedCenterValues = 21,    // center frequency, impedance, transducer SN
        SavePowerBoardFlash = 22,

        GetTransducerCenterFrequency = 23, // these 4 add a byte for channel
        GetTransducerImpedance = 24,
        GetTransducerSerialNumber = 25,
        GetPowerBoardSerialNumber = 26,
        GetPowerBoardVersion = 27,
        GetPowerBoardFirmwareVersion = 28,
        GetTransducerModel = 29,	// current transducer model
        GetTransducerAcousticEfficiency = 30,

        GetCalibrationImpedance = 31,

        GetVoltageAdjustDacGain = 32,
        GetVoltageAdjustDacOffset = 33,

        GetISquaredADCGain = 34,
        GetISquaredADCOffset = 35,
        GetRfPowerADCGain = 36,
        GetRfPowerADCOffset = 37,
        GetIntensityScaleGain = 38,
        GetIntensityScaleOffset = 39,
        GetVoltageAdjustAdcGain = 40,
        GetVoltageAdjustAdcOffset = 41,
        GetInputPowerAdcGain = 42,
        GetInputPowerAdcOffset = 43,
        /// <summary>
        /// This setting is switched by two differently named commands, and
        /// GetSupplyOnBetweenTreatments reads it back, instead of the usual On/Off naming.
        /// </summary>
        KeepSupplyOnBetweenTreatments = 44,
        AllowSupplyOffBetweenTreatments = 45,
        GetSupplyOnBetweenTreatments = 46,
        GetTemperatureSensorValues = 47,	// 2 temperature sensors read back
        GetMeasuredVCO = 48,
        GetMeasuredVAdj = 49,
        /// <summary>
        /// Getters here and setters in InputControlCommands are not matched by number:
        /// GetFrequencySweepingPeriod is 50 while SetFrequencySweepingPeriod is 44, even though
        /// GetVoltageAdjustDacGain and SetVoltageAdjustDacGain are both 32.
        /// </summary>
        GetFrequencySweepingPeriod = 50,
        GetFrequencySweepingExcursion = 51,

        Lock_Door = 52,
        UnlockDoor = 53,
        GetDoorState = 54,

        TurnTankLightOn = 55,
        TurnTankLightOff = 56,
        GetLightState = 57,

        TurnDegasOn = 58,
        TurnDegasOff = 59,
       
        
        GetDegasSpeedSetpoint = 60,
        GetDegasSpeed_DAC = 61,
        GetDegasSpeed = 62,
        TurnFountainOn = 63,
        TurnFountainOff = 64,
        GetFountainSpeed = 65,
        GetFountainSpeed_Hz = 66,
        
        
        TurnOnSimulation = 67,
        TurnOffSimulation = 68,

        TurnOnFOE_Mode = 69,
        TurnOffFOE_Mode = 70,
        FOE_ModeStatus = 71,

        TurnOnHB_Test = 72,
        TurnOffHB_Test = 73,
        HB_TestStatus = 74,

        TurnOnMotor = 75,
        TurnOffMotor = 76,
        MotorStatus = 77,

        GetInstrumentSerialNumber = 78,
        GetInstrumentModel = 79,
       	GetReplyOptions = 80,
       
        GetControllerSerialNumber = 81,
        GetControllerBoardVersion = 82,

        GetDegasSerialNumber = 83,

        GetGainAndOffset = 84,

        GetImpedanceValues = 85,



        /// <summary>
        /// BeginTreatment and EndTreatment are the only pair named Begin/End rather than
        /// TurnOn/TurnOff.
        /// </summary>
        BeginTreatment = 86,
        EndTreatment = 87,

        GetPower = 88,
        GetBathTemp = 89,
        GetIntensity = 90,
        GetPIP = 91,
        GetCPB = 92,
        GetDutyFactor = 93,
        GetRunTime = 94,
        GetAdjustableVoltage = 95,

        GetTempSetpoint = 96,
        GetChillerSetpoint = 97,
        TurnOnTempOutput = 98,
        TurnOffTempOutput = 99,
        /// <summary>
        /// From here the trailing hex notes give the same value in hexadecimal, e.g. 100 is 0x64
        /// and 110 is 0x6E.
        /// </summary>
        TempRealTimeStatus = 100, // 0x64 
        Temperature_Error = 101,  // 0x65
        TurnOnChillerRemoteControl = 102, //0x66
        TurnOffChillerRemoteControl = 103,
	    GetChillerRemoteControlState = 104,
	    GetChillerStatus = 105,
        GetStoredBathTemp = 106,
        GetPowerDelivered = 107, //0x6B
        GetTempRegulatingStatus = 108, //0x6C
        GetLowerTempLimit = 109,  //0x6D
        GetUpperTempLimit = 110,  //0X6E

        TurnSupplyOn = 111,  //0x6F this command also activates the backup water system if available
        TurnSupplyOff = 112, // 0x70
        GetSupplyStatus = 113, // 0x71
       	GetSupplyCount = 114,
        ClearSupplyCount = 115, // 0x73

        TurnWasteOn = 116,
        TurnWasteOff = 117,
        GetWasteStatus = 118,
        GetWasteCount = 119,
        ClearWasteCount = 120,

        TurnBypassOn = 121, // 0x79
        TurnBypassOff = 122, // 0x7A
        GetBypassStatus = 123,

        GetSupplyReservoirLevel = 124, // 0x7C
        GetWasteReservoirLevel = 125, // 0x7D

        GetCabinetHumidity = 126,  // 0x7E
        GetCabinetTemperature = 127, // 0x7F
        /// <summary>
        /// 128 (0x80) is the first value above 127, so from here on a value fits in an unsigned
        /// byte but no longer in a signed one.
        /// </summary>
        GetWaterPressure = 128, // 0x80

        TurnCirculationOn = 129,
        TurnCirculationOff = 130,
        GetCirculationSpeed = 131,
            
	    GetPumpOnTime = 132,
        ClearPumpOnTime = 133,
        Get_MS230_Error = 134,  // 0x86
        Get_MS230_Status = 135,  // 0x87
        GetWaterLevel = 136
    };
}
