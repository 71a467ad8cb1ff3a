using System;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// An instrument that lets its caller handle a door or cover found open when a move to the water adjust position faults
    /// (Taldarix.InstrumentManager.Instrument230).
    /// </summary>
    public interface IDoorOrCoverFaultHandling
    {
        Action CheckForDoorOrCoverOpenHandler { get; set; }

        Action ResumeAfterDoorOrCoverOpenHandler { get; set; }
    }
}
