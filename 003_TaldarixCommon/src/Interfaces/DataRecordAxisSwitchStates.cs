using System;

namespace Taldarix.Common.Interfaces
{
    // Constants for the Axis Switch States
    [Flags]
    public enum DataRecordAxisSwitchStates
    {
        SM_JumperInstalled = 1 << 0,  //binary value of 0000000000000000000000000000001
        HomeInputInactive = 1 << 1,  //binary value of 0000000000000000000000000000010
        ReverseLimitInactive = 1 << 2,  //binary value of 0000000000000000000000000000100
        ForwardLimitInactive = 1 << 3,  //binary value of 0000000000000000000000000001000
        UnusedBit1 = 1 << 4, //binary value of                  0000000000000000000000000010000
        UnusedBit2 = 1 << 5, //binary value of                  0000000000000000000000000100000
        NoLatchInput = 1 << 6, //binary value of                0000000000000000000000001000000
        LatchHasNotOccurred = 1 << 7, //binary value of         0000000000000000000000010000000
    }
}
