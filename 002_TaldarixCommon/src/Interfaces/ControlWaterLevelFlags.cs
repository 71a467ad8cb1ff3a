/*
 * Bit flags returned by a water-level control run. Every member is a distinct power of two, so
 * several outcomes can be combined in one value with bitwise OR and tested with HasFlag. There is
 * no zero member, so a value of 0 matches no named flag and prints as "0".
 */
using System;
using System.ComponentModel;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Possible return codes from ControlWaterLevel.  Matches firmware code.
    /// </summary>
    [Flags]
    public enum ControlWaterLevelFlags
    {
        [Description("Ran to normal completion")]
        NormalCompletion = 1,
        [Description("User commanded Task to end")]
        UserEnded = 2,
        [Description("User commanded Task to abort")]
        UserAborted = 4,
        [Description("Internal firmware error")]
        InternalError = 8,
        [Description("Bad Control Mode")]
        WaterLevelControlBadMode = 16,
        [Description("Level Control inhibited per ERRORS bit(s)")]
        WaterLevelControlInhibited = 32,
        [Description("Valves in different state than expected")]
        InconsistentValveState = 64,
        /// <summary>
        /// Example: 128 | 256 = 384 sets both timeout flags, and ToString gives
        /// "WaterLevelTargetTimeout, WaterLevelChangeTimeout".
        /// </summary>
        [Description("Level hasn't changed to expected soon enough")]
        WaterLevelTargetTimeout = 128,
        [Description("Level hasn't changed as fast as expected")]
        WaterLevelChangeTimeout = 256,
        [Description("Chiller fault condition")]
        ChillerInFault = 512,
        [Description("Chiller command attempt timed out")]
        ChillerTimeout = 1024,
        [Description("Water Level Control is disabled per the hardware Water System configuration")]
        WaterLevelControlDisabled = 2048
    }
}
