/*
 * Bit flags for the fault conditions the instrument controller reports; several can be set
 * together, for example BathLow | FlowRateLow = 0x0300.
 */
using System;

namespace Taldarix.Common
{
    [Flags]
    public enum InstrumentControllerError
    {
        None = 0x0000,
        SupplyReservoirEmpty = 0x0001,
        WasteReservoirFull = 0x0002,
        UVIntensityLow = 0x0004,
        WaterPressureTooHigh = 0x0008,
        WaterPressureTooLow = 0x0010,
        HumidityHigh = 0x0020,
        CabinetTempHigh = 0x0040,
        CabinetTempLow = 0x0080,
        FlowRateLow = 0x0100,
        BathLow = 0x0200,
        BathHigh = 0x0400,
        WaterWorksFault = 0x0800,
        WaterWorksDisabledByDTR = 0x1000,
        PumpIsStarved = 0x2000,
        WaterWorksOverflow = 0x4000,
        /// <summary>
        /// AllErrors is every bit from 0x0001 to 0x4000 combined with OR.
        /// </summary>
        AllErrors = 0x7FFF
    }
}
