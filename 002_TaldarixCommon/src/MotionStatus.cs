/*
 * Combinable motion state bits; Uninitialized is 0, and Homed plus Moving reads 3.
 */
using System;

namespace Taldarix.Common
{
    [Flags]
    public enum MotionStatus
    {
        Uninitialized = 0b_0000_0000,
        Homed = 0b_0000_0001,
        Moving = 0b_0000_0010,
        Dithering = 0b_0000_0100,
    }
}
