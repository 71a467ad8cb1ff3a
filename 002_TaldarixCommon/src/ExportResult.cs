/*
 * Result of IDiagnosticInfoManager.Export; Success is 0, and therefore also the default.
 */
namespace Taldarix.Common
{
    public enum ExportResult
    {
        Success,
        Incomplete,
        NotEnoughRoom,
        CopyFailure
    }
}
