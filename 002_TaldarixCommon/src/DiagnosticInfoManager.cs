/*
 * Gathers instrument diagnostics into one timestamped zip archive and copies a finished archive to
 * another drive on request. Collect runs fixed stages in order: the config and database files, a
 * generated XML snapshot of settings, status and Windows statistics, then history, board setting,
 * method and plate, method failure report, firmware log and application log files. It raises
 * StageChanged as stages start and to report per-file progress. Each stage and many of the loops
 * poll the shared CancelCollection flag and stop early once it is set, and Collect then returns
 * null instead of a result. The public Get* methods expose the same file selections that the
 * private Add* methods write into the archive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using File = System.IO.File;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading;
using System.Xml;
using Taldarix.Common.Database;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Helpers;
using Taldarix.Common.History;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    /// <summary>
    /// Instance state that lasts across calls is CancelCollection plus the two emulation counters.
    /// The counters only count down, so emulated export failures are spent over the lifetime of the
    /// instance, not per call.
    /// </summary>
    public class DiagnosticInfoManager : IDiagnosticInfoManager
    {
        #region Constructors

        /// <summary>
        /// Sets only the 230 controller field and leaves _acoustic220Controller null. CreateXmlFile
        /// calls the 220 controller whenever the configured instrument is a 220 type, so the
        /// overload used must match the configured instrument.
        /// </summary>
        public DiagnosticInfoManager(IInstrument instrument, IInstrumentStatus instrumentStatus, IAcoustic230Controller acoustic230Controller, IMethodRepository methodRepository,
            IHolderRepository holderRepository, IKeyValueRepository keyValueRepository, ICurrentUserManager currentUserManager)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;
            _acoustic230Controller = acoustic230Controller;
            _methodRepository = methodRepository;
            _holderRepository = holderRepository;
            _keyValueRepository = keyValueRepository;
            _currentUserManager = currentUserManager;
        }

        /// <summary>
        /// Same wiring as the 230 overload, but stores the 220 controller that CreateXmlFile uses
        /// to query board parameters. _acoustic230Controller stays null when this overload is used.
        /// </summary>
        public DiagnosticInfoManager(IInstrument instrument, IInstrumentStatus instrumentStatus, IAcoustic220Controller acoustic220Controller, IMethodRepository methodRepository,
            IHolderRepository holderRepository, IKeyValueRepository keyValueRepository, ICurrentUserManager currentUserManager)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;
            _acoustic220Controller = acoustic220Controller;
            _methodRepository = methodRepository;
            _holderRepository = holderRepository;
            _keyValueRepository = keyValueRepository;
            _currentUserManager = currentUserManager;
        }

        #endregion

        /// <summary>
        /// Collect resets this to false when it starts, so a cancel set before a collection begins
        /// is discarded. Setting it during a collection makes the current step stop at its next
        /// check and makes Collect return null.
        /// </summary>
        public bool CancelCollection { get; set; }

        /// <summary>
        /// Maps the running executable's friendly name to a versioned subfolder under the 32-bit
        /// Program Files folder. Any name not listed yields an empty string. CreateXmlFile then
        /// uses the result for the install folder listing.
        /// </summary>
        private string CalcInstallFolderForApplication()
        {
            // If the ProgramFiles(x86) variable is undefined, GetEnvironmentVariable returns null
            // and string concatenation treats it as empty, so the result starts with a backslash.
            string programFilesFolderName = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\Taldarix";
            switch (AppDomain.CurrentDomain.FriendlyName)
            {
                case "SonoLab_10_0.exe":
                    return programFilesFolderName + @"\SonoLab 10.0";
                case "SonoLab_10_1.exe":
                    return programFilesFolderName + @"\SonoLab 10.1";
                case "SonoLab_10_2.exe":
                    return programFilesFolderName + @"\SonoLab 10.2";
                case "SonoLab 10.3.exe":
                    return programFilesFolderName + @"\SonoLab 10.3";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Counters read once from configuration when the instance is built. Export uses them to
        /// fake failures. Each emulated failure decrements its counter, so a starting value of 2
        /// makes exactly two Export calls fail before real copies happen.
        /// </summary>
        private int _emulDiskSpaceFailures = InstrumentConfiguration.Taldarix_DiagnosticData_EmulateNotEnoughRoom;
        private int _emulFileCopyFailures = InstrumentConfiguration.Taldarix_DiagnosticData_EmulateFileCopyFailure;

        /// <summary>
        /// Builds the archive in the diagnostics folder and returns a completed result holding its
        /// FileInfo, or null if cancelled at any checkpoint. Exceptions that are not caught inside
        /// the helpers leave this method, and the finally block still logs timing. methodToCollect
        /// equal to COLLECT_ALL_METHODS, the empty string, selects every method and plate file and
        /// every method's history folders.
        /// </summary>
        public DiagnosticCollectionResult Collect(LogFileCollection logFileCollection, string methodToCollect, string userNotes = "")
        {
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                // Cleared here so a flag left set by an earlier cancelled run does not abort this
                // one immediately.
                CancelCollection = false;

                FileSystemHelpers.EnsureFolder(Standards.Instance.SonoLab10DiagnosticsDirectory, overwrite: true, logger: _logger);

                // Produces the 19-character MM_dd_yyyy-HH-mm-ss stamp. It has the same shape that
                // ALL_HISTORY_FOLDERS_SUFFIX matches after its leading underscore.
                string nowString = DateTime.Now.ToString("MM_dd_yyyy-HH-mm-ss");

                // On a cluster instrument, both the XML file and the archive go into a per-unit
                // subfolder, and both file names carry the unit name as a prefix. Example: unit
                // U2, model M and serial 42 give Diag_U2_M_SN42_<stamp>.zip under the diagnostics
                // folder's U2 subfolder.
                var diagnosticFolderName = InstrumentConfiguration.IsClusterInstrument ? Standards.Instance.SonoLab10DiagnosticsDirectory + @"\" + InstrumentConfiguration.ClusterInstrumentName : Standards.Instance.SonoLab10DiagnosticsDirectory;
                var unitNamePrefix = InstrumentConfiguration.IsClusterInstrument ? InstrumentConfiguration.ClusterInstrumentName + @"_" : string.Empty;
                string xmlFile = Path.Combine(diagnosticFolderName, unitNamePrefix + DIAGNOSTIC_DATA_FILE_NAME);
                string diagnosticArchiveFile = Path.Combine(diagnosticFolderName, "Diag_" + unitNamePrefix + _instrument.InstrumentModel + "_SN" + _instrument.InstrumentSerialNumber + @"_" + nowString + ".zip");
                // Every return inside this using block still disposes the Zipper, because leaving
                // a using block by return runs Dispose.
                using (Zipper archive = new Zipper(diagnosticArchiveFile))
                {
                    // Checked before anything is written, so a cancel that arrives right after the
                    // reset above adds nothing to the archive.
                    if (CancelCollection)
                        return null;
                    FireStageChanged(DiagnosticCollectionStage.Collecting_ConfigAndDatabase);
                    // The main config file goes to the archive root under its own file name.
                    archive.CreateEntryFromFile(Standards.Instance.SonoLab10ConfigFile, Path.GetFileName(Standards.Instance.SonoLab10ConfigFile));
                    if (InstrumentConfiguration.ApplicationType.IsSonoLab() && InstrumentConfiguration.IsClusterInstrument)
                    {
                        // Cluster units on this application type have a second config named after
                        // the unit, which sits beside the main config directory's contents.
                        string clusterInstrumentConfigFile = Standards.Instance.SonoLab10Directory + @"\" + InstrumentConfiguration.ClusterInstrumentName + ".config";
                        archive.CreateEntryFromFile(clusterInstrumentConfigFile, Path.GetFileName(clusterInstrumentConfigFile));
                    }

                    if (CancelCollection)
                        return null;
                    // Adds the SQLite database at the archive root under its own file name.
                    archive.CreateEntryFromFile(SonoLabDatabase.SQLiteFilePath, Path.GetFileName(SonoLabDatabase.SQLiteFilePath));

                    // The source is the default parameters database file, but its entry name
                    // carries the model and serial number. With model M, serial 42 and a default
                    // name P.db, the entry is M_42_P.db. Path.GetFileName only strips the
                    // directory part.
                    archive.CreateEntryFromFile(Standards.Instance.SonoLab10Directory + @"\" + ParametersDatabase.DEFAULT_DATABASE_FILENAME,
                        Path.GetFileName(Standards.Instance.SonoLab10Directory + @"\" + _instrument.InstrumentModel + "_" + _instrument.InstrumentSerialNumber + "_" + ParametersDatabase.DEFAULT_DATABASE_FILENAME)
                    );

                    if (CancelCollection)
                        return null;
                    // CreateXmlFile returns without saving when cancelled. The check right after
                    // it stops the archive from picking up an XML file that this run did not
                    // write.
                    CreateXmlFile(xmlFile, userNotes);
                    if (CancelCollection)
                        return null;
                    // The entry name omits the cluster prefix that the file on disk has, so every
                    // archive holds the XML under the same name.
                    archive.CreateEntryFromFile(xmlFile, DIAGNOSTIC_DATA_FILE_NAME);

                    if (CancelCollection)
                        return null;
                    FireStageChanged(DiagnosticCollectionStage.Collecting_HistoryFiles);
                    // History, board settings, methods, failure reports, firmware logs and
                    // application logs follow in a fixed order. Each helper polls CancelCollection
                    // itself, and the checks between them stop the next stage from starting.
                    AddHistoryFilesToArchive(archive, logFileCollection, methodToCollect);

                    if (CancelCollection)
                        return null;
                    FireStageChanged(DiagnosticCollectionStage.Collecting_BoardSettingFiles);
                    AddBoardSettingFilesToArchive(archive);

                    if (CancelCollection)
                        return null;
                    FireStageChanged(DiagnosticCollectionStage.Collecting_PlateAndMethodFiles);
                    AddMethodAndPlateFilesToArchive(archive, methodToCollect);

                    if (CancelCollection)
                        return null;
                    FireStageChanged(DiagnosticCollectionStage.Collecting_MethodFailureReportFiles);
                    AddMethodFailureReportFilesToArchive(archive);

                    if (CancelCollection)
                        return null;
                    FireStageChanged(DiagnosticCollectionStage.Collecting_LogFiles);
                    AddRubyLogFilesToArchive(archive);

                    if (CancelCollection)
                        return null;
                    // Application logs come last. This helper reports per-file progress under the
                    // Collecting_LogFiles stage that was raised for the firmware logs.
                    AddLogFilesToArchive(archive, logFileCollection);
                }

                // Checked after the archive is disposed, so a cancel during the last stage still
                // yields null rather than a completed result.
                if (CancelCollection)
                    return null;
                FireStageChanged(DiagnosticCollectionStage.Collection_Complete);
                return new DiagnosticCollectionResult(DiagnosticCollectionStage.Collection_Complete, true, new FileInfo(diagnosticArchiveFile));
            }
            finally
            {
                // Runs on success, on cancellation and when an exception escapes, so each attempt
                // leaves one timing line in both trace output and the log.
                string msg = $"DiagnosticInfoManager.Collect elapsed={sw.Elapsed}, cancelled={CancelCollection}";
                Trace.WriteLine(msg);
                _logger.Info(msg);
            }
        }

        /// <summary>
        /// Returns an empty list when the fixed firmware folder does not exist, rather than
        /// throwing.
        /// </summary>
        public List<FileInfo> GetRubyLogFiles()
        {
            List<FileInfo> rubyLogFiles = new List<FileInfo>();
            if (Directory.Exists(FIRMWARE_FOLDER))
            {
                DirectoryInfo di = new DirectoryInfo(FIRMWARE_FOLDER);
                // Searches every subfolder, so the archive mirrors the firmware folder tree below
                // its base.
                FileInfo[] logFiles = di.GetFiles("*." + Standards.Instance.LogExtension, SearchOption.AllDirectories);
                foreach (FileInfo fi in logFiles)
                {
                    rubyLogFiles.Add(fi);
                }
            }
            return rubyLogFiles;
        }

        private void AddRubyLogFilesToArchive(Zipper archive)
        {
            List<FileInfo> rubyLogFiles = GetRubyLogFiles();
            if (rubyLogFiles.Count > 0)
            {
                foreach (FileInfo fileInfo in rubyLogFiles)
                {
                    if (CancelCollection)
                        return;
                    // We want to store the log files in the archive within a subfolder, the name of which should be the path in which the file was found
                    // minus the prefix that is the known base firmware folder
                    string parentFolder = fileInfo.DirectoryName;
                    // Strips the base folder plus its trailing separator to get the relative
                    // subfolder. For a file in FIRMWARE_FOLDER\A\B, DirectoryName minus that
                    // prefix is A\B, giving the entry Firmware 230 Series/A\B/x.log. A file
                    // directly in the base folder has a DirectoryName no longer than the base, so
                    // it gets no subfolder part.
                    string parentFolderSubpath = parentFolder.Length > FIRMWARE_FOLDER.Length ? parentFolder.Remove(0, FIRMWARE_FOLDER.Length + 1) + "/" : string.Empty;
                    try
                    {
                        // Only IOException is caught, so a failure on one file skips just that
                        // file. Any other exception type leaves Collect.
                        archive.CreateEntryFromFile(fileInfo.FullName, "Firmware 230 Series/" + parentFolderSubpath + fileInfo.Name);
                    }
                    catch (IOException ex)
                    {
                        // Usually due to trying to create a zip entry within the archive that matches a previous one
                        // In this case, the file will be skipped and the IO exception logged
                        _logger.Warn("Exception while trying to add " + fileInfo.FullName + " to diagnostic data; file will be skipped", ex);
                    }
                }
            }
            else
            {
                _logger.Warn("No firmware log files found");
            }
        }

        /// <summary>
        /// Returns only files with a nonzero length from the board settings folder, or from its
        /// per-unit subfolder on a cluster. Unlike GetRubyLogFiles, there is no existence check, so
        /// DirectoryInfo.GetFiles throws if the folder is missing.
        /// </summary>
        public List<FileInfo> GetBoardSettingFiles()
        {
            List<FileInfo> boardSettingFiles = new List<FileInfo>();
            string boardSettingFolder = InstrumentConfiguration.IsClusterInstrument ? Path.Combine(Standards.Instance.SonoLab10BoardSettingsDirectory, InstrumentConfiguration.ClusterInstrumentName)
                : Standards.Instance.SonoLab10BoardSettingsDirectory;
            DirectoryInfo di = new DirectoryInfo(boardSettingFolder);
            FileInfo[] logFiles = di.GetFiles("*.*");
            foreach (FileInfo fi in logFiles)
            {
                if (fi.Length > 0)
                {
                    boardSettingFiles.Add(fi);
                }
            }
            return boardSettingFiles;
        }

        /// <summary>
        /// Places each file under Board Settings/ in the archive. Per-file IOExceptions are logged
        /// and skipped, and an empty selection only produces a warning.
        /// </summary>
        private void AddBoardSettingFilesToArchive(Zipper archive)
        {
            List<FileInfo> boardSettingFiles = GetBoardSettingFiles();
            if (boardSettingFiles.Count > 0)
            {
                foreach (FileInfo fileInfo in boardSettingFiles)
                {
                    if (CancelCollection)
                        return;
                    try
                    {
                        archive.CreateEntryFromFile(fileInfo.FullName, @"Board Settings/" + fileInfo.Name);
                    }
                    catch (IOException ex)
                    {
                        _logger.Warn("Exception while trying to add " + fileInfo.FullName + " to diagnostic data; file will be skipped", ex);
                    }
                }
            }
            else
            {
                _logger.Warn("No board setting log files found");
            }
        }

        #region Collection Methods

        /// <summary>
        /// Day counts for the history scan. LastWeek checks today plus the 6 days before it, and
        /// LastMonth checks today plus the 30 days before it, one date pattern per day.
        /// </summary>
        private static int ONE_WEEK = 7;
        private static int ONE_MONTH = 31;
        /// <summary>
        /// Wildcard tail that matches a folder name ending in an underscore and a
        /// MM_dd_yyyy-HH-mm-ss stamp. It is 20 characters long, and AddHistoryFilesToArchive relies
        /// on that length to slice the date out of folder names.
        /// </summary>
        private static readonly string ALL_HISTORY_FOLDERS_SUFFIX = "_??_??_????-??-??-??";

        /// <summary>
        /// Scan the history folder for folders containing log entries for the time period specified, and return a list of their full file paths
        /// </summary>
        public List<DirectoryInfo> GetHistoryFileNamesForCollectionPeriod(LogFileCollection logFileCollection, string methodToCollect)
        {
            List<DirectoryInfo> historyFolders = new List<DirectoryInfo>();
            string historyDirectory = InstrumentConfiguration.IsClusterInstrument ? Path.Combine(Standards.Instance.SonoLab10HistoryDirectory, InstrumentConfiguration.ClusterInstrumentName)
                : Standards.Instance.SonoLab10HistoryDirectory;
            DirectoryInfo di = new DirectoryInfo(historyDirectory);
            // An empty or null method name becomes a wildcard, so every method's folders match.
            string methodPrefix = string.IsNullOrEmpty(methodToCollect) ? "*" : methodToCollect;
            // Any LogFileCollection value other than All, LastWeek or LastMonth falls through to
            // the empty list at the end.
            if (logFileCollection == LogFileCollection.All)
            {
                // We need to catch all folders that have ANY date after the method name with appended timestamp
                DirectoryInfo[] folders = di.GetDirectories(methodPrefix + ALL_HISTORY_FOLDERS_SUFFIX);
                if (folders.Length > 0)
                {
                    historyFolders.AddRange(folders);
                }

                return historyFolders;
            }
            else if (logFileCollection == LogFileCollection.LastWeek || logFileCollection == LogFileCollection.LastMonth)
            {
                // Picks 7 or 31 as the number of calendar days to probe. Both counts include
                // today.
                int daysAgo = logFileCollection == LogFileCollection.LastWeek ? ONE_WEEK : ONE_MONTH;

                // If the logging period is a week, we need to collect the last 7 days of folders... same with a month, although it may go back over a month
                // boundary, e.g. default method ran over the last 31 days would have been run on the 1st of month N-1 thru 31st of month N
                for (int i = 0; i < daysAgo; i++)
                {
                    DateTime daysAgoDate = DateTime.Now.Subtract(TimeSpan.FromDays(i));
                    // Builds a per-day pattern such as Abc_MM_dd_yyyy-* with zero-padded month and
                    // day. Each iteration queries the directory separately, and the results are
                    // appended in order from newest to oldest day.
                    string folderDatePart = $"{methodPrefix}_{daysAgoDate.Month.ToString("D2")}_{daysAgoDate.Day.ToString("D2")}_{daysAgoDate.Year.ToString("D4")}-*";
                    DirectoryInfo[] folders = di.GetDirectories(folderDatePart);
                    if (folders.Length > 0)
                    {
                        historyFolders.AddRange(folders);
                    }
                }

                return historyFolders;
            }

            // Returns no folders, because log file collection is disabled
            return historyFolders;
        }

        /// <summary>
        /// Adds every matching file from each selected history folder under History/&lt;folder
        /// name&gt;/. It reports progress as a count over the folder total, such as 3/12.
        /// </summary>
        private void AddHistoryFilesToArchive(Zipper archive, LogFileCollection logFileCollection, string methodToCollect)
        {
            List<DirectoryInfo> historyFolderList = GetHistoryFileNamesForCollectionPeriod(logFileCollection, methodToCollect);
            if (historyFolderList.Count > 0)
            {
                int collected = 0;
                foreach (var folder in historyFolderList)
                {
                    if (CancelCollection)
                        return;
                    collected++;
                    FireStageChanged(DiagnosticCollectionStage.Collecting_HistoryFiles, $"{collected:N0}/{historyFolderList.Count:N0}");
                    // Slices the 10-character date right after the underscore of the trailing
                    // stamp, which assumes the folder name ends with that 19-character stamp. For
                    // Abc_ followed by a stamp, the name is 23 long, so the start index is 23 - 20
                    // + 1 = 4, the first character after Abc_.
                    var dateStr = folder.Name.Substring(folder.Name.Length - ALL_HISTORY_FOLDERS_SUFFIX.Length + 1, 10); // MM_dd_yyyy of the folder's timestamp
                    var searchMask = "*" + dateStr + "*";
                    // Only files whose names contain the folder's own date are taken. A folder
                    // with none logs at Info level and is skipped.
                    FileInfo[] historyFiles = folder.GetFiles(searchMask);
                    if (historyFiles.Length > 0)
                    {
                        foreach (FileInfo fileInfo in historyFiles)
                        {
                            if (CancelCollection)
                                return;
                            // Not wrapped in a try, so a failure while adding a history file
                            // leaves Collect.
                            archive.CreateEntryFromFile(fileInfo.FullName, @"History/" + folder.Name + "/" + fileInfo.Name);
                        }
                    }
                    else
                    {
                        _logger.Info("No history files to archive found in " + folder.Name + " matching mask=" + searchMask);
                    }
                }
            }
            else
            {
                _logger.Warn("No history folders found within date range");
            }
        }

        /// <summary>
        /// Archives every method file and every plate definition file that the repositories report.
        /// It logs and continues past any per-file exception, and it does not poll CancelCollection
        /// inside either loop.
        /// </summary>
        private void CollectAllMethodAndPlateFiles(Zipper archive)
        {
            // A null or empty result only logs a warning naming the methods directory, and then
            // the plate step still runs.
            IEnumerable<FileInfo> methodFiles = _methodRepository.GetMethodsFileInfo();
            if (methodFiles != null && methodFiles.Any())
            {
                foreach (FileInfo fileInfo in methodFiles)
                {
                    try
                    {
                        archive.CreateEntryFromFile(fileInfo.FullName, @"Methods/" + fileInfo.Name);
                    }
                    catch(IOException ex2)
                    {
                        // It already exists
                        _logger.Warn("IO Exception while creating archive entry for " + fileInfo.Name, ex2);
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn("Exception while creating archive entry for " + fileInfo.Name, ex);
                    }
                }
            }
            else
            {
                _logger.Warn("No method files found in " + Standards.Instance.SonoLab10MethodsDirectory);
            }

            // Plate files follow the same null-or-empty rule and go under Plate Definitions/.
            var plateFiles = _holderRepository.GetHoldersFileInfo();
            if (plateFiles != null && plateFiles.Count > 0)
            {
                foreach (FileInfo fileInfo in plateFiles)
                {
                    try
                    { 
                        archive.CreateEntryFromFile(fileInfo.FullName, @"Plate Definitions/" + fileInfo.Name);
                    }
                    catch (IOException ex2)
                    {
                        // It already exists
                        _logger.Warn("IO Exception while creating archive entry for " + fileInfo.Name, ex2);
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn("Exception while creating archive entry for " + fileInfo.Name, ex);
                    }
                }
            }
            else
            {
                _logger.Warn("No plate definition files found in " + Standards.Instance.SonoLab10PlateDefinitionsDirectory);
            }
        }
        /// <summary>
        /// Archives one method file plus the plate definition named by that method's HolderName. A
        /// missing method file, an unloadable method or a missing plate file each log a warning and
        /// add nothing further.
        /// </summary>
        private void CollectSelectedMethodAndPlateFile(Zipper archive, string methodToCollect)
        {
            // The path is the methods directory, the method name, a dot and the configured method
            // extension. The repository is not used to locate the file.
            FileInfo fileInfo = new FileInfo(Standards.Instance.SonoLab10MethodsDirectory + @"\" + methodToCollect + "." + Standards.Instance.MethodExtension);
            if (fileInfo.Exists)
            {
                try
                {
                    archive.CreateEntryFromFile(fileInfo.FullName, @"Methods/" + fileInfo.Name);
                }
                catch (IOException ex2)
                {
                    // It already exists
                    _logger.Warn("IO Exception while creating archive entry for " + fileInfo.Name, ex2);
                }
                catch (Exception ex)
                {
                    _logger.Warn("Exception while creating archive entry for " + fileInfo.Name, ex);
                }

                IMethod method;
                // The method is loaded to learn its holder. A null result stops here after the
                // method file itself has already been added.
                _methodRepository.GetMethod(methodToCollect, out method);
                if (method == null)
                {
                    _logger.Warn("Unable to load method " + methodToCollect + " to discover associated plate");
                    return;
                }
                string holderName = method.HolderName;
                // The plate file path is built the same way from the plate definitions directory
                // and the plate extension.
                fileInfo = new FileInfo(Standards.Instance.SonoLab10PlateDefinitionsDirectory + @"\" + holderName + "." + Standards.Instance.PlateExtension);
                if (fileInfo.Exists)
                {
                    // Unlike the method entry above, this call has no try, so an exception here
                    // leaves Collect.
                    archive.CreateEntryFromFile(fileInfo.FullName, @"Plate Definitions/" + fileInfo.Name);
                }
                else
                {
                    _logger.Warn("Unable to find " + holderName + " in " + Standards.Instance.SonoLab10PlateDefinitionsDirectory);
                }
            }
            else
            {
                _logger.Warn("Unable to find " + methodToCollect + " in " + Standards.Instance.SonoLab10MethodsDirectory);
            }
        }
        /// <summary>
        /// The empty string (COLLECT_ALL_METHODS) selects every method and plate file. Any other
        /// value, including null, is treated as a single method name.
        /// </summary>
        private void AddMethodAndPlateFilesToArchive(Zipper archive, string methodToCollect)
        {
            if (methodToCollect == COLLECT_ALL_METHODS)
            {
                CollectAllMethodAndPlateFiles(archive);
            }
            else
            {
                CollectSelectedMethodAndPlateFile(archive, methodToCollect);
            }
        }

        /// <summary>
        /// Lists the top-level .txt files in the method failure logs folder. A missing folder makes
        /// GetFiles throw.
        /// </summary>
        public List<FileInfo> GetAllMethodFailureReportFiles()
        {
            List<FileInfo> failureReportFiles = new List<FileInfo>();
            DirectoryInfo di = new DirectoryInfo(Standards.Instance.SonoLab10MethodFailureLogsDirectory);
            FileInfo[] logFiles = di.GetFiles("*.txt");
            foreach (FileInfo fi in logFiles)
            {
                failureReportFiles.Add(fi);
            }
            return failureReportFiles;
        }

        /// <summary>
        /// Places each report under Method Failure Reports/. Cancellation is polled per file, and
        /// per-file IOExceptions are logged and skipped.
        /// </summary>
        private void AddMethodFailureReportFilesToArchive(Zipper archive)
        {
            List<FileInfo> methodFailureReportFiles = GetAllMethodFailureReportFiles();
            if (methodFailureReportFiles.Count > 0)
            {
                foreach (FileInfo fileInfo in methodFailureReportFiles)
                {
                    if (CancelCollection)
                        return;
                    try
                    {
                        archive.CreateEntryFromFile(fileInfo.FullName, @"Method Failure Reports/" + fileInfo.Name);
                    }
                    catch (IOException ex)
                    {
                        // Usually due to trying to create a zip entry within the archive that matches a previous one
                        // In this case, the file will be skipped and the IO exception logged
                        _logger.Warn("Exception while trying to add " + fileInfo.FullName + " to diagnostic data; file will be skipped", ex);
                    }
                }
            }
            else
            {
                _logger.Warn("No method failure report log files found");
            }
        }

        /// <summary>
        /// Reads the system uptime counter and returns the time since the last boot.
        /// </summary>
        private TimeSpan GetUpTime()
        {
            using (var uptime = new PerformanceCounter("System", "System Up Time"))
            {
                // This first read establishes the counter's initial sample, and the second read
                // supplies the value that is returned.
                uptime.NextValue();

                return TimeSpan.FromSeconds(uptime.NextValue());
            }
        }

        /// <summary>
        /// Returns total CPU use across all processors as text with two decimals, for example
        /// 12.3456 becomes 12.35%.
        /// </summary>
        private string GetCpuUsage()
        {
            using (var cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total"))
            {
                cpuCounter.NextValue();
                // A rate counter needs two samples. The one-second wait between them is the
                // interval measured, and it makes each call take at least a second.
                Thread.Sleep(1000);
                float percentProcUtilized = cpuCounter.NextValue();
                return string.Format("{0:F2}%", percentProcUtilized);
            }
        }

        /// <summary>
        /// Returns a detached element with one attribute that the caller must append. For example,
        /// SerialNumber, Value and 42 give &lt;SerialNumber Value="42" /&gt;.
        /// </summary>
        private XmlNode CreateNodeWithAttribute(XmlDocument xmlDoc, string nodeText, string attribName, string attribValue)
        {
            XmlNode node = xmlDoc.CreateElement(nodeText);
            XmlAttribute attribute = xmlDoc.CreateAttribute(attribName);
            attribute.Value = attribValue;
            node.Attributes.Append(attribute);
            return node;
        }
        /// <summary>
        /// Static, so it is initialised before any instance exists and is shared by both
        /// constructors' instances.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Creates XML file containing system setting, status, and current user
        /// </summary>
        private void CreateXmlFile(string xmlFullPath, string userNotes = "")
        {
            // The document is built in memory and written only by the Save at the end. Every early
            // return on cancellation leaves xmlFullPath untouched by this call.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.CreateXmlDeclaration("1.0", null, null);

            XmlNode diagNode = xmlDoc.CreateElement("DiagnosticsData");
            xmlDoc.AppendChild(diagNode);

            // Database Settings
            XmlAttribute attribute;
            XmlNode databaseNode = xmlDoc.CreateElement("Database");
            diagNode.AppendChild(databaseNode);
            FireStageChanged(DiagnosticCollectionStage.Collecting_SystemStatus);
            // Walks every DatabaseKey value but writes only those marked as diagnostic data.
            foreach (DatabaseKey key in Enum.GetValues(typeof(DatabaseKey)))
            {
                if (CancelCollection)
                    return;
                // A key with no DiagnosticDataAttribute counts as not diagnostic, because the
                // null-conditional chain falls back to false.
                bool isDiagnosticData = key.GetAttribute<DiagnosticDataAttribute>()?.IsDiagnosticData ?? false;

                if (isDiagnosticData)
                {
                    XmlNode setting = xmlDoc.CreateElement("Setting");
                    databaseNode.AppendChild(setting);
                    string name = key.ToString();
                    // The enum member name becomes the attribute name, so each key yields its own
                    // <Setting Name="value" /> element rather than a shared Name/Value pair.
                    attribute = xmlDoc.CreateAttribute(name);
                    attribute.Value = _keyValueRepository.GetValue(key);
                    setting.Attributes.Append(attribute);
                }
            }

            // Current User
            if (CancelCollection)
                return;
            XmlNode currentUserNode = xmlDoc.CreateElement("CurrentUser");
            diagNode.AppendChild(currentUserNode);
            attribute = xmlDoc.CreateAttribute("Login");
            // Login, first and last name of the current user are copied as given by the user
            // manager.
            attribute.Value = _currentUserManager.CurrentUsername;
            currentUserNode.Attributes.Append(attribute);
            attribute = xmlDoc.CreateAttribute("First");
            attribute.Value = _currentUserManager.CurrentUserFirstName;
            currentUserNode.Attributes.Append(attribute);
            attribute = xmlDoc.CreateAttribute("Last");
            attribute.Value = _currentUserManager.CurrentUserLastName;
            currentUserNode.Attributes.Append(attribute);

            // User Notes
            if (!string.IsNullOrEmpty(userNotes.Trim()))
            {
                // Reached only when the notes contain a non-whitespace character. Trim is called
                // on the argument directly, so userNotes must not be null. The stored value keeps
                // the original leading and trailing spaces.
                XmlNode userNotesNode = xmlDoc.CreateElement("UserNotes");
                diagNode.AppendChild(userNotesNode);
                attribute = xmlDoc.CreateAttribute("Notes");
                attribute.Value = userNotes;
                userNotesNode.Attributes.Append(attribute);
            }

            // AboutTileVM
            XmlNode aboutTileNode = xmlDoc.CreateElement("AboutTab");
            // The AboutTab element is always present. When acoustics are disconnected it carries
            // only Connected="False" and no child values.
            diagNode.AppendChild(aboutTileNode);

            // Controller, power board, deck and transducer details are read only while acoustics
            // are connected.
            if (_instrumentStatus.AcousticsConnected)
            {
                if (CancelCollection)
                    return;
                // Since this is shown at the top of the UI, collect it first, in case we don't collect everything due to cancellation
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "SonoLab_10_Version", "Value", Standards.Instance.ApplicationVersionFull));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "InstrumentType", "Value", _instrument.InstrumentModel));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "SerialNumber", "Value", _instrument.InstrumentSerialNumber));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "WCSType", "Value", InstrumentConfiguration.Instrument.GetWaterControlScheme().ToDescription()));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "ControllerBoardSerialNumber", "Value", _instrument.ControllerSerialNumber));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "ControllerBoardVersion", "Value", _instrument.ControllerBoardVersion));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "ControllerFirmwareVersion", "Value", _instrument.ControllerFirmwareVersion));

                // The 220 and 230 checks are independent, so each instrument type adds only the
                // board serials that apply to it.
                if (InstrumentConfiguration.Instrument.Is220Type())
                {
                    if (CancelCollection)
                        return;
                    aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "PowerBoardSerialNumber", "Value", _instrument.PowerBoardSerialNumber));
                    aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "PowerBoardVersion", "Value", _instrument.PowerBoardVersion));
                    aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "PowerBoardFirmwareVersion", "Value", _instrument.PowerBoardFirmwareVersion));
                }

                if (InstrumentConfiguration.Instrument.Is230Type())
                {
                    if (CancelCollection)
                        return;
                    aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "OnDeckSerialNumber", "Value", _instrument.OnDeckSerialNumber));
                    aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "EBoxSerialNumber", "Value", _instrument.EBoxSerialNumber));
                    aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "WCSSerialNumber", "Value", _instrument.WscSerialNumber));
                }

                if (CancelCollection)
                    return;
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "TransducerSerialNumber", "Value", _instrument.TransducerSerialNumber));
                // The centre frequency is written divided by 1000. If the property is an integer
                // type, the division drops the remainder.
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "TransducerCenterFrequency", "Value", (_instrument.TransducerCenterFrequency / 1000).ToString()));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "TransducerImpedance", "Value", _instrument.TransducerImpedance.ToString()));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "AcousticEfficiency", "Value", _instrumentStatus.AcousticEfficiency.ToString()));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "MotionFirmwareVersion", "Value", _instrument.GetMotionFirmwareVersion()));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "API_IP_Address", "Value", "???"));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "Controller_Board_IP_Address", "Value", InstrumentConfiguration.Acoustic_IP_Address));
                aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "Motion_IP_Address", "Value", InstrumentConfiguration.Motion_IP_Address));
                // Exactly one RFID element is written. A serial link gives the port name, and
                // otherwise the address and port are joined with a single space.
                if (InstrumentConfiguration.IsRFIDCommSerial)
                {
                    aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "RFID_Serial_Port", "Value", InstrumentConfiguration.RFID_Serial_Port));
                }
                else
                {
                    aboutTileNode.AppendChild(CreateNodeWithAttribute(xmlDoc, "RFID_IP_Address", "Value", $"{InstrumentConfiguration.RFID_IP_Address} {InstrumentConfiguration.RFID_IP_Port}"));
                }
            }
            else
            {
                // An attribute on AboutTab rather than a child element marks the disconnected
                // case.
                attribute = xmlDoc.CreateAttribute("Connected");
                attribute.Value = "False";
                aboutTileNode.Attributes.Append(attribute);
            }

            // InstrumentStatus
            if (CancelCollection)
                return;
            // One <Status Name Value> element is written per entry that the instrument status
            // reports, in the order it returns them.
            XmlNode statusCategoryNode = xmlDoc.CreateElement("InstrumentStatus");
            diagNode.AppendChild(statusCategoryNode);
            IEnumerable<InstrumentStatusInfo> statusInfo = _instrumentStatus.GetCurrentStatus();
            foreach (var status in statusInfo)
            {
                if (CancelCollection)
                    return;
                XmlNode configSettingNode = xmlDoc.CreateElement("Status");
                statusCategoryNode.AppendChild(configSettingNode);
                attribute = xmlDoc.CreateAttribute("Name");
                attribute.Value = status.Name;
                configSettingNode.Attributes.Append(attribute);
                attribute = xmlDoc.CreateAttribute("Value");
                attribute.Value = status.Value.ToString();
                configSettingNode.Attributes.Append(attribute);
            }

            // Configuration
            XmlNode configCategoryNode = xmlDoc.CreateElement("Configuration");
            diagNode.AppendChild(configCategoryNode);
            // Each configuration setting is written with its value and the source it came from,
            // one element per setting.
            IEnumerable<ConfigSettingInfo> settings = InstrumentConfigurationManager.GetConfigurationSettings(string.Empty, false, true, false);
            foreach (var setting in settings)
            {
                if (CancelCollection)
                    return;
                XmlNode configSettingNode = xmlDoc.CreateElement("Setting");
                configCategoryNode.AppendChild(configSettingNode);
                attribute = xmlDoc.CreateAttribute("Name");
                attribute.Value = setting.Name;
                configSettingNode.Attributes.Append(attribute);
                attribute = xmlDoc.CreateAttribute("Value");
                attribute.Value = setting.Value.ToString();
                configSettingNode.Attributes.Append(attribute);
                attribute = xmlDoc.CreateAttribute("Source");
                attribute.Value = setting.Source.ToString();
                configSettingNode.Attributes.Append(attribute);
            }

            // Windows
            FireStageChanged(DiagnosticCollectionStage.Collecting_WindowsStatistics);
            // The Windows section holds the machine name and then memory, drives, uptime, CPU and
            // network details.
            XmlNode windowsNode = xmlDoc.CreateElement("Windows");
            diagNode.AppendChild(windowsNode);
            attribute = xmlDoc.CreateAttribute("Machine");
            attribute.Value = Environment.MachineName;
            windowsNode.Attributes.Append(attribute);

            // Memory
            ObjectQuery wmiQuery = new ObjectQuery("SELECT * FROM Win32_OperatingSystem");
            // Win32_OperatingSystem reports both memory figures in kilobytes, which is why they
            // are multiplied by 1024 before formatting.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery);
            try
            {
                // Only the first operating system instance is used. No results gives null, and the
                // Memory element is then omitted.
                var memAttributes = searcher.Get().Cast<ManagementObject>().Select(mo => new
                {
                    FreePhysicalMemory = Double.Parse(mo["FreePhysicalMemory"].ToString()),
                    TotalVisibleMemorySize = Double.Parse(mo["TotalVisibleMemorySize"].ToString())
                }).FirstOrDefault();
                if (memAttributes != null)
                {
                    if (CancelCollection)
                        return;
                    XmlNode memoryNode = xmlDoc.CreateElement("Memory");
                    windowsNode.AppendChild(memoryNode);
                    // Percent in use is (total - free) / total * 100. For example, a total of
                    // 8,000,000 KB with 2,000,000 KB free gives 75.00.
                    double percentFull = (memAttributes.TotalVisibleMemorySize - memAttributes.FreePhysicalMemory) /
                        memAttributes.TotalVisibleMemorySize * 100.0;
                    attribute = xmlDoc.CreateAttribute("TotalVisibleMemorySize");
                    attribute.Value = (memAttributes.TotalVisibleMemorySize * 1024).FormatBytes();
                    memoryNode.Attributes.Append(attribute);
                    attribute = xmlDoc.CreateAttribute("FreePhysicalMemory");
                    attribute.Value = (memAttributes.FreePhysicalMemory * 1024).FormatBytes();
                    memoryNode.Attributes.Append(attribute);
                    attribute = xmlDoc.CreateAttribute("PercentMemoryInUse");
                    attribute.Value = $"{percentFull:F2}";
                    memoryNode.Attributes.Append(attribute);
                }
                searcher.Dispose();
            }
            catch (Exception ex)
            {
                // Any failure in the query or in parsing the numbers only logs a warning, and the
                // rest of the XML is still built.
                _logger.Warn(ex.ToString());
            }

            // Drives
            DriveInfo[] drives = DriveInfo.GetDrives();
            // A Drives element appears only if at least one drive is reported. Each drive always
            // gets its Name and DriveType.
            if (drives.Length > 0)
            {
                XmlNode drivesNode = xmlDoc.CreateElement("Drives");
                windowsNode.AppendChild(drivesNode);
                foreach (DriveInfo drive in drives)
                {
                    if (CancelCollection)
                        return;
                    XmlNode driveNode = xmlDoc.CreateElement("Drive");
                    drivesNode.AppendChild(driveNode);
                    attribute = xmlDoc.CreateAttribute("Name");
                    attribute.Value = drive.Name;
                    driveNode.Attributes.Append(attribute);

                    attribute = xmlDoc.CreateAttribute("DriveType");
                    attribute.Value = drive.DriveType.ToString();
                    driveNode.Attributes.Append(attribute);

                    // Network and CD-ROM drives keep only name and type, and no space figures are
                    // queried for them.
                    if (drive.DriveType == DriveType.Network || drive.DriveType == DriveType.CDRom)
                        continue; // skip network share mounts or CD-ROMS, which just never seem to respond to these calls

                    try
                    {
                        // Reading space from a drive that is not ready throws. The catch below
                        // logs that and leaves the drive element without size attributes.
                        long freeSpaceInBytes = drive.TotalFreeSpace;
                        attribute = xmlDoc.CreateAttribute("FreeSpace");
                        attribute.Value = freeSpaceInBytes.FormatBytes();
                        driveNode.Attributes.Append(attribute);
                        attribute = xmlDoc.CreateAttribute("TotalSize");
                        attribute.Value = drive.TotalSize.FormatBytes();
                        driveNode.Attributes.Append(attribute);
                        // For example, 500 GB total with 125 GB free gives 75.00 percent in use.
                        // The cast to double keeps the division from truncating.
                        double percentFull = (drive.TotalSize - (double)freeSpaceInBytes) / drive.TotalSize * 100.0;
                        attribute = xmlDoc.CreateAttribute("PercentDiskInUse");
                        attribute.Value = $"{percentFull:F2}";
                        driveNode.Attributes.Append(attribute);
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn("Exception while determining drive free disk space", ex);
                    }
                }
            }

            // Uptime
            XmlNode uptimeNode = xmlDoc.CreateElement("Uptime");
            windowsNode.AppendChild(uptimeNode);
            if (CancelCollection)
                return;
            // Uptime is read through a performance counter, and CPU usage adds a one-second sample
            // after it.
            TimeSpan sinceLastBoot = GetUpTime();
            attribute = xmlDoc.CreateAttribute("SinceLastBoot");
            // The g format gives the general short form with days, then hours, minutes and
            // seconds, for example 1:2:03:04 for one day, two hours, three minutes and four
            // seconds.
            attribute.Value = sinceLastBoot.ToString("g");
            uptimeNode.Attributes.Append(attribute);

            // CPU
            if (CancelCollection)
                return;
            XmlNode cpuNode = xmlDoc.CreateElement("CPU");
            windowsNode.AppendChild(cpuNode);
            if (CancelCollection)
                return;
            attribute = xmlDoc.CreateAttribute("Usage");
            // Blocks for the one-second sampling interval inside GetCpuUsage.
            attribute.Value = GetCpuUsage();
            cpuNode.Attributes.Append(attribute);

            // Network
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            // Every adapter is listed, including disconnected ones, with its name, description,
            // type, MAC address and operational status.
            if (nics.Length > 0)
            {
                XmlNode networkNode = xmlDoc.CreateElement("Network");
                windowsNode.AppendChild(networkNode);
                attribute = xmlDoc.CreateAttribute("NumberOfAdapters");
                attribute.Value = nics.Length.ToString();
                networkNode.Attributes.Append(attribute);
                foreach (NetworkInterface adapter in nics)
                {
                    if (CancelCollection)
                        return;
                    XmlNode adapterNode = xmlDoc.CreateElement("Adapter");
                    networkNode.AppendChild(adapterNode);
                    attribute = xmlDoc.CreateAttribute("Name");
                    attribute.Value = adapter.Name;
                    adapterNode.Attributes.Append(attribute);
                    attribute = xmlDoc.CreateAttribute("Description");
                    attribute.Value = adapter.Description;
                    adapterNode.Attributes.Append(attribute);
                    attribute = xmlDoc.CreateAttribute("InterfaceType");
                    attribute.Value = adapter.NetworkInterfaceType.ToString();
                    adapterNode.Attributes.Append(attribute);
                    if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                    {
                        IPInterfaceProperties properties = adapter.GetIPProperties();
                        IPv4InterfaceProperties v4Properties = properties.GetIPv4Properties();
                        // IPAssignment is added only for IPv4-capable adapters. DHCP maps to
                        // Automatic and anything else to Static.
                        string ipAssignment = v4Properties.IsDhcpEnabled ? "Automatic" : "Static";
                        attribute = xmlDoc.CreateAttribute("IPAssignment");
                        attribute.Value = ipAssignment;
                        adapterNode.Attributes.Append(attribute);
                    }

                    attribute = xmlDoc.CreateAttribute("PhysicalAddress");
                    attribute.Value = adapter.GetPhysicalAddress().ToString();
                    adapterNode.Attributes.Append(attribute);
                    attribute = xmlDoc.CreateAttribute("Status");
                    attribute.Value = adapter.OperationalStatus.ToString();
                    adapterNode.Attributes.Append(attribute);
                }
            }

            // Instrument Parameters
            FireStageChanged(DiagnosticCollectionStage.Collecting_InstrumentStatus);
            // Board parameters are collected only for 220-type instruments, by sending each
            // configured command to the 220 controller.
            if (InstrumentConfiguration.Instrument.Is220Type())
            {
                XmlNode bpCategoryNode = xmlDoc.CreateElement("BoardParameters_220");
                diagNode.AppendChild(bpCategoryNode);

                foreach (string cmdToRun in InstrumentConfiguration.Diagnostics_220_BoardParametersToCollect)
                {
                    if (CancelCollection)
                        return;
                    XmlNode configSettingNode = xmlDoc.CreateElement("BoardParam");
                    bpCategoryNode.AppendChild(configSettingNode);
                    // The trimmed command text becomes the attribute name and the controller's
                    // reply becomes its value, so each command produces one BoardParam element.
                    attribute = xmlDoc.CreateAttribute(cmdToRun.Trim());
                    attribute.Value = _acoustic220Controller.SendDirectCommand(cmdToRun.Trim());
                    configSettingNode.Attributes.Append(attribute);
                }
            }

            // Install Folder
            var folder = new DirectoryInfo(CalcInstallFolderForApplication());
            // Lists only the top-level files of the install folder. When the executable name is
            // not one of the known ones, a warning is logged instead.
            if (folder.Exists)
            {
                FileInfo[] fileInfos = folder.GetFiles("*.*");
                XmlNode installFolderNode = xmlDoc.CreateElement("InstallFolderContents");
                diagNode.AppendChild(installFolderNode);
                attribute = xmlDoc.CreateAttribute("Path");
                attribute.Value = folder.FullName;
                installFolderNode.Attributes.Append(attribute);
                attribute = xmlDoc.CreateAttribute("FileCount");
                attribute.Value = fileInfos.Length.ToString();
                installFolderNode.Attributes.Append(attribute);
                foreach (FileInfo fileInfo in fileInfos)
                {
                    if (CancelCollection)
                        return;
                    XmlNode fileNode = xmlDoc.CreateElement("File");
                    attribute = xmlDoc.CreateAttribute("Name");
                    attribute.Value = fileInfo.Name;
                    fileNode.Attributes.Append(attribute);
                    attribute = xmlDoc.CreateAttribute("Created");
                    // Despite the attribute name, the value is the last write date in the current
                    // culture's short date format.
                    attribute.Value = fileInfo.LastWriteTime.ToShortDateString();
                    fileNode.Attributes.Append(attribute);
                    attribute = xmlDoc.CreateAttribute("Size");
                    attribute.Value = $"{fileInfo.Length} bytes";
                    fileNode.Attributes.Append(attribute);
                    installFolderNode.AppendChild(fileNode);
                }
            }
            else
            {
                _logger.Warn("Unable to determine install folder for " + AppDomain.CurrentDomain.FriendlyName);
            }

            if (CancelCollection)
                return;
            // Reached only when no cancellation check fired, so a saved file always has every
            // section that applied.
            xmlDoc.Save(xmlFullPath);
        }

        /// <summary>
        /// Scan logging directory for files in within date range and return their full file paths
        /// </summary>
        /// <param name="earliestDate">The earliest log file date to fetch files from</param>
        public List<FileInfo> GetLogFileNames(DateTime earliestDate)
        {
            // Returns the top-level log files written on or after the calendar date of
            // earliestDate, plus every crash log. On a cluster instrument it reads the per-unit
            // logs subfolder.
            List<FileInfo> logFileList = new List<FileInfo>();
            string logsDirectory = InstrumentConfiguration.IsClusterInstrument ? Standards.Instance.SonoLab10LogsDirectory + @"\" + InstrumentConfiguration.ClusterInstrumentName
                : Standards.Instance.SonoLab10LogsDirectory;
            DirectoryInfo di = new DirectoryInfo(logsDirectory);
            // Only the log extension is matched here, and files in subfolders are ignored.
            var logFiles = di.GetFiles("*." + Standards.Instance.LogExtension);
            foreach (var file in logFiles)
            {
                string fileDateStr = file.LastWriteTime.ToString("MMM dd, yyyy -- HH:mm");
                // Only the date parts are compared. With earliestDate at 15:00 on some day, a file
                // last written at 00:01 that same day is still included.
                if (file.LastWriteTime.Date >= earliestDate.Date)
                {
                    logFileList.Add(file);
                }
                else
                {
                    _logger.Debug($"Skipping log file " + file.Name + ", last written to " + fileDateStr);

                }
            }
            // Crash logs are always collected if they exist, regardless of date
            var crashLogs = di.GetFiles("*Crash*.txt");
            // Crash logs are matched by name in the same folder and appended after the dated logs.
            foreach (var file in crashLogs)
            {
                // no need to check last write time
                logFileList.Add(file);
            }
            return logFileList;
        }

        /// <summary>
        /// Add all log files within date range
        /// </summary>
        private void AddLogFilesToArchive(Zipper archive, LogFileCollection logFileCollection)
        {
            // This switch only logs which period was requested. The cutoff itself is computed
            // below.
            switch (logFileCollection)
            {
                case LogFileCollection.All:
                    _logger.Info("Collecting all log and history files on instrument");
                    break;
                case LogFileCollection.LastWeek:
                    _logger.Info("Collecting last week's log and history files on instrument");
                    break;
                case LogFileCollection.LastMonth:
                    _logger.Info("Collecting last month's log and history files files on instrument");
                    break;
                case LogFileCollection.None:
                default:
                    _logger.Info("Not collecting any log or history files");
                    break;
            }

            // All maps to MinValue, which keeps every log. LastWeek and LastMonth map to now minus
            // 7 or 31 days, and since only dates are compared, files from that boundary date are
            // included. None and any other value map to MaxValue, so only crash logs remain.
            DateTime earliestLogTime = logFileCollection == LogFileCollection.All ? DateTime.MinValue
                : (logFileCollection == LogFileCollection.LastWeek ? DateTime.Now.Subtract(TimeSpan.FromDays(7.0))
                : (logFileCollection == LogFileCollection.LastMonth ? DateTime.Now.Subtract(TimeSpan.FromDays(31.0)) : DateTime.MaxValue));
            List<FileInfo> logFileList = GetLogFileNames(earliestLogTime);
            if (logFileList.Count > 0)
            {
                int collected = 0;
                foreach (var logFile in logFileList)
                {
                    if (CancelCollection)
                        return;
                    collected++;
                    // Reports progress per file as a count over the total, such as 5/40, under the
                    // log files stage.
                    FireStageChanged(DiagnosticCollectionStage.Collecting_LogFiles, $"{collected:N0}/{logFileList.Count:N0}");
                    archive.CreateEntryFromFile(logFile.FullName, @"Logs/" + logFile.Name);
                }
            }
            else
            {
                // Runs when there are neither dated logs nor crash logs, so the archive still
                // shows a Logs entry.
                archive.CreateEntry(@"Logs"); // Include an empty log file folder
                _logger.Info("No log files found within date range");
            }
        }

        /// <summary>
        /// Copies specified diagnostic file to specified location
        /// </summary>
        /// <param name="diagnosticDataFile">Location of diagnostic file on instrument</param>
        /// <param name="targetPath">Target location to copy diagnostic file to</param>
        public ExportResult Export(string diagnosticDataFile, string targetPath)
        {
            // Returns CopyFailure when the drive holding targetPath is not ready. Otherwise it
            // checks free space against the file size before copying.
            DriveInfo di = new DriveInfo(Path.GetPathRoot(targetPath));
            if (!di.IsReady)
                return ExportResult.CopyFailure;
            FileInfo fileInfo = new FileInfo(diagnosticDataFile);
            // Free space must strictly exceed the file size. A file exactly as large as the free
            // space is reported as NotEnoughRoom.
            if (di.AvailableFreeSpace > fileInfo.Length)
            {
                // Emulated space failures are spent first. Each one waits a second and returns
                // NotEnoughRoom, and the copy counter is not touched until this one reaches zero.
                // With both counters at 1, the first call reports NotEnoughRoom, the second
                // CopyFailure and the third copies for real.
                if (_emulDiskSpaceFailures > 0)
                {
                    _emulDiskSpaceFailures--;
                    Thread.Sleep(1000);
                    return ExportResult.NotEnoughRoom;
                }
                try
                {
                    if (_emulFileCopyFailures > 0)
                    {
                        _emulFileCopyFailures--;
                        Thread.Sleep(1000);
                        return ExportResult.CopyFailure;
                    }
                    // File.Copy without the overwrite flag throws an IOException if targetPath
                    // already exists. That is reported as CopyFailure, while other exception types
                    // leave Export.
                    File.Copy(diagnosticDataFile, targetPath);
                }
                catch (IOException)
                {
                    return ExportResult.CopyFailure;
                }
            }
            else
                return ExportResult.NotEnoughRoom;
            // Reached only after a real copy completed without throwing.
            return ExportResult.Success;
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised on the collecting thread, so handlers run synchronously and delay collection
        /// while they execute.
        /// </summary>
        public event DiagnosticStageChangedEvent StageChanged;

        /// <summary>
        /// Does nothing when no handler is attached. The message is empty for a stage start and
        /// holds a count such as 3/12 for progress.
        /// </summary>
        private void FireStageChanged(DiagnosticCollectionStage stage, string message = "")
        {
            if (StageChanged != null)
                StageChanged(this, new DiagnosticStageChangedEventArgs(stage, message));
        }

        #endregion

        /// <summary>
        /// Set only by the constructors. Exactly one of the two controller fields is non-null,
        /// depending on the overload used.
        /// </summary>
        private IInstrument _instrument;
        private IInstrumentStatus _instrumentStatus;
        private IKeyValueRepository _keyValueRepository;
        private IMethodRepository _methodRepository;
        private IHolderRepository _holderRepository;
        private ICurrentUserManager _currentUserManager;
        private IAcoustic230Controller _acoustic230Controller;
        private IAcoustic220Controller _acoustic220Controller;

        /// <summary>
        /// Callers pass this empty string as methodToCollect to request every method, every plate
        /// and all history folders.
        /// </summary>
        public static string COLLECT_ALL_METHODS = string.Empty;

        /// <summary>
        /// Name of the generated XML on disk (after any cluster prefix) and of its entry in the
        /// archive.
        /// </summary>
        private static string DIAGNOSTIC_DATA_FILE_NAME = "DiagnosticData.xml";
        /// <summary>
        /// Fixed absolute base folder for firmware logs. Its length is used to turn found paths
        /// into archive subfolders, and a missing folder only produces a warning.
        /// </summary>
        private static string FIRMWARE_FOLDER = "C:\\Projects\\Firmware 230 Series";
    }
}
