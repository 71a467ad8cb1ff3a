/*
 * Decodes the chiller's error byte as [Flags] over UInt64. NoErrors is 0, and several faults can
 * be set at once; for example, 0x0C is PumpFailure plus FanFailure.
 */
using System;
using System.ComponentModel;

namespace Taldarix.Common
{
    [Flags]
    public enum Acoustics230ChillerError : UInt64
    {
        [Description("No errors")]
        NoErrors = 0b_0000_0000,
        [Description("Temperature sensor failure")]
        TemperatureSensorFailure = 0b_0000_0001,
        [Description("Tank level is low")]
        TankLevelLow = 0b_0000_0010,
        [Description("Pump failure")]
        PumpFailure = 0b_0000_0100,
        [Description("Fan failure")]
        FanFailure = 0b_0000_1000,
        [Description("Temp outside +/- alarm range (ignored)")]
        TempAlarm = 0b_0001_0000,
        /// <summary>
        /// Bit 5 (0x20) has no member; this one is bit 6 (0x40).
        /// </summary>
        [Description("Pump current is low")]
        PumpCurrentLow = 0b_0100_0000,
        [Description("Coolant flow is low")]
        CoolantFlowLow = 0b_1000_0000,
    }
}
