/*
 * Lists the subfolders backup copies and the info file name that marks a zip as a SonoLab backup.
 */
namespace Taldarix.SonoLab10BackupAndRestore
{
    public static class BackupRestorePaths
    {
        public static readonly string[] archivedFolders = new[] {
            "Board Settings",
            "History",
            "Logs",
            "Methods",
            "Plate Definitions",
            "Scripts"
        };

        public const string BACKUP_INFO_FILENAME = "SonoLabBackup.txt";
    }
}
