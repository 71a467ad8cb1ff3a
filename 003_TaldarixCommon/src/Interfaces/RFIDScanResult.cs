namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The tag (null when none was read) and outcome of an RFID scan
    /// </summary>
    public class RFIDScanResult : IRFIDScanResult
    {
        public RFIDScanResult(IRFIDTag tag, ScanOutcome outcome, string message = "")
        {
            Tag = tag;
            Outcome = outcome;
            Message = message;
        }

        public IRFIDTag Tag { get; }
        public ScanOutcome Outcome { get; }
        public string Message { get; }
    }
}
