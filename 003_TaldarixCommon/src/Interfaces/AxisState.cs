/*
 * Flags describing an axis's condition; each member is one bit, so members combine.
 */
using System;

namespace Taldarix.Common.Interfaces
{
    [Flags]
    public enum AxisState
    {
        PositionNotLatched  = 1 << 0,
        HomeTriggered       = 1 << 1,
        ReverseLimitInactive= 1 << 2,
        ForwardLimitInactive= 1 << 3,
        /// <summary>
        /// Bit 4 has no member, so MotorOff is 32, not 16.
        /// </summary>
        MotorOff            = 1 << 5,
        ErrorLimitExceeded  = 1 << 6,
        InMotion            = 1 << 7,
        ParseError          = 1 << 8
    }
}
