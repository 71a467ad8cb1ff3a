using System;

namespace Taldarix.Common.Interfaces
{
    [Flags]
    public enum Chiller220StatusFlags
    {
        None = 0,
        TankLevelLow = 1,
        FanFailure = 2,
        PumpFail = 4,
        RTDOpen = 8,
        RTDShort = 16,
        NotOnOrConnected = 32,
        SetpointMismatch = 64,
    }
}
