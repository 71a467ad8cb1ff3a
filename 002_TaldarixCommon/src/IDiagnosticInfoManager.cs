/*
 * Collects diagnostic data for a log range and a method, exports it to a target path, exposes a
 * StageChanged event, and accepts cancellation through CancelCollection.
 */
namespace Taldarix.Common
{
    public delegate void DiagnosticStageChangedEvent(object sender, DiagnosticStageChangedEventArgs e);

    public interface IDiagnosticInfoManager
    {
        DiagnosticCollectionResult Collect(LogFileCollection logFileCollection, string methodToCollect, string userNotes = "");
        ExportResult Export(string diagnosticDataFile, string targetPath);

        event DiagnosticStageChangedEvent StageChanged;

        bool CancelCollection { get; set; }
    }
}
