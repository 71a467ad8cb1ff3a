/*
 * Bit flags returned by a treatment run. Apart from Running, each member is a distinct power of
 * two from 1 up to 524288, so one returned value can carry several outcomes at once, combined with
 * bitwise OR. For example, 2 | 8 = 10 means UserEnded together with InternalError. The Description
 * attributes hold readable text for each outcome.
 */
using System;
using System.ComponentModel;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Possible return codes from RunTreatment.  Matches firmware code.
    /// </summary>
    [Flags]
    public enum RunTreatmentFlags
    {
        /// <summary>
        /// Running is zero and sets no bit, so HasFlag(Running) is true for every value; test for
        /// it by comparing the whole value with zero.
        /// </summary>
        [Description("Treatment Running")]
        Running = 0,
        [Description("Ran to normal completion")]
        NormalCompletion = 1,
        [Description("User commanded Task to end")]
        UserEnded = 2,
        [Description("User commanded Task to abort")]
        UserAborted = 4,
        [Description("Internal firmware error")]
        InternalError = 8,
        [Description("Hardware RF Watchdog is tripped")]
        RfWatchdogError = 16,
        [Description(" Acoustics are inhibited per ERRORS bit(s)")]
        AcousticsInhibited = 32,
        [Description("Argument parameter is out of range (see ERRORS)")]
        ArgParamOutOfRange = 64,
        [Description("Duration is too long for given AF, CPB, and DF")]
        DurationTooLong = 128,
        [Description("Burst Sync out of range for given AF and delay")]
        BurstSyncFailed = 256,
        [Description("Computed Vadj value out of range for DAC")]
        VadjOutOfRange = 512,
        [Description("Acoustics Watchdog error detected while running")]
        AcousticsWatchdogError = 1024,
        [Description("Freq Hopping Excursion limited to step size")]
        FreqHoppingExcursionLimit = 2048,
        [Description("Peak power (PIP) beyond its limit")]
        PeakPowerLimitExceeded = 4096,
        [Description("Average power (PIP * DF) above its limit")]
        AveragePowerLimitExceeded = 8192,
        [Description("Average power (PIP * DF) below its limit")]
        AveragePowerBelowMinimum = 16384,
        [Description("Hardware RF Watchdog did not clear when should")]
        RfWatchdogFailedToClear = 32768,
        [Description("Cycles in period (CPB / DF) exceed Firmware limit")]
        FullPeriodCyclesOutOfRange = 65536,
        [Description("Measured Vadj voltage not as expected")]
        VadjMeasuredVoltageBad = 131072,
        [Description("Measured Power watts not as expected.")]
        PowerMeasuredWattsBad = 262144,
        /// <summary>
        /// The highest flag is bit 19, so every combination fits in a 32-bit int.
        /// </summary>
        [Description("Acoustics are disabled due to board error, will clear after power cycle.")]
        TreatmentOnPermanentlyOff = 524288
    }
}
