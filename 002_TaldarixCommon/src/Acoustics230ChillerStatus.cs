/*
 * Decodes the chiller status byte with one [Flags] bit per state; Running together with Ready
 * reads 0x05. No member is 0.
 */
using System;

namespace Taldarix.Common
{
    [Flags]
    public enum Acoustics230ChillerStatus : UInt64
    {
        Running = 0b_0000_0001,
        RemoteControlled = 0b_0000_0010,
        Ready = 0b_0000_0100,
        TemperatureLow = 0b_0000_1000,
        TemperatureHigh = 0b_0001_0000,
        Heating = 0b_0010_0000,
        WarningSet = 0b_0100_0000,
        AlarmSet = 0b_1000_0000,
    }
}
