/*
 * Bit flags that describe how a water level control task ended and which faults it hit. One value
 * can carry several flags; for example, 0x84 reads as UserAborted plus WaterLevelTargetTimeout.
 * Each Description holds the display text for its flag.
 */
using System;
using System.ComponentModel;

namespace Taldarix.Common.Interfaces
{
    [Flags]
    public enum WaterLevelControlFlags
    {
        // lower 3 bits are last state of controller operation
        [Description("Ran to normal completion")]
        NormalCompletion = 0x01,

        [Description("User commanded Task to end")]
        UserEnded = 0x02,

        [Description("User commanded Task to abort")]
        UserAborted = 0x04,

        // fault conditions - errors
        [Description("Internal firmware error")]
        InternalError = 0x08,

        [Description("Bad Control Mode")]
        WaterLevelControlBadMode = 0x10,

        [Description("Level Control inhibited per ERRORS bit(s)")]
        WaterLevelControlInhibited = 0x20,

        [Description("Valves in different state than expected")]
        InconsistentValveState = 0x40,

        [Description("Level hasn't changed to expected soon enough")]
        WaterLevelTargetTimeout = 0x80,

        [Description("Level hasn't changed as fast as expected")]
        WaterLevelChangeTimeout = 0x0100,

        /// <summary>
        /// The chiller faults use the two bits above the level control faults, 0x0200 and 0x0400.
        /// </summary>
        [Description("Chiller fault condition")]
        ChillerInFault = 0x0200,

        [Description("Chiller command attempt timed out")]
        ChillerTimeout = 0x0400,
    }
}
