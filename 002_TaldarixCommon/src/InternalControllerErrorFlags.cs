using System;

namespace Taldarix.Common
{
    
    /// <summary>
    /// Extended controller error bits internal to the Taldarix software.
    /// 
    /// NOTE: These are in the INTERNAL_ERROR register, which is a non-volatile, read only
    ///       copy of the world as seen by the controller.  Values get latched in this register.
    ///       this register is not cleared by power cycling the controller nor by rebooting the system.
    /// </summary>
    [Flags]
    public enum InternalControllerErrorFlags
    {
        /* VA Control Related Error Bits from Controller */
        None =                   0,
        InvalidFrequency =       1 << 0,  // Persistent
        InvalidCyclesPerBurst =  1 << 1,  // Persistent
        InvalidDutyFactor =      1 << 2,  // Persistent
        InvalidIntensity =       1 << 3,  // Persistent
       
        /* Firmware settings not matching what was passed to the VA command */
        WrongResponse =          1 << 4,  // Persistent
       
        /*  Attempted to set both VP and VS */
        Bad_VA_Response =        1 << 5,  // Persistent

        /* Attempted VZ within 50 ms of CW mode */
        Bad_Z_Response =         1 << 6,  // Persistent

        /* CW Mode is tagged as Bad, but, don't know why right now */
        Bad_VP_Response =        1 << 7,

        /* Better than half-cycling is considered bad.  Generally triggered by
           bad line.  */
        Bad_VS_Response =        1 << 8,

        RFBoard_ISR =            1 << 9,

        RFWatchdog =             1 << 10,
       
        RFOverTemperature =      1 << 11,
       
        NullString =             1 << 12,

        HeartbeatTimeout =       1 << 13,
        
        RFCommunications =       1 << 14,
       
        RFBoard =                1 << 15,

        All =                    0xFFFF
    }
}
