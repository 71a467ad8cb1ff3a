/*
 * Motion fault bits that can be combined; None is 0, and HomingFailed plus DitherFailed reads
 * 0x05.
 */
using System;

namespace Taldarix.Common
{
    [Flags]
    public enum MotionError
    {
        None = 0b_0000_0000,
        HomingFailed = 0b_0000_0001,
        DestinationNotReached = 0b_0000_0010,
        DitherFailed = 0b_0000_0100,
        InvalidEncoderPositionIgnored = 0b_0000_1000,
    }
}
