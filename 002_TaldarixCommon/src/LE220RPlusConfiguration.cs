using Taldarix.Common.Interfaces;
using Unity;

namespace Taldarix.Common
{
    /// <summary>
    /// LE220RPlusConfiguration is for the LE220R Plus instrument
    /// Uses settings in LE220PlusConfiguration and overrides the ones below
    /// </summary>
    public static class LE220RPlusConfiguration
    {
        public static void SetInstrumentOverrides()
        {
            LE220PlusConfiguration.SetInstrumentOverrides();

            // Instrument identifier
            InstrumentConfiguration.Instrument = InstrumentType.LE220PR;
            InstrumentConfiguration.Instrument_ScanUsesMotionForTiming = true;
            InstrumentConfiguration.Instrument_TankWidthInMm = 254;
            InstrumentConfiguration.Instrument_TankLengthInMm = 254;
            InstrumentConfiguration.Instrument_PlateDefinitionRequiresValidSignature = false;
            InstrumentConfiguration.Motion_LoadPosition = new Coordinate(100.0, 65.0, 0, 0);
            InstrumentConfiguration.Motion_WaterAdjust = new Coordinate(50.0, 65.0, 0, 0);
        }
    }
}
