/*
 * Flags marking which axis encoders are installed, one bit per axis.
 */
using System;

namespace Taldarix.Common.Interfaces
{
    [Flags]
    public enum EncoderInstallState
    {
        /// <summary>
        /// Zero means none installed; all four axes together give 15.
        /// </summary>
        NoneInstalled = 0,
        A_AxisInstalled = 1 << 0,
        B_AxisInstalled = 1 << 1,
        C_AxisInstalled = 1 << 2,
        D_AxisInstalled = 1 << 3,
    }
}
