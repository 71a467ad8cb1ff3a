using System;

namespace Taldarix.Common
{
    /// <summary>
    /// Enum that contains the finite state of the States of the Controller
    /// </summary>
    [Flags]
    public enum ControllerStatus
    {
        TreatmentIdle     = 0x0001,
        TreatmentRunning  = 0x0002,
        TreatmentDone     = 0x0004,

        WaterTank1Fault   = 0x0008,
        WaterTank2Fault   = 0x0010,

        WaterLevelFault   = 0x0020,
        StopSwitchPressed = 0x0040,
        TempIsRegulated   = 0x0080,

        Conflicted        = (TreatmentRunning | TreatmentDone),
        Invalid           = (TreatmentIdle | TreatmentRunning | TreatmentDone),
    }
}
