/*
 * Fills the supported plate sizes with seven grid layouts, from 6 wells up to 1536 wells; only the
 * 96-well and larger layouts set a column and row pitch.
 */
using System.Collections.Generic;

namespace Taldarix.Common
{
    public static class PlateConfiguration
    {
        public static void SetInstrumentOverrides()
        {
            // Assigning a new list replaces any earlier sizes, including strips from
            // StripConfiguration. The pitch halves each time both counts double: 96 = 12 × 8 at 9
            // mm, 384 = 24 × 16 at 4.5 mm, and 1536 = 48 × 32 at 2.25 mm.
            InstrumentConfiguration.Instrument_SupportedPlateSizes = new List<PlateSize>()
            {
                new PlateSize(){ DisplayText = "6 well (3 cols x 2 rows)",                     NumberOfColumns = 3,  NumberOfRows = 2 },
                new PlateSize(){ DisplayText = "8 well (4 cols x 2 rows)",                     NumberOfColumns = 4,  NumberOfRows = 2 },
                new PlateSize(){ DisplayText = "12 well (4 cols x 3 rows)",                    NumberOfColumns = 4,  NumberOfRows = 3 },
                new PlateSize(){ DisplayText = "24 well (6 cols x 4 rows)",                    NumberOfColumns = 6,  NumberOfRows = 4 },
                new PlateSize(){ DisplayText = "96 well (12 cols x 8 rows, 9 x 9 mm pitch)",   NumberOfColumns = 12, NumberOfRows = 8, ColumnPitch = 9f,    RowPitch = 9f },
                new PlateSize(){ DisplayText = "384 well (24 cols x 16 rows, 4.5 x 4.5 mm pitch)", NumberOfColumns = 24, NumberOfRows = 16, ColumnPitch = 4.5f,  RowPitch = 4.5f },
                new PlateSize(){ DisplayText = "1536 well (48 cols x 32 rows, 2.25 x 2.25 mm pitch)", NumberOfColumns = 48, NumberOfRows = 32, ColumnPitch = 2.25f, RowPitch = 2.25f },
            };
        }
    }
}
