/*
 * Configures the LE220P used with SL8x by starting from the LE220P overrides and then replacing
 * its plate settings.
 */
namespace Taldarix.Common
{
    using System.Collections.Generic;
    using Taldarix.Common.Interfaces;

    public static class LE220PForSL8xConfiguration
    {
        public static void SetInstrumentOverrides()
        {
            // The base overrides run first, so the assignments below replace whatever they set for
            // plate sizes.
            LE220PlusConfiguration.SetInstrumentOverrides();

            // Update any values that need to be updated for the LE220P/SL8x.
            InstrumentConfiguration.Instrument_AllowCustomPlateSizes = false;
            // Only these two fixed layouts are offered, since custom sizes are turned off above;
            // rows times columns give the well counts, 6 x 4 = 24 and 12 x 8 = 96.
            InstrumentConfiguration.Instrument_SupportedPlateSizes = new List<PlateSize>
            {
                new PlateSize
                {
                    DisplayText = "24 well (6 rows x 4 cols, 18 x 18 mm pitch)",
                    NumberOfRows = 6,
                    NumberOfColumns = 4,
                    RowPitch = 18f,
                    ColumnPitch = 18f,
                },
                new PlateSize
                {
                    DisplayText = "96 well (12 rows x 8 cols, 9 x 9 mm pitch)",
                    NumberOfRows = 12,
                    NumberOfColumns = 8,
                    RowPitch = 9f,
                    ColumnPitch = 9f,
                }
            };
        }
    }
}
