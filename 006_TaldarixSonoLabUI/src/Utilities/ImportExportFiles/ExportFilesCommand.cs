/*
 * Carries out the export itself. Each public method copies one category of files or folders into a
 * subfolder of a destination zip. It reports copy errors in dialogs, deletes the sources if asked
 * once copying succeeds, and shows a success dialog. The copy helpers log errors, show a dialog
 * and return false, but UnauthorizedAccessException passes on to the caller. The delete helpers
 * carry on past each failing item, collect what couldn't be removed and list it in one dialog.
 * History deletion also flags the history repository so that its summaries get rebuilt.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using Taldarix.SonoLab.History;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.Common.FileSystem;
using System.Collections.Generic;
using Unity.Interception.Utilities;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public class ExportFilesCommand
    {
        private static readonly Taldarix.Common.Interfaces.ILogger _logger = Taldarix.Common.LoggerManager.GetLogger();

        readonly IDialogBoxManager _dialogBoxManager;
        readonly IHistoryDataRepository _historyDataRepository;
        

        public ExportFilesCommand(IDialogBoxManager dialogBoxManager, IHistoryDataRepository historyDataRepository)
        {
            _dialogBoxManager = dialogBoxManager;
            _historyDataRepository = historyDataRepository;
        }

        /// <summary>
        /// Stops at the first failed copy. Methods are copied first, then plate files from
        /// filesToExport, then plate files that are exported but never deleted. Deletion runs only
        /// if every copy succeeded, and it covers only the method and plate files taken from
        /// filesToExport.
        /// </summary>
        public bool ExportMethodAndPlateDefFiles(IEnumerable<IFile> filesToExport, IEnumerable<IFile> plateDefFilesToExportButNotDelete, ZipFolder destinationZipFolder, bool deleteFilesAfterExport)
        {
            bool isSuccessful = true;

            // Where is deferred, so filesToExport is filtered again each time methodFiles is
            // enumerated: by Any, by the copy and by the deletion.
            var methodFiles = filesToExport.Where(file => file.HasExtension(Standards.Instance.MethodExtension));
            if (methodFiles.Any())
            {
                var mthdDestinationZipFolder = (ZipFolder)destinationZipFolder.GetDescendantFolder(ImportExportPaths.METHOD_DEST_FOLDER);
                isSuccessful = CopyFilesAndDisplayErrorIfFailure(mthdDestinationZipFolder, methodFiles);
            }

            var platedDefFilesFromReports = filesToExport.Where(file => file.HasExtension(Standards.Instance.PlateExtension));
            // Resolved before any copy because both plate copies below write into this folder.
            var plateDefDestinationZipFolder = (ZipFolder)destinationZipFolder.GetDescendantFolder(ImportExportPaths.PLATE_DEST_FOLDER);
            if (isSuccessful && platedDefFilesFromReports.Any())
            {
                isSuccessful = CopyFilesAndDisplayErrorIfFailure(plateDefDestinationZipFolder, platedDefFilesFromReports);
            }

            if (isSuccessful && plateDefFilesToExportButNotDelete.Any())
            {
                isSuccessful = CopyFilesAndDisplayErrorIfFailure(plateDefDestinationZipFolder, plateDefFilesToExportButNotDelete);
            }

            var filesToDelete = methodFiles.Concat(platedDefFilesFromReports);
            if (isSuccessful && deleteFilesAfterExport && filesToDelete.Any())
            {
                Thread.Sleep(500);//Wait a bit before deleting because of file locks created by compression to zip files
                isSuccessful = DeleteFilesAndWarnIfNotDeleted(filesToDelete);
            }

            if (isSuccessful)
            {
                _dialogBoxManager.ShowMessage("Method and Plate Files export succeeded", "File Export", MessageBoxButton.OK, MessageBoxImage.None, 0, MessageBoxResult.OK);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Unlike method export, history export carries on after a failed group. Success means at
        /// least one group was copied, and only folders from copied groups are deleted.
        /// </summary>
        public bool ExportHistory(IEnumerable<IFolder> selectedFolders, ZipFolder destinationZipFolder, bool deleteFoldersAfterExport)
        {
            bool isSuccessful = false;
            var copiedFolders = new List<IFolder>();

            var destZipFolder = (ZipFolder)destinationZipFolder.GetDescendantFolder(ImportExportPaths.HISTORY_DEST_FOLDER);

            // Groups folders by the name of their containing folder. Plain folders get the empty
            // key and go straight into /History; a ClusterInstrumentFolder inside a folder named X
            // lands in /History/X.
            var groupings = selectedFolders.GroupBy(iFolder => (iFolder as ClusterInstrumentFolder)?.ParentFolder ?? "");
            foreach (var grouping in groupings)
            {
                ZipFolder zipFolderToUse = string.IsNullOrEmpty(grouping.Key)
                    ? destZipFolder
                    : (ZipFolder)destZipFolder.GetDescendantFolder(grouping.Key);

                bool groupCopied = CopyFoldersAndDisplayErrorIfFailure(zipFolderToUse, grouping);
                // OR-ing makes one copied group enough for the export to count as successful;
                // groups that copy as false then true give true.
                isSuccessful |= groupCopied;
                if (groupCopied)
                    copiedFolders.AddRange(grouping);
            }

            if (isSuccessful && deleteFoldersAfterExport)
            {
                Thread.Sleep(500);//Wait a bit before deleting because of file locks created by compression to zip files
                try
                {
                    // The deletion result replaces the copy result, so a folder that can't be
                    // deleted suppresses the success dialog.
                    isSuccessful = DeleteFoldersAndWarnIfNotDeleted(copiedFolders);
                }
                finally
                {
                    // Delete has definitely modified the history folder, so we need to refresh all summaries if the user comes back to the history view
                    _historyDataRepository.NeedToRefreshSummaries = true;
                }
            }

            if (isSuccessful)
            {
                _dialogBoxManager.ShowMessage("History export succeeded", "File Export", MessageBoxButton.OK, MessageBoxImage.None, 0, MessageBoxResult.OK);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Log files and method failure reports are copied in separate group loops. As with
        /// history, one copied group makes the export successful, and only files from copied groups
        /// are deleted.
        /// </summary>
        public bool ExportLogs(IEnumerable<IFile> filesToExport, ZipFolder destinationZipFolder, bool deleteFilesAfterExport)
        {
            bool isSuccessful = false;

            var copiedLogFiles = new List<IFile>();
            var copiedReportFiles = new List<IFile>();
            var logFiles = filesToExport.Where(file => file.HasExtension(Standards.Instance.LogExtension));
            var logDestinationZipFolder = (ZipFolder)destinationZipFolder.GetDescendantFolder(ImportExportPaths.LOGS_DEST_FOLDER);
            // Log files are grouped by the name of their containing folder, which sends them to
            // /Logs or to /Logs/<folder>.
            var logGroupings = logFiles.GroupBy(iFile => (iFile as ClusterInstrumentFile)?.ParentFolder ?? "");
            foreach (var grouping in logGroupings)
            {
                ZipFolder zipFolderToUse = string.IsNullOrEmpty(grouping.Key)
                    ? logDestinationZipFolder
                    : (ZipFolder) logDestinationZipFolder.GetDescendantFolder(grouping.Key);

                bool groupCopied = CopyFilesAndDisplayErrorIfFailure(zipFolderToUse, grouping);
                isSuccessful = groupCopied || isSuccessful;
                if (groupCopied)
                    copiedLogFiles.AddRange(grouping);
            }

            var mthdReportFiles = filesToExport.Where(file => file.HasExtension(ImportExportPaths.MTHD_FAIL_REPORT_EXTENSION));
            var mthdReportDestinationZipFolder = (ZipFolder)destinationZipFolder.GetDescendantFolder(ImportExportPaths.MTHD_FAIL_REPORT_DEST_FOLDER);
            // Reports are grouped by InstrumentName instead. Named groups resolve their folder
            // from the zip root through the cluster format, so instrument A gives /Logs/A/Method
            // Failure Reports; unnamed reports go to /Logs/Method Failure Reports.
            var mthdReportGroupings = mthdReportFiles.GroupBy(iFile => (iFile as ClusterInstrumentFile)?.InstrumentName ?? "");
            foreach (var grouping in mthdReportGroupings)
            {
                ZipFolder zipFolderToUse;
                if (string.IsNullOrEmpty(grouping.Key))
                {
                    zipFolderToUse = mthdReportDestinationZipFolder;
                }
                else
                {
                    var destFolder = string.Format(ImportExportPaths.MTHD_FAIL_REPORT_CLUSTER_DEST_FOLDER, grouping.Key);
                    zipFolderToUse = (ZipFolder)destinationZipFolder.GetDescendantFolder(destFolder);
                }
                bool reportGroupCopied = CopyFilesAndDisplayErrorIfFailure(zipFolderToUse, grouping);
                isSuccessful = reportGroupCopied || isSuccessful;
                if (reportGroupCopied)
                    copiedReportFiles.AddRange(grouping);
            }

            if (isSuccessful && deleteFilesAfterExport)
            {
                isSuccessful = DeleteFilesAndWarnIfNotDeleted(copiedLogFiles);
                // The delete call comes before &&, so report files are deleted even when some log
                // files were not. The result is false if either call failed, and each call shows
                // its own dialog.
                isSuccessful = DeleteFilesAndWarnIfNotDeleted(copiedReportFiles) && isSuccessful;
            }

            if(isSuccessful)
            {
                _dialogBoxManager.ShowMessage("Log and Method Failure Report export succeeded", "File Export", MessageBoxButton.OK, MessageBoxImage.None, 0, MessageBoxResult.OK);
            }
            return isSuccessful;
        }

        /// <summary>
        /// UnauthorizedAccessException is rethrown to the caller. Any other exception is logged,
        /// shown in an error dialog and turned into false.
        /// </summary>
        private bool CopyFilesAndDisplayErrorIfFailure(ZipFolder destinationZipFolder, IEnumerable<IFile> sourceFiles)
        {
            bool isSuccessful = true;
            try
            {
                destinationZipFolder.CopyHere(sourceFiles);
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception e)
            {
                isSuccessful = false;
                _logger.Warn(e.Message, e);
                _dialogBoxManager.ShowMessage(e.Message, "File Export Failed", MessageBoxButton.OK, MessageBoxImage.Error, 0, MessageBoxResult.OK);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Copies each params sequence in turn, and the first failure skips the rest; callers here
        /// pass a single sequence.
        /// </summary>
        private bool CopyFoldersAndDisplayErrorIfFailure(ZipFolder destinationZipFolder, params IEnumerable<IFolder>[] sourceFoldersArray)
        {
            bool isSuccessful = true;
            try
            {
                foreach (IEnumerable<IFolder> sourceFolders in sourceFoldersArray)
                {
                    destinationZipFolder.CopyHere(sourceFolders);
                }
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception e)
            {
                isSuccessful = false;
                _logger.Warn(e.Message, e);
                _dialogBoxManager.ShowMessage(e.Message, "File Export Failed", MessageBoxButton.OK, MessageBoxImage.Error, 0, MessageBoxResult.OK);
            }

            return isSuccessful;
        }

        /// <summary>
        /// Gathers failures across every sequence and reports them together. One dialog lists the
        /// file names, not full paths, and the result is false.
        /// </summary>
        private bool DeleteFilesAndWarnIfNotDeleted(params IEnumerable<IFile>[] sourceFilesArray)
        {
            bool isSuccessful = true;
            var filesNotDeleted = new List<IFile>();

            foreach (IEnumerable<IFile> sourceFiles in sourceFilesArray)
            {
                DeleteFiles(sourceFiles, ref filesNotDeleted);
            }

            if (filesNotDeleted.Count > 0)
            {
                isSuccessful = false;
                string msg = "Export succeeded but the following files could not be deleted:" + Environment.NewLine +
                    filesNotDeleted.Select(file => file.Filename).JoinStrings(Environment.NewLine);
                _dialogBoxManager.ShowMessage(msg, "File Export", MessageBoxButton.OK, MessageBoxImage.None, 0, MessageBoxResult.OK);
            }
            return isSuccessful;
        }

        /// <summary>
        /// A missing file is thrown into the same catch, so it counts as a failure and is listed as
        /// not deleted. Each failure is logged with its full path and the loop moves on.
        /// </summary>
        private bool DeleteFiles(IEnumerable<IFile> sourceFiles, ref List<IFile> filesNotDeleted)
        {
            bool isSuccessful = true;
            foreach (var file in sourceFiles)
            {
                try
                {
                    if (!file.Exists())
                        throw new SonoLabException("Couldn't delete " + file.Path + ": file not found");

                    file.Delete();
                    _logger.Info("Deleted file " + file.Path);
                }
                catch (Exception e)
                {
                    isSuccessful = false;
                    filesNotDeleted.Add(file);
                    string msg = "Export succeeded but an error occurred when deleting file" + Environment.NewLine + file.Path;
                    _logger.Warn(msg, e);
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Works like the file version, but its dialog lists full folder paths.
        /// </summary>
        private bool DeleteFoldersAndWarnIfNotDeleted(params IEnumerable<IFolder>[] sourceFoldersArray)
        {
            bool isSuccessful = true;
            var foldersNotDeleted = new List<IFolder>();

            foreach (IEnumerable<IFolder> sourceFolders in sourceFoldersArray)
            {
                DeleteFolders(sourceFolders, ref foldersNotDeleted);
            }

            if (foldersNotDeleted.Count > 0)
            {
                isSuccessful = false;
                string msg = "Export succeeded but the following folders could not be deleted:" + Environment.NewLine +
                             foldersNotDeleted.Select(folder => folder.Path).JoinStrings(Environment.NewLine);
                _dialogBoxManager.ShowMessage(msg, "File Export", MessageBoxButton.OK, MessageBoxImage.None, 0, MessageBoxResult.OK);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Passes true to Delete. As with files, a missing folder counts as a failure and is added
        /// to foldersNotDeleted.
        /// </summary>
        private bool DeleteFolders(IEnumerable<IFolder> sourceFolders, ref List<IFolder> foldersNotDeleted)
        {
            bool isSuccessful = true;
            foreach (var folder in sourceFolders)
            {
                try
                {
                    if (!folder.Exists())
                        throw new SonoLabException("Couldn't delete " + folder.Path + ": folder not found");

                    folder.Delete(true);
                    _logger.Info("Deleted file " + folder.Path);
                }
                catch (Exception e)
                {
                    isSuccessful = false;
                    foldersNotDeleted.Add(folder);
                    string msg = "Export succeeded but an error occurred when deleting folder" + Environment.NewLine + folder.Path;
                    _logger.Warn(msg, e);
                }
            }
            return isSuccessful;
        }
    }
}
