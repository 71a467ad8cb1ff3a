using System;

namespace Taldarix.Common.Interfaces
{
    // Constants for the Coordinated Status
    [Flags]
    public enum DataRecordCoordinatedStatus
    {
        UnusedBit1 = 1 << 0,  //binary value of                     0000000000000000000000000000001
        UnusedBit2 = 1 << 1,  //binary value of                     0000000000000000000000000000010
        UnusedBit3 = 1 << 2,  //binary value of                     0000000000000000000000000000100
        MakingFinalEcal = 1 << 3,  //binary value of                0000000000000000000000000001000
        StoppingFrom_ST_Or_LimitSwitch = 1 << 4,  //binary value of 0000000000000000000000000010000
        Slewing = 1 << 5,        //binary value of                  0000000000000000000000000100000
        UnusedBit4 = 1 << 6,  //binary value of                     0000000000000000000000001000000
        UnusedBit5 = 1 << 7,  //binary value of                     0000000000000000000000010000000
        UnusedBit6 = 1 << 8,  //binary value of                     0000000000000000000000100000000
        UnusedBit7 = 1 << 9,  //binary value of                     0000000000000000000001000000000
        UnusedBit8 = 1 << 10,  //binary value of                    0000000000000000000010000000000
        UnusedBit9 = 1 << 11,  //binary value of                    0000000000000000000100000000000
        UnusedBit10 = 1 << 12,  //binary value of                   0000000000000000001000000000000
        UnusedBit11 = 1 << 13,  //binary value of                   0000000000000000010000000000000
        UnusedBit12 = 1 << 14,  //binary value of                   0000000000000000100000000000000
        MoveInProgress = 1 << 15,  //binary value of                0000000000000001000000000000000
    }
}
