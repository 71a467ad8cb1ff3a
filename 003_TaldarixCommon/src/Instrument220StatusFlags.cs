using System;

namespace Taldarix.Common
{
    [Flags]
    public enum Instrument220StatusFlags : long
    {
        None                        = 0x00000000000,

        SupplyValveOn               = 0x00000000001, 
        WasteValveOn                = 0x00000000002,
        BypassValveOn               = 0x00000000004,
        UVOn                        = 0x00000000008,

        SupplyReservoirEmpty        = 0x00000000100,
        WasteReservoirFull          = 0x00000000200,
        UVIntensityLow              = 0x00000000400,
        WaterPressureTooHigh        = 0x00000000800,
        WaterPressureTooLow         = 0x00000001000,
        HumidityHigh                = 0x00000002000,
        CabinetTempHigh             = 0x00000004000,
        CabinetTempLow              = 0x00000008000,
        FlowRateLow                 = 0x00000010000,
        BathLow                     = 0x00000020000,
        BathHigh                    = 0x00000040000,
        WaterWorksShutDown          = 0x00000080000,
        WaterWorksDisabledByDTR     = 0x00000100000,
        PumpIsStarved               = 0x00000200000,
        WaterWorksOverflow          = 0x00000400000,
        DoorOrCoverOpenFault        = 0x00001000000,
        waterTank1Fault_Error       = 0x00002000000,
        waterTank2Fault_Error       = 0x00004000000,
        RackHolderOpen              = 0x00004000000,   // same as waterTank2
        waterWorksPumpIsOff         = 0x00008000000,
        degasPumpIsOff              = 0x00008000000, // same as waterWorks
        waterLevelLow               = 0x00010000000,
        StopSwitchPressed           = 0x00020000000,
        MotorsDisabled              = 0x00040000000,
        PowerBoardError             = 0x00080000000, // Any error indicates something very bad on the power board which is unlikely to self-recover
        waterTempLow                = 0x00100000000,       // cooling can't recover until the temp is within the limits
        waterTempHigh               = 0x00200000000,
        waterNotDegassed            = 0x00400000000,
        waterLevelHigh              = 0x00800000000,
        PowerBoardDisabledByDTR     = 0x01000000000,
        interlockFault              = 0x02000000000,     // tank cover
        PowerBoardCommError         = 0x08000000000,       // sometimes the power board doesn't respond, even though the AS is in cmUPDATE and the power is allowed to run.   
        tempUnregulated             = 0x10000000000,       // unregulated means it is outside of the normal controlled range
        // This one indicates errors during the temperature control process, unexpected errors.
        TempControlFault            = 0x20000000000,    // there is a bit in the robot210 status for this fault, and a complex set of conditions.
        tempDefaultSetpoint         = 0x40000000000,       // lost commmunications with power board and using a default setpoint of 30C to control instead.
        highestValidFlag            = 0x40000000000,
        LE220plusNotAllowedToStartRun     = 0x090CF000000,
        LE220plusManualResumeConditions   = 0x090EF000000,
        LE220plusPauseConditions          = 0x293EF000000,
        LE220plusPauseAutoFillConditions  = 0x290E7000000,
        All                               = 0x7BFFF7FFF0F,
    }
}
