/*
 * Talks to an RFID reader and programmer. Discovery, reconnection, tag programming and scanning
 * return Tasks, while controller reset, info and config reads and writes are synchronous Try calls
 * that return a bool.
 */
using System.Threading.Tasks;

namespace Taldarix.Common.Interfaces
{
    public interface IRFIDComm
    {
        Task<bool> DiscoverRFIDProgrammer(bool dropExistingConnectionFirst = false);
        Task<bool> Reconnect();
        /// <summary>
        /// A synchronous check a caller can make before awaiting Reconnect.
        /// </summary>
        bool NeedToReconnect();
        void ResetBitConverterBox();
        Task ProgramTag(IRFIDTag tag, string tagID);
        Task<IRFIDScanResult> ScanTag();
        bool TryResetController();
        bool TryReadControllerInfo(out IAbxControllerInfo info);
        bool TryReadControllerConfig(out string config);
        bool TryWriteControllerConfig();
        bool TryReadTagID(out string id);
        bool TryReadTagData(out string data);
        string ConnectingTo { get;}
        bool ScannerConnected { get; }
        IAbxControllerInfo ControllerInfo { get; }
    }
}
