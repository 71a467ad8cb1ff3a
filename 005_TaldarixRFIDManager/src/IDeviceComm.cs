using System;
using System.Threading.Tasks;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// Abstraction of low-level operations of communications device.
    /// </summary>
    public interface IDeviceComm
    {
        bool Write(byte[] message);
        Task<byte[]> ReadAsync(int numBytesToRead, Func<byte[], bool> checkReplyIsComplete);
    }
}
