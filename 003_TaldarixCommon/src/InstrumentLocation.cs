/*
 * Named instrument positions, numbered Load 0 to Start 5 by order, each with a Description label
 * such as RFID Scan.
 */
using System.ComponentModel;

namespace Taldarix.Common
{
    public enum InstrumentLocation
    {
        [Description("Load")]     Load,
        [Description("Service")]  Service,
        [Description("Center")]   Center,
        [Description("RFID Scan")] RFIDScan,
        [Description("Water Adjust")] WaterAdjust,
        [Description("Start")]    Start,
    }
}
