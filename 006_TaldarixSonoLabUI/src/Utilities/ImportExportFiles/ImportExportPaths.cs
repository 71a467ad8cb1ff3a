/*
 * Holds the extension that marks method failure reports and the zip subfolder paths that export
 * writes into. The cluster path is a format string that takes an instrument name.
 */
namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    class ImportExportPaths
    {
        internal const string MTHD_FAIL_REPORT_EXTENSION = "txt";

        internal const string METHOD_DEST_FOLDER = "/Methods";
        internal const string PLATE_DEST_FOLDER = "/Plate Definitions";
        internal const string HISTORY_DEST_FOLDER = "/History";
        internal const string LOGS_DEST_FOLDER = "/Logs";
        internal const string MTHD_FAIL_REPORT_DEST_FOLDER = "/Logs/Method Failure Reports";

        internal const string MTHD_FAIL_REPORT_CLUSTER_DEST_FOLDER = "/Logs/{0}/Method Failure Reports";
    }
}
