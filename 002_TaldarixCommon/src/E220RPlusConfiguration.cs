using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    /// <summary>
    /// Stores instrument configuration defaults for E220RPlusConfiguration
    /// for SonoLink.
    /// </summary>
    public class E220RPlusConfiguration
    {
        public static void SetInstrumentOverrides()
        {
            E220PlusConfiguration.SetInstrumentOverrides();
            InstrumentConfiguration.Instrument = InstrumentType.E220PR;
        }
    }
}
