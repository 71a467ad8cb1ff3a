using System.Threading;
using System.Threading.Tasks;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The handheld RFID reader: discovery, capture and tag scans (Taldarix.RFIDManager.HandheldRFIDManager).
    /// </summary>
    public interface IHandheldRFIDManager
    {
        bool IsSupported { get; set; }

        bool UsingHandheld { get; set; }

        bool HandheldRFID_IsInitializing { get; }

        bool HandheldRFID_Detected { get; }

        bool HandheldRFID_Connected { get; }

        bool HandheldRFID_Captured { get; set; }

        bool HandheldRFID_Available { get; set; }

        bool HandheldRFID_DiscoveryAttempted { get; }

        HandheldScanningState State { get; }

        bool LastCommandSucceeded { get; }

        IHandheldDiscoveryResult LastHandheldDiscoveryResult { get; set; }

        Task<IHandheldDiscoveryResult> TestForHandheld(string port = "");

        Task<CaptureReleaseOutcome> ToggleHandheldRFIDCapture(bool capture);

        CheckUsageDelegate CheckConsumableUsage { get; set; }

        Task<IRFIDScanResult> ScanTag(CancellationToken token, HolderPosition position, bool logAtInfoLevel = true);
    }
}
