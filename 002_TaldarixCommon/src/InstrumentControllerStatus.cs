/*
 * Bit flags for which valves and the UV light are on; 0x0F sets all four.
 */
using System;

namespace Taldarix.Common
{
    [Flags]
    public enum InstrumentControllerStatus
    {
        AllValvesAndUVOff = 0, //Default state
        SupplyValveOn = 0x01,
        WasteValveOn = 0x02,
        BypassValveOn = 0x04,
        UVOn = 0x08,
        AllValvesAndUVOn = 0x0F
    }
}
