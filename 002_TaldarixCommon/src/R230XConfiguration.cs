/*
 * Reuses the R230Configuration settings, then overwrites only Instrument; the base call must run
 * first.
 */
namespace Taldarix.Common
{
    public static class R230XConfiguration
    {
        public static void SetInstrumentOverrides()
        {
            R230Configuration.SetInstrumentOverrides();

            InstrumentConfiguration.Instrument = Interfaces.InstrumentType.R230X;
        }
    }
}
