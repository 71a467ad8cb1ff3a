/*
 * The read-only result of a tag scan: the tag, its ScanOutcome and a message.
 */
namespace Taldarix.Common.Interfaces
{
    public interface IRFIDScanResult
    {
        IRFIDTag Tag { get; }
        ScanOutcome Outcome { get; }
        string Message { get; }
    }
}
