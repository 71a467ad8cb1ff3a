/*
 * Totals the disk space used by history folders and an optional archive folder, and decides when
 * to remind the user to archive. The DiskUsage property lazily fetches and caches one instance
 * from the history data service. FreeBytesOnHistoryDrive re-reads the drive's free space on every
 * call. WarnAboutHistoryFolderDiskUsage ties these together: when
 * NeedToWarnAboutHistoryFolderUsage says a reminder is due, it pushes the next due date forward.
 * It then shows the archive reminder dialog only if free space is at or below the configured
 * minimum and history folders exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Unity;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.Common.History;

namespace Taldarix.SonoLab.History
{
    public class HistoryFolderDiskUsage
    {
        private static ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Cache behind DiskUsage, guarded by _diskUsageLock; once a non-null value is stored, this
        /// class does not replace it.
        /// </summary>
        private static HistoryFolderDiskUsage _diskUsage = null;
        static private long _freeBytesOnHistoryDrive = 0;
        private static HistoryFolderDiskUsage _empty = new HistoryFolderDiskUsage();
        private static readonly object _diskUsageLock = new object();

        /// <summary>
        /// 2^30 bytes, used to turn the configured minimum in gigabytes into bytes.
        /// </summary>
        private const long ONE_GB = 1073741824;

        private int _numberOfFolders = 0;
        private long _totalFileSize = 0;
        private long _archiveFolderFileSize = 0;

        /// <summary>
        /// A null list throws, while an empty list gives zero folders and zero size. Folder sizes
        /// come from each HistoryFolder's own total, whereas the archive folder, when given, is
        /// measured by walking the disk.
        /// </summary>
        public HistoryFolderDiskUsage(List<HistoryFolder> folders, DirectoryInfo archiveFolder = null)
        {
            if (folders == null)
                throw new ArgumentException("History folder list is NULL", "folders");

            _numberOfFolders = folders.Count;

            foreach (var folder in folders)
            {
                _totalFileSize += folder.TotalFileSize;
            }

            if (archiveFolder != null)
            {
                _archiveFolderFileSize = RecursiveFolderSize(archiveFolder.FullName);
            }
        }

        /// <summary>
        /// Recursive routine to get total file size (bytes) of all files in A folder (& its sub-folders)
        /// </summary>
        /// <returns>Total size of all files in folder and its subfolders (bytes)</returns>
        protected static long RecursiveFolderSize(String folder)
        {
            long folderSize = 0;

            try
            {
                if (!Directory.Exists(folder))
                    return 0;

                // Each recursion level has its own handlers, so a subfolder that cannot be read
                // contributes whatever it counted before the failure, and its parent keeps adding
                // the remaining siblings. Exceptions other than these two, such as IOException,
                // reach the caller.
                try
                {
                    string[] files = Directory.GetFiles(folder);
                    foreach (string file in files)
                    {
                        if (File.Exists(file))
                        {
                            FileInfo finfo = new FileInfo(file);
                            folderSize += finfo.Length;
                        }
                    }

                    string[] folders = Directory.GetDirectories(folder);
                    foreach (string dir in folders)
                    {
                        folderSize += RecursiveFolderSize(dir);
                    }
                }
                catch (NotSupportedException e)
                {
                    _logger.ErrorFormat("Unable to calculate folder size: {0}", e.Message);
                }

            }
            catch (UnauthorizedAccessException UAEx)
            {
                _logger.ErrorFormat("Unable to calculate folder size: {0}", UAEx.Message);
            }

            return folderSize;
        }

        /// <summary>
        /// Used for the shared Empty instance, whose counts and sizes all stay zero.
        /// </summary>
        protected HistoryFolderDiskUsage() { }

        public int NumberOfFolders { get { return _numberOfFolders; } }
        public long TotalFileSize { get { return _totalFileSize; } }
        public long ArchiveFolderFileSize { get { return _archiveFolderFileSize; } }
        public static HistoryFolderDiskUsage Empty { get { return _empty; } }

        public static bool NeedToWarnAboutHistoryFolderUsage()
        {
            if (!InstrumentConfiguration.History_WarnAboutHistoryFolderDiskUsage) return false;

            var unityContainerInstance = UnityContainerSingleton.Instance;
            var repository = unityContainerInstance.Resolve<ISonoLabSettingsRepository>();
            if (repository == null)
            {
                _logger.Warn("Unable to read settings from repository. No archive reminder will be displayed.");
                return false;
            }

            int days = repository.RemindToArchiveEvery;
            if (days == 0) return false;    // 0 = never warn

            var nextReminderDueDate = repository == null? DateTime.Now: repository.NextReminderDueDate;
            // A due date equal to or earlier than now means the reminder is due.
            if (nextReminderDueDate > DateTime.Now) return false;

            return true;
        }

        public static void WarnAboutHistoryFolderDiskUsage()
        {
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                if (NeedToWarnAboutHistoryFolderUsage())
                {
                    var unityContainerInstance = UnityContainerSingleton.Instance;
                    var repository = unityContainerInstance.Resolve<ISonoLabSettingsRepository>();
                    // The next due date is moved forward before the space check. When free space
                    // is sufficient, the check is therefore still skipped until the next period.
                    // Example: with a 7-day interval the next check comes no sooner than 7 days
                    // from now, whether or not a dialog appears.
                    var nextReminderDueDate = DateTime.Now.AddDays(repository.RemindToArchiveEvery);
                    repository.NextReminderDueDate = nextReminderDueDate;

                    // Example: a configured minimum of 20 GB gives 21474836480 bytes; the dialog
                    // is considered only when free space is at or below that.
                    long minSpace = InstrumentConfiguration.History_WarnIfBelowMinimumDiskSpaceInGB * ONE_GB;
                    if (FreeBytesOnHistoryDrive > minSpace) return;
                    var diskUsage = HistoryFolderDiskUsage.DiskUsage;
                    if (diskUsage == null || diskUsage.NumberOfFolders == 0) return;

                    IDialogViewModel archiveReminder = unityContainerInstance.Resolve<IArchiveReminderViewModel>();

                    if (archiveReminder != null)
                    {
                        StaticDialogBoxManager.ShowWindow(string.Empty, archiveReminder);
                    }
                }
            }, "HistoryFolderDiskUsage.WarnAboutHistoryFolderDiskUsage", _logger);
        }

        public static HistoryFolderDiskUsage DiskUsage
        {
            get
            {
                lock (_diskUsageLock)
                {
                    // A null result from the container or service is not cached, so the next read
                    // tries again; exceptions during the fetch are logged by ExceptionHandler
                    // rather than thrown to the caller.
                    if (_diskUsage == null)
                    {
                        ExceptionHandler.ExecuteAndLogException(() =>
                        {
                            var unityContainerInstance = UnityContainerSingleton.Instance;
                            IHistoryDataService result = (unityContainerInstance != null) ? unityContainerInstance.Resolve<IHistoryDataService>() : null;
                            IHistoryDataService historyDataService = result;
                            _diskUsage = historyDataService?.HistoryFolderInfo;
                        }, _logger, "Exception while calculating history file disk usage", LogAction.Error, false);
                    }
                }

                return _diskUsage;
            }
        }

        //
        // Convenience method to getting available space on history drive
        //
        public static long FreeBytesOnHistoryDrive
        {
            get
            {
                // Always read current free space so later checks see up-to-date values
                {
                    // The free space is that of the drive holding the history directory, found
                    // from its root path.
                    DirectoryInfo history = new DirectoryInfo(Standards.Instance.SonoLab10HistoryDirectory);

                    var historyDrive = new DriveInfo(history.Root.FullName);
                    _freeBytesOnHistoryDrive = historyDrive.AvailableFreeSpace;
                }

                return _freeBytesOnHistoryDrive;
            }
        }
    }
}
