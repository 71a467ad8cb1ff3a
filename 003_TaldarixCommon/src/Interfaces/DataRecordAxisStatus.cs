using System;

namespace Taldarix.Common.Interfaces
{
    // Constants for the Axis Status
    [Flags]
    public enum DataRecordAxisStatus
    {
        MotorOff = 1 << 0,  //binary value of 0000000000000000000000000000001
        Off_On_Error_Armed = 1 << 1,  //binary value of 0000000000000000000000000000010
        LatchArmed = 1 << 2,  //binary value of 0000000000000000000000000000100
        MakingFinalEcal = 1 << 3,  //binary value of 0000000000000000000000000001000
        StoppingFrom_ST_Or_LimitSwitch = 1 << 4, //binary value of                  0000000000000000000000000010000
        Slewing = 1 << 5, //binary value of                                           0000000000000000000000000100000
        ContourMode = 1 << 6, //binary value of                                       0000000000000000000000001000000
        NegativeDirection = 1 << 7, //binary value of                                 0000000000000000000000010000000
        CoordinatedMode = 1 << 8, //binary value of                                   0000000000000000000000100000000
        HM_Phase2_Done_Or_FI_Issued = 1 << 9, //binary value of                     0000000000000000000001000000000
        HM_Phase1_Done = 1 << 10, //binary value of                                   0000000000000000000010000000000
        HM_In_Progress = 1 << 11, //binary value of                                   0000000000000000000100000000000
        FE_In_Progress = 1 << 12, //binary value of                                   0000000000000000001000000000000
        AbsoluteMode = 1 << 13, //binary value of                                     0000000000000000010000000000000
        AbsoluteOrRelativeMode = 1 << 14, //binary value of                           0000000000000000100000000000000
        MoveInProgress = 1 << 15, //binary value of                                   0000000000000001000000000000000
    }
}
