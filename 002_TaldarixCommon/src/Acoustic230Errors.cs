/*
 * Names every fault bit of the 64-bit error word reported by the A-230 instrument. It is a [Flags]
 * enum over ulong, so one value can hold several faults at once. Each member owns exactly one bit,
 * and every one of the 64 bits, from bit 0 through bit 63, is taken by exactly one name, so the
 * enum has no free bit left. Many members carry a DescriptionAttribute with display text and many
 * are tagged HideInTerminal; some carry both and some neither. None, value 0, means no bit is set.
 * A fault is tested with a bitwise AND, for example (errors & PipTooHigh) != 0.
 */
using System;
using System.ComponentModel;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    /// <summary>
    /// This is the error that comes back from the A-230 Instrument.
    /// </summary>
    [Flags]
    public enum Acoustic230Errors : ulong
    {
        /// <summary>
        /// Bit 0, value 1. Bits combine by OR: a word of 0x41 decodes as DoorOrCoverOpenFault (bit
        /// 0) plus MethodWaterTempTooLow (bit 6), and ToString on it lists both names separated by
        /// a comma.
        /// </summary>
        [Description("Door or Cover open")] DoorOrCoverOpenFault = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0001,
        /// <summary>
        /// Bits 1 through 5 are all tagged HideInTerminal and none of them has a Description.
        /// </summary>
        [HideInTerminal] WaterTank1Fault = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0010,
        [HideInTerminal] WaterTank2Fault = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0100,
        [HideInTerminal] LowWaterLevelLegacy = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_1000,
        [HideInTerminal] StopSwitchPressed = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0001_0000,
        [HideInTerminal] MotorsDisabled = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0010_0000,
        /// <summary>
        /// Bits 6 (0x40) and 7 (0x80) form a low/high pair for water temperature measured against
        /// the method limits.
        /// </summary>
        [Description("Water Temperature below the Low Method Limit")] MethodWaterTempTooLow = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0100_0000,
        [Description("Water Temperature above the High Method Limit")] MethodWaterTempTooHigh = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_1000_0000,
        [HideInTerminal] HostCommLost_NotImplemented = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0001_0000_0000,
        [HideInTerminal] WaterNotDegassed_NotImplemented = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0010_0000_0000,
        /// <summary>
        /// Bits 10, 11, 13 and 16 (this one, TempControlUnregulated, TempDefaultSetpoint and
        /// FanFail) carry no attribute at all, so only their member names describe them.
        /// </summary>
        TETempFault = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0100_0000_0000,
        TempControlUnregulated = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_1000_0000_0000,
        /// <summary>
        /// Bits 12, 14 and 15 carry Description text for temperature limits on the instrument
        /// itself and at U39 and U40.
        /// </summary>
        [Description("Measured temperature exceeds the critical min/max limits for the instrument itself")] TempControlFault = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0001_0000_0000_0000,
        TempDefaultSetpoint = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0010_0000_0000_0000,
        [Description("Measured temperature at U39 exceeds specified limit")] OvertempU39Hbridge = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0100_0000_0000_0000,
        [Description("Measured temperature at U40 exceeds specified limit")] OvertempU40Vadj = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_1000_0000_0000_0000,
        FanFail = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0001_0000_0000_0000_0000,

        /// <summary>
        /// Bits 17 through 19 (0x20000, 0x40000 and 0x80000) are all tagged HideInTerminal.
        /// </summary>
        [HideInTerminal, Description("Slow current rise Watchdog Trip has occurred")] WatchdogErrorSlow_DEPRECATED = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0010_0000_0000_0000_0000,
        [HideInTerminal, Description("Fast current rise Watchdog Trip has occurred")] WatchdogErrorFast_DEPRECATED = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0100_0000_0000_0000_0000,
        [HideInTerminal] InvalidVcoFrequency_NotImplemented = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_1000_0000_0000_0000_0000,

        /// <summary>
        /// Bits 20 through 25 form three low/high pairs for frequency, duty factor and cycles per
        /// burst, with the low member on the even bit. For example, FrequencyTooLow is 1 &lt;&lt;
        /// 20 = 0x100000 and FrequencyTooHigh is 1 &lt;&lt; 21.
        /// </summary>
        [Description("Transducer acoustic frequency too low")] FrequencyTooLow = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0001_0000_0000_0000_0000_0000,
        [Description("Transducer acoustic frequency too high")] FrequencyTooHigh = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0010_0000_0000_0000_0000_0000,
        [Description("Duty factor too low")] DutyFactorTooLow = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0100_0000_0000_0000_0000_0000,
        [Description("Duty factor too high")] DutyFactorTooHigh = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_1000_0000_0000_0000_0000_0000,
        [Description("Cycles per burst (CPB) too low")] CyclesPerBurstTooLow = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0001_0000_0000_0000_0000_0000_0000,
        [Description("Cycles per burst (CPB) too high")] CyclesPerBurstTooHigh = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0010_0000_0000_0000_0000_0000_0000,
        /// <summary>
        /// Bit 26, tagged HideInTerminal, sits between the cycles-per-burst pair and PipTooHigh.
        /// </summary>
        [HideInTerminal] ZeroAdjustDacCalPwdUpTestWarn = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_0100_0000_0000_0000_0000_0000_0000,

        /// <summary>
        /// Bit 27, value 0x8000000.
        /// </summary>
        [Description("Programmed Peak Incident Power (PIP) too high")] PipTooHigh = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0000_1000_0000_0000_0000_0000_0000_0000,

        /// <summary>
        /// Bits 28 through 35 cover the reservoirs, UV light, pressure, humidity and the external
        /// chiller. Values from bit 32 (PressureTooLow, 0x100000000) onward do not fit in 32 bits,
        /// so a cast to int or uint drops them.
        /// </summary>
        [Description("Water supply reservoir is empty")] ResSupplyEmpty = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0001_0000_0000_0000_0000_0000_0000_0000,
        [Description("Water waste reservoir is full")] ResWasteFull = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0010_0000_0000_0000_0000_0000_0000_0000,
        [Description("UV Light fault")] UvDetectFault = 0b_0000_0000_0000_0000_0000_0000_0000_0000_0100_0000_0000_0000_0000_0000_0000_0000,
        [Description("Water pressure too high")] PressureTooHigh = 0b_0000_0000_0000_0000_0000_0000_0000_0000_1000_0000_0000_0000_0000_0000_0000_0000,
        [Description("Water pressure too low")] PressureTooLow = 0b_0000_0000_0000_0000_0000_0000_0000_0001_0000_0000_0000_0000_0000_0000_0000_0000,
        [Description("Humidity too high")] HumidityTooHigh = 0b_0000_0000_0000_0000_0000_0000_0000_0010_0000_0000_0000_0000_0000_0000_0000_0000,
        [HideInTerminal] CabTempTooHigh_NotImplemented = 0b_0000_0000_0000_0000_0000_0000_0000_0100_0000_0000_0000_0000_0000_0000_0000_0000,
        [Description("WCS error")] ExtChillerError = 0b_0000_0000_0000_0000_0000_0000_0000_1000_0000_0000_0000_0000_0000_0000_0000_0000,

        /// <summary>
        /// Bits 36 through 39 hold water level low/high, a HideInTerminal overflow bit and the
        /// adjustment timeout.
        /// </summary>
        [Description("Water Level too low")]AWaterlevelLowFault = 0b_0000_0000_0000_0000_0000_0000_0001_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [Description("Water Level too high")]AWaterlevelHighFault = 0b_0000_0000_0000_0000_0000_0000_0010_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [HideInTerminal] WaterWorksOverflow_NotImplemented = 0b_0000_0000_0000_0000_0000_0000_0100_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [Description("Water adjustment timeout")] WaterAdjustTimeout = 0b_0000_0000_0000_0000_0000_0000_1000_0000_0000_0000_0000_0000_0000_0000_0000_0000,

        /// <summary>
        /// Bits 40, 42 and 43 are named Available1 to Available3 and, together with bit 41, are
        /// tagged HideInTerminal. Because they are named, ToString still decodes them by name.
        /// </summary>
        [HideInTerminal] Available1 = 0b_0000_0000_0000_0000_0000_0001_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [HideInTerminal] MotionFault_NotImplemented = 0b_0000_0000_0000_0000_0000_0010_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [HideInTerminal] Available2 = 0b_0000_0000_0000_0000_0000_0100_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [HideInTerminal] Available3 = 0b_0000_0000_0000_0000_0000_1000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        /// <summary>
        /// Bits 44 through 46 carry neither Description nor HideInTerminal; bit 47 is
        /// HideInTerminal only.
        /// </summary>
        McuTemperatureTooHigh = 0b_0000_0000_0000_0000_0001_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        BatteryVoltageLow = 0b_0000_0000_0000_0000_0010_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        PowerSupplyMeasError = 0b_0000_0000_0000_0000_0100_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [HideInTerminal] WaterTank3Fault_NotImplemented = 0b_0000_0000_0000_0000_1000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        /// <summary>
        /// In bits 48 through 51, bit 50 (ValveLeakError) is the only one of the four with a
        /// Description; the other three are HideInTerminal.
        /// </summary>
        [HideInTerminal] EStop_NotImplemented = 0b_0000_0000_0000_0001_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [HideInTerminal] FlashWriteError_NotImplemented = 0b_0000_0000_0000_0010_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [Description("Valve leak error")] ValveLeakError = 0b_0000_0000_0000_0100_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [HideInTerminal] ConsumableRejected_NotImplemented = 0b_0000_0000_0000_1000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        /// <summary>
        /// Bits 52 through 56 carry no attributes.
        /// </summary>
        ExpFault = 0b_0000_0000_0001_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        ABathlevelNotAtSetpoint = 0b_0000_0000_0010_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        WdFastSlowPwrUpTestFailed = 0b_0000_0000_0100_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        Pump2SpeedError = 0b_0000_0000_1000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        Pump1SpeedError = 0b_0000_0001_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        /// <summary>
        /// Bit 57 is both HideInTerminal and described, while bit 59 (WatchdogPowerUpTestFailed,
        /// 0x800000000000000) has a Description only.
        /// </summary>
        [HideInTerminal, Description("A current rise Watchdog Trip has occurred")] WatchdogError_DEPRECATED = 0b_0000_0010_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        SpareSensor = 0b_0000_0100_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [Description("Failed the power-up time test of the RF Watchdog")] WatchdogPowerUpTestFailed = 0b_0000_1000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [Description("Chiller Pump Uncontrolled Or Off")]ChillerPumpUnctrlOrOff = 0b_0001_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        AcousticsWdPwrUpTstFail = 0b_0010_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        [Description("Voltage 48v Critically Low")]Voltage48vCriticallyLow = 0b_0100_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        /// <summary>
        /// Bit 63, value 0x8000000000000000, lies above long.MaxValue, so it can exist only because
        /// the underlying type is ulong; an unchecked cast to long turns it negative.
        /// </summary>
        ZeroAdjustDacCalPwdUpTestErr = 0b_1000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000_0000,
        /// <summary>
        /// None is 0 and is declared last. Under [Flags], HasFlag(None) is true for any value, so
        /// test for "no fault" with == None instead.
        /// </summary>
        None = 0,
    }
}
