using System.Threading;
using System.Threading.Tasks;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// A handheld RFID reader as HandheldRFIDManager drives it (ProMagHandheldRFID, or its emulator)
    /// </summary>
    public interface IHandheldRFID
    {
        IRFIDTag CurrentTag { get; }
        bool Connected { get; }
        bool LastCommandSucceeded { get; }
        bool IsInitializing { get; }

        Task<IHandheldDiscoveryResult> TestForHandheldRFID(string port);
        Task<bool> Init();
        Task<bool> TryPingHandheldDevice();
        Task<bool> TrySoundBeeper(int numBeeps);
        Task<IRFIDScanResult> ScanTag(CancellationToken token, bool logAtInfoLevel = true);
        void Disconnect();
    }

    /// <summary>
    /// The emulated handheld reports the part number it is given
    /// </summary>
    public interface IHandheldRFID_Emulator : IHandheldRFID
    {
        int PartNumber { get; set; }
    }
}
