/*
 * Identifies the bath's water control scheme; each Description holds its display text, and Unknown
 * is the zero default.
 */
using System.ComponentModel;

namespace Taldarix.Common
{
    public enum WaterControlScheme
    {
		[Description("Unknown")]
        Unknown = 0,
		[Description("2.0")]
        WCS2_0,
        [Description("3.0")]
		WCS3_0,
        [Description("3.05")]
		WCS3_05,
        [Description("3.1")]
		WCS3_1,
		[Description("Internal 1.0")]
		INTERNAL1_0,
		[Description("Temperature only")]
		TemperatureOnly,
		[Description("Evolution")]
		Evolution,
		[Description("Standard")]
		Standard,
		[Description("Digital")]
		Digital,
		[Description("No water control")]
		NoWaterControl,
		[Description("CFF230")]
		CFF230
    }
}
