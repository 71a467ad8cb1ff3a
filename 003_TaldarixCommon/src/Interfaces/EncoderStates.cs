/*
 * Packs a two-bit state for each axis into one flags value: low bit means not in use, high bit out
 * of tolerance, and both bits in tolerance.
 */
using System;

namespace Taldarix.Common.Interfaces
{
    [Flags]
    public enum EncoderStates
    {
        Uninitialized = 0,
        AxisANotInUse       = 1 << 0,
        AxisAOutOfTolerance = 1 << 1,
        /// <summary>
        /// Value 3 contains bits 0 and 1, so HasFlag on either single-bit member also matches in
        /// tolerance.
        /// </summary>
        AxisAInTolerance    = 1 << 1 | 1 << 0,
        AxisBNotInUse       = 1 << 2,
        AxisBOutOfTolerance = 1 << 3,
        AxisBInTolerance    = 1 << 3 | 1 << 2,
        AxisCNotInUse       = 1 << 4,
        AxisCOutOfTolerance = 1 << 5,
        AxisCInTolerance    = 1 << 5 | 1 << 4,
        AxisDNotInUse       = 1 << 6,
        AxisDOutOfTolerance = 1 << 7,
        AxisDInTolerance    = 1 << 7 | 1 << 6
    }
}
