/*
 * Extends IRFIDComm with a settable part-number string for emulation.
 */
using Taldarix.Common.Interfaces;


namespace Taldarix.RFIDManager
{
    public interface IIRFIDCommEmulator : IRFIDComm
    {
        string EmulatedPartNumber { get; set; }
    }
}
