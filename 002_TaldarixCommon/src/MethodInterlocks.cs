using System;

namespace Taldarix.Common
{
    /// <summary>
    /// Enum describing Method interlocks that get encoded in the SPWR_STAT reply from the powerboard.
    /// </summary>
    [Flags]
    public enum MethodInterlocks
    {
        None                     = 0,
        DoorOrCoverOpen          = 1 << 0,
        LightCurtainCrossed      = 1 << 1,
        HumidityTooHigh          = 1 << 2,
        WaterTank1Fault          = 1 << 3,
        WaterTank2Fault          = 1 << 4,
        StopSwitchPressed        = 1 << 5,
        MotorsDisabled           = 1 << 6,
        WaterLevelTooHigh        = 1 << 7,
        WaterLevelTooLow         = 1 << 8,
        TemperatureControlFault  = 1 << 9
    }
}
