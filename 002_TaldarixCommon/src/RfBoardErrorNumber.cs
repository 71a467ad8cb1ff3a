/*
 * RF board error bits as [Flags] over int, one per bit from 0 to 15. For example, FrequencyTooLow
 * plus DutyFactorTooHigh reads 256 + 2048 = 0x900.
 */
using System;

namespace Taldarix.Common
{
    [Flags]
    public enum RfBoardErrorNumber
    {
        NoRfError                  = 0,
        OverTemperature_Or_FanFail = 1 << 0,
        WatchdogError              = 1 << 1,
        UnknownPcaState            = 1 << 2,
        InvalidBurstParam          = 1 << 3,
        BadVaCommand               = 1 << 4,
        InvalidVcoFrequency        = 1 << 5,
        InvalidCyclesPerBurst      = 1 << 6,
        InvalidDutyFactor          = 1 << 7,
        FrequencyTooLow            = 1 << 8,
        FrequencyTooHigh           = 1 << 9,
        DutyFactorTooLow           = 1 << 10,
        DutyFactorTooHigh          = 1 << 11,
        CyclesPerBurstTooLow       = 1 << 12,
        CyclesPerBurstTooHigh      = 1 << 13,
        RfShutdownError            = 1 << 14,
        ErrorInVoltage             = 1 << 15,
        /// <summary>
        /// MaxRfErrors, 0xFFFF, equals all sixteen named bits OR'd together, so
        /// HasFlag(MaxRfErrors) holds only when every one of them is set.
        /// </summary>
        MaxRfErrors                = 0xFFFF
    }
}
