/*
 * Replaces the supported plate sizes with two single-column strips of 4 and 8 rows.
 * ML230Configuration calls this before its own settings.
 */
using System.Collections.Generic;

namespace Taldarix.Common
{
    public static class StripConfiguration
    {
        public static void SetInstrumentOverrides()
        {
            InstrumentConfiguration.Instrument_SupportedPlateSizes = new List<PlateSize>()
            {
                new PlateSize(){ DisplayText = "4 strip", NumberOfColumns = 1, NumberOfRows = 4 },
                new PlateSize(){ DisplayText = "8 strip", NumberOfColumns = 1, NumberOfRows = 8 },
            };
        }
    }
}
