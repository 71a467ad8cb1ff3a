using System;

namespace Taldarix.Common
{
    /// <summary>
    /// The types of events to report in Cab Log for A230. Enum is combinatorial, can specify multiple flags.
    /// Parameter change and Treatment events also get reported to Cab log, but not from this control.
    /// </summary>
    [Flags]
    public enum Acoustic230ParamClass : ulong
    {
        None                = 0b_0000_0000_0000_0000_0000_0000_0000_0001,
        ParameterChangeEvents = 0b_0000_0000_0000_0000_0000_0000_0000_0010,
        TreatmentEvents     = 0b_0000_0000_0000_0000_0000_0000_0000_0100,
        WaterControlEvents  = 0b_0000_0000_0000_0000_0000_0000_0000_1000,
    }
}
