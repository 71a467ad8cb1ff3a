/*
 * Backs up the SonoLab 10 data directory into a zip folder and restores it from one. Backup first
 * writes a timestamped info text file into the data directory. It then copies the root .config and
 * .sqlite files plus that info file, and then each folder named in
 * BackupRestorePaths.archivedFolders; a failed step makes the result false. Restore counts the
 * archive's entries, deletes the existing data directory and extracts the zip in its place. While
 * extracting, a timer publishes RestoreSonoLabStatusChanged events about once a second so a view
 * model can show progress.
 */
using Taldarix.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Taldarix.SonoLab10BackupAndRestore
{
    public class BackupSonoLabCommand
    {
        /// <summary>
        /// Shows the error dialog for copy failures that the copy helpers turn into a false result
        /// instead of an exception.
        /// </summary>
        private readonly Common.Interfaces.IDialogBoxManager _dialogBoxManager;
        private readonly Common.Interfaces.ILogger _logger = Common.LoggerManager.GetLogger();
        private System.Diagnostics.Stopwatch _stopwatch;

        public BackupSonoLabCommand(Common.Interfaces.IDialogBoxManager dialogBoxManager)
        {
            _dialogBoxManager = dialogBoxManager;
        }

        public bool BackupSonoLab(Common.FileSystem.ZipFolder destinationFolder)
        {
            // Started per call and read at the end, so the logged duration covers writing the info
            // file, the root files and every archived folder.
            _stopwatch = System.Diagnostics.Stopwatch.StartNew();

            var backupSuccessful = false;
            var sonoLabDirectoryPath = Standards.Instance.SonoLab10Directory;
            // The info file is written inside the data directory itself and copied to the zip
            // root; RestoreSonoLabViewModel accepts a zip as a backup only when it holds a file
            // with this name.
            var backupInfoFilepath = Path.Combine(sonoLabDirectoryPath, BackupRestorePaths.BACKUP_INFO_FILENAME);

            // Add backup date to backupInfo txt file
            File.WriteAllText(backupInfoFilepath, $"SonoLab Data and Files backup was performed at {DateTime.Now.ToShortDateString()} {DateTime.Now.ToShortTimeString()}");

            // Only top-level .config and .sqlite files are taken from the root; any other content
            // comes only from the archived folder list below.
            var rootFiles = Directory.EnumerateFiles(sonoLabDirectoryPath, "*.config")
                .Select(path => new Common.FileSystem.File(path))
                .ToList();
            rootFiles.AddRange(Directory.EnumerateFiles(sonoLabDirectoryPath, "*.sqlite")
                .Select(path => new Common.FileSystem.File(path))
                .ToList());
            rootFiles.Add(new Common.FileSystem.File(backupInfoFilepath));

            // The archived folders are copied only when the root files succeeded; a root failure
            // returns false without touching them.
            backupSuccessful = CopyFilesAndDisplayErrorIfFailure(destinationFolder, rootFiles);
            if (backupSuccessful)
            {
                foreach (var folder in BackupRestorePaths.archivedFolders)
                {
                    var sourceFolderPath = Path.Combine(sonoLabDirectoryPath, folder);
                    var destinationZipFolder = (Common.FileSystem.ZipFolder)destinationFolder.GetDescendantFolder(folder);
                    // The &= operator on bool always evaluates its right side, so a failing folder
                    // marks the backup failed while the remaining folders are still copied.
                    backupSuccessful &= BackupFolder(sourceFolderPath, destinationZipFolder);
                }
            }

            _stopwatch.Stop();
            _logger.Info($"Backup took {_stopwatch.Elapsed.Hours}h{_stopwatch.Elapsed.Minutes}m{_stopwatch.Elapsed.Seconds}s");
            return backupSuccessful;
        }

        /// <summary>
        /// Copies one source folder's direct files and then its direct subfolders into the given
        /// zip folder; the folder copy is tried even if the file copy failed, and the result is
        /// true only when both succeed.
        /// </summary>
        private bool BackupFolder(string sourceFolder, Common.FileSystem.ZipFolder destinationFolder)
        {
            var backupSuccessful = false;

            var files = Directory.EnumerateFiles(sourceFolder)
                .Select(path => new Common.FileSystem.File(path))
                .ToList();
            backupSuccessful = CopyFilesAndDisplayErrorIfFailure(destinationFolder, files);

            var folders = Directory.EnumerateDirectories(sourceFolder)
                .Select(path => new Common.FileSystem.Folder(path, false))
                .ToList();
            backupSuccessful &= CopyFoldersAndDisplayErrorIfFailure(destinationFolder, folders);

            return backupSuccessful;
        }

        /// <summary>
        /// For most exceptions this logs, shows the message and returns false, so the caller can
        /// record the failure and keep going.
        /// </summary>
        private bool CopyFilesAndDisplayErrorIfFailure(Common.FileSystem.ZipFolder destinationZipFolder, IEnumerable<Common.FileSystem.IFile> sourceFiles)
        {
            var copySuccessful = true;
            try
            {
                destinationZipFolder.CopyHere(sourceFiles);
            }
            catch (UnauthorizedAccessException)
            {
                // Access errors are not turned into false: they leave BackupSonoLab and reach
                // BackupSonoLabViewModel, which shows its own failure dialog.
                throw;
            }
            catch (Exception ex)
            {
                copySuccessful = false;
                _logger.Warn(ex.Message, ex);
                _dialogBoxManager.ShowMessage(ex.Message, "SonoLab Backup Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return copySuccessful;
        }

        /// <summary>
        /// The params array lets several folder lists be copied in one call; here it gets a single
        /// list. Since the loop sits inside the try, an exception skips any lists after the failing
        /// one.
        /// </summary>
        private bool CopyFoldersAndDisplayErrorIfFailure(Common.FileSystem.ZipFolder destinationZipFolder, params IEnumerable<Common.FileSystem.IFolder>[] sourceFoldersArray)
        {
            var copySuccessful = true;
            try
            {
                foreach (var sourceFolders in sourceFoldersArray)
                {
                    destinationZipFolder.CopyHere(sourceFolders);
                }
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception ex)
            {
                copySuccessful = false;
                _logger.Warn(ex.Message, ex);
                _dialogBoxManager.ShowMessage(ex.Message, "SonoLab Backup Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return copySuccessful;
        }
    }

    public class RestoreSonoLabCommand
    {
        private readonly Common.Interfaces.ILogger _logger = Common.LoggerManager.GetLogger();
        private const int CHECK_RESTORE_PROGRESS_INTERVAL_MS = 1000;
        private Prism.Events.IEventAggregator _eventAggregator;
        private System.Diagnostics.Stopwatch _stopwatch;
        /// <summary>
        /// Float so the progress division gives a fractional percentage instead of integer
        /// division.
        /// </summary>
        private float _numOfFilesInBackup = 0;
        /// <summary>
        /// Read by the timer callback to label each progress event with the zip being restored.
        /// </summary>
        private string _currentSourceFolderPath;

        public bool RestoreSonoLab(Common.FileSystem.ZipFolder sourceFolder, Prism.Events.IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _currentSourceFolderPath = sourceFolder.Path;
            var time = new TimeSpan();
            var restoreSuccessful = true;

            // The callback runs on the timer every CHECK_RESTORE_PROGRESS_INTERVAL_MS once
            // started; the timer is created here but started only after the old directory is gone.
            var timer = new Common.Helpers.ThreadTimer(UpdateRestoreProgress, 0, CHECK_RESTORE_PROGRESS_INTERVAL_MS, "RestoreProgress");

            using (var zipArchive = System.IO.Compression.ZipFile.OpenRead(sourceFolder.Path))
            {
                // Counts only entries whose full name contains a dot, so a name without one, such
                // as a bare directory entry like "Logs/", is left out; this count is the progress
                // denominator.
                _numOfFilesInBackup = zipArchive.Entries.Where(e => e.FullName.Contains(".")).Count();
            }

            _logger.Info($"Restoring backup from {sourceFolder.Path} with {sourceFolder.GetNumberOfAllFiles()} files");

            _stopwatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                // Deleting existing SonoLab 10 directory.
                if (Directory.Exists(Standards.Instance.SonoLab10Directory))
                {
                    _logger.Info("Deleting existing SonoLab 10 Directory");
                    // Published before the delete so listeners can show the removal text while it
                    // runs; its zero percentage makes the view model show that text unchanged.
                    UpdateDeletingSonoLabDir();
                    Directory.Delete(Standards.Instance.SonoLab10Directory, recursive: true);
                    time = _stopwatch.Elapsed;
                    _logger.Info($@"Deleting SonoLab 10 Directory took {time.Minutes}m{time.Seconds}s");
                }
                // Starting the timer only after the delete keeps the progress count from walking a
                // directory that is being removed.
                timer.Start();
                System.IO.Compression.ZipFile.ExtractToDirectory(sourceFolder.Path, Standards.Instance.SonoLab10Directory);

                // Subtracts the delete time to log extraction alone: 90 s elapsed after a 30 s
                // delete logs 1m0s; when no directory existed, time is still zero and the whole
                // elapsed time is logged.
                time = _stopwatch.Elapsed.Subtract(time);
                _logger.Info($@"Extracting backup to SonoLab 10 Directory took {time.Minutes}m{time.Seconds}s");
            }
            catch (Exception ex)
            {
                restoreSuccessful = false;
                _logger.Error($"Error extracting SonoLab backup from {sourceFolder.Path}", ex);
            }
            // Stopped after the try so progress callbacks end whether extraction succeeded or
            // threw.
            timer.Stop();

            _stopwatch.Stop();
            _logger.Info($"Restore took {_stopwatch.Elapsed.Hours}h{_stopwatch.Elapsed.Minutes}m{_stopwatch.Elapsed.Seconds}s");
            return restoreSuccessful;
        }

        private void UpdateDeletingSonoLabDir()
        {
            var restoreStatus = new RestoreSonoLabStatus("Removing existing SonoLab directory", 0f, 0f);
            _eventAggregator.GetEvent<Events.RestoreSonoLabStatusChanged>().Publish(restoreStatus);
        }
        /// <summary>
        /// Uses the number of files already present under the data directory as the processed
        /// count. For example, 250 files against 1000 counted entries publishes 25 percent and 250
        /// processed. A first tick with no files yet publishes 0 percent, which the view model
        /// treats as plain status text.
        /// </summary>
        private void UpdateRestoreProgress()
        {
            var numberOfFilesProcessed = Directory.GetFiles(Standards.Instance.SonoLab10Directory, "*", SearchOption.AllDirectories).Count();
            var restoreStatus = new RestoreSonoLabStatus(_currentSourceFolderPath, numberOfFilesProcessed / _numOfFilesInBackup * 100, numberOfFilesProcessed);
            _eventAggregator.GetEvent<Events.RestoreSonoLabStatusChanged>().Publish(restoreStatus);
        }
    }
}
