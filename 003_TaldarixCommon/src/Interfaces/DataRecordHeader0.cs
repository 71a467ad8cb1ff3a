using System;

namespace Taldarix.Common.Interfaces
{
    [Flags]
    public enum DataRecordHeader0 
    {
        HasSPlaneData = 1 << 0, //binary value of 0000000000000000000000000000001
        HasTPlaneData = 1 << 1, //binary value of 0000000000000000000000000000010
        HasIOData = 1 << 2, // binary value of 0000000000000000000000000000100        
        UnusedBit1 = 1 << 3, //binary value of 0000000000000000000000000001000
        UnusedBit2 = 1 << 4, // binary value of 0000000000000000000000000010000
        UnusedBit3 = 1 << 5, // binary value of 0000000000000000000000000100000
        UnusedBit4 = 1 << 6, // binary value of 0000000000000000000000001000000     
        MostSignificantBit = 1 << 7 // binary value of 0000000000000000000000010000000
    }
}
