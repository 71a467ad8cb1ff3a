/*
 * Finds run-history folders on disk and loads the files each one holds. LoadSortedHistoryFolders
 * scans the history directory and turns each folder whose name carries a method name and a
 * timestamp into a HistoryFolder. It sorts them and stores the list in a field that
 * LoadPageOfSummaries later pages through, building a HistoryDataElement for each folder and
 * handing it this service. LoadSummaryData, LoadMeasurementData and LoadTreatmentData parse the
 * XML summary and the two CSV files, which are found by prefix and extension.
 * SetClusterInstrumentFolder retargets SourceOfData and ArchiveLocation, while FetchCount and
 * FetchRange page over SourceOfData's folders directly, in directory order and without sorting.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.History;
using Taldarix.Common.Interfaces;
using Math = System.Math;
using Taldarix.Common.Helpers;
using System.Xml.Serialization;

namespace Taldarix.SonoLab.History
{
    /// <summary>
    /// Reads history data from disk
    /// </summary>
    public class HistoryDataService : IHistoryDataService
    {
        /// <summary>
        /// Cutoff for AdjustTreatmentAndDelayDurations: summaries whose run started at or before
        /// this moment, and whose WasConverted has no value, get their delay and treatment
        /// durations divided by 1000 on load.
        /// </summary>
        protected static DateTime DATE_OF_DURATION_UNITS_CHANGE = new DateTime(2019, 9, 27, 13, 57, 42);
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        public const long MEASUREMENTS_FILE_CONSIDERED_LARGE = 1048576; // 2^20 = 1,048,576 = 1MB
        /// <summary>
        /// Group 1 is the method name; groups 2 to 7 are month, day, year, hour, minute and second.
        /// For example, "Shear_03_14_2021-09-05-30" gives 14 March 2021 at 09:05:30. The greedy
        /// first group lets method names contain underscores, because matching backtracks to the
        /// last block that fits.
        /// </summary>
        private static readonly Regex rgxFolderNames = new Regex(@"^(.*)_(\d{2}?)_(\d{2}?)_(\d{4}?)-(\d{2}?)-(\d{2}?)-(\d{2}?)$");
        private const string ARCHIVE_FOLDER = "Archive";
        /// <summary>
        /// Result of the latest LoadSortedHistoryFolders call, replaced as a whole list under the
        /// lock. It stays null until that method has run once, and LoadPageOfSummaries reads it
        /// without taking the lock.
        /// </summary>
        private List<HistoryFolder> _sortedHistoryFolders;
        /// <summary>
        /// Static, so scans are serialised across every instance of the service, not just within
        /// one.
        /// </summary>
        private static readonly object _loadSortedHistoryFoldersLock = new object();

        private readonly IEventAggregator _eventAggregator;
        private IInstrumentStatus _instrumentStatus;
        private IMethodRunSummaryFileWriter _methodRunSummaryFileWriter;
        private DateTime _mostRecentLoadedHistory = DateTime.MinValue; // get the most recent history summary so as not to archive this one
        private DateTime _oldestRecentLoadedHistory = DateTime.MaxValue; // get the oldest history summary so as not to archive this one
        #region Constructors

        /// <summary>
        /// Starts with the top-level history and archive directories; a cluster instrument
        /// subfolder is chosen later through SetClusterInstrumentFolder.
        /// </summary>
        public HistoryDataService(IEventAggregator eventAggregator, IInstrumentStatus instrumentStatus, IMethodRunSummaryFileWriter methodRunSummaryFileWriter)
        {
            _eventAggregator = eventAggregator;
            _instrumentStatus = instrumentStatus;
            _methodRunSummaryFileWriter = methodRunSummaryFileWriter;
            UpdateSourceOfHistoryData();  // No cluster instrument in use
        }

        #endregion

        /// <summary>
        /// An empty or null folder name selects the standard directories. Otherwise both paths
        /// point below the history directory. For example, with history directory H and folder
        /// "Inst2", data comes from H\Inst2 and the archive is H\Inst2\Archive. The two properties
        /// are assigned without the scan lock.
        /// </summary>
        private void UpdateSourceOfHistoryData(string clusterInstrumentFolder = "")
        {
            if (string.IsNullOrEmpty(clusterInstrumentFolder))
            {
                SourceOfData = Standards.Instance.SonoLab10HistoryDirectory;
                ArchiveLocation = Standards.Instance.SonoLab10HistoryArchiveDirectory;
            }
            else
            {
                SourceOfData = Standards.Instance.SonoLab10HistoryDirectory + @"\" + clusterInstrumentFolder;
                ArchiveLocation = Standards.Instance.SonoLab10HistoryDirectory + @"\" + clusterInstrumentFolder + @"\" + ARCHIVE_FOLDER;
            }
        }

        /// <summary>
        /// Counts every immediate subdirectory of SourceOfData, including the archive folder and
        /// folders whose names do not match the history pattern. DirectoryInfo.GetDirectories
        /// throws if SourceOfData does not exist.
        /// </summary>
        public long NumberOfHistoryFolders
        {
            get
            {
                DirectoryInfo folder = new DirectoryInfo(SourceOfData);
                return folder.GetDirectories().Length;
            }
        }
        public void SetClusterInstrumentFolder(string clusterInstrumentFolder)
        {
            UpdateSourceOfHistoryData(clusterInstrumentFolder);
        }

        public HistoryFolderDiskUsage HistoryFolderInfo
        {
            get
            {
                // Returning early avoids a scan of a missing directory and gives callers the Empty
                // usage object instead of null.
                if (!Directory.Exists(SourceOfData))
                {
                    _logger.Info("Unable to locate history data at " + SourceOfData + ".");
                    return HistoryFolderDiskUsage.Empty;
                }
                HistoryFolderDiskUsage usage = null;
                // Any exception from the scan or the usage calculation is logged here and leaves
                // usage null, which the return below turns into Empty.
                ExceptionHandler.ExecuteAndLogException(() =>
                {
                    var archive = Directory.Exists(ArchiveLocation) ? new DirectoryInfo(ArchiveLocation) : null;
                    // Passing true scans the top-level history directory whatever cluster folder
                    // is selected. As a side effect, this replaces _sortedHistoryFolders with that
                    // full list. The archive argument is null when no archive directory exists.
                    usage = new HistoryFolderDiskUsage(LoadSortedHistoryFolders(true), archive);
                }, _logger, "Exception while calculating disk usage for history folders");
                return usage == null ? HistoryFolderDiskUsage.Empty : usage;
            }
        }
        /// <summary>
        /// Builds and stores the sorted list of recognised history folders and publishes
        /// LoadHistoryFilesProgress with the running folder count as it goes. Folders whose names
        /// do not match the pattern are logged and skipped. A name that matches but holds an
        /// impossible date, such as month 13, makes the DateTime constructor throw, and that
        /// exception leaves this method.
        /// </summary>
        public List<HistoryFolder> LoadSortedHistoryFolders(bool loadAllHistoryFolders)
        {
            lock (_loadSortedHistoryFoldersLock) // Complicated by race condition. Need to consistently refer to value of SourceOfData here.
            {
                var unexpectedFolders = new List<DirectoryInfo>();
                List<HistoryFolder> tempSortedHistoryFolders = new List<HistoryFolder>();

                // With true, the scan covers the root history directory; with false, it covers
                // SourceOfData, which may be a cluster instrument subfolder.
                string source = loadAllHistoryFolders ? Standards.Instance.SonoLab10HistoryDirectory : SourceOfData;

                DirectoryInfo folder = new DirectoryInfo(source);
                var stopwatch = Stopwatch.StartNew(); // start measuring elapsed time
                DirectoryInfo[] folderDirectories = GetAllHistoryDirectories(folder);

                _logger.Info($"{folderDirectories.Length} history folders");

                long numFoldersVisited = 0;
                // With fewer than 50 folders, the threshold equals the count, so progress is
                // published once, on the last folder. With 500 folders, the threshold is 10,
                // giving 50 updates. When there are no folders the threshold is 0, but the loop
                // body never runs, so no division by zero occurs.
                int numFoldersVisitedThreshold = folderDirectories.Length < 50 ? folderDirectories.Length : folderDirectories.Length / 50; // update the progress bar every 2%
                foreach (DirectoryInfo historyFolder in folderDirectories)
                {
                    numFoldersVisited++;
                    if (numFoldersVisited % numFoldersVisitedThreshold == 0)
                    {
                        Thread.Sleep(20);
                        _eventAggregator.GetEvent<LoadHistoryFilesProgress>().Publish(numFoldersVisited);
                    }
                    Match m = rgxFolderNames.Match(historyFolder.Name);
                    if (m.Success)
                    {
                        int month = Convert.ToInt32(m.Groups[2].Value);
                        int day = Convert.ToInt32(m.Groups[3].Value);
                        int year = Convert.ToInt32(m.Groups[4].Value);
                        int hour = Convert.ToInt32(m.Groups[5].Value);
                        int min = Convert.ToInt32(m.Groups[6].Value);
                        int sec = Convert.ToInt32(m.Groups[7].Value);
                        // Every numeric group is exactly two or four digits, so Convert.ToInt32
                        // cannot fail on format here; only out-of-range date parts can throw.
                        DateTime runTime = new DateTime(year, month, day, hour, min, sec);
                        tempSortedHistoryFolders.Add(new HistoryFolder(runTime, historyFolder));
                    }
                    else
                    {
                        _logger.Info("Unable to extract method name and date from history folder " + historyFolder.Name +
                                     ". History data will not be loaded.");
                        // The folder name probably doesn't meet the standard for history folders: <method name>_<mm>_<dd>_<yyyy>-<hh>-<mm>-<ss>
                    }
                }

                _logger.Info($"{tempSortedHistoryFolders.Count} history summaries were loaded in {stopwatch.Elapsed}");
                // Keep a sorted list of the history folders.
                tempSortedHistoryFolders.Sort();
                // Sorting uses HistoryFolder's own comparison. The field is assigned only after
                // the list is complete, so readers never see a partly filled list.
                _sortedHistoryFolders = tempSortedHistoryFolders;

                foreach (DirectoryInfo folderToArchive in unexpectedFolders)
                {
                    ArchiveHistoryFolder(folderToArchive); // don't archive these on the fly or we'll mess up our ienumerable
                }

                return _sortedHistoryFolders;
            }
        }

        /// <summary>
        /// Skips any folder whose name contains "Archive" (a case-sensitive substring test). On a
        /// cluster instrument, the result keeps the first-level instrument folders and adds their
        /// subfolders as well. The instrument folders themselves fail the name pattern later and
        /// are only logged.
        /// </summary>
        private static DirectoryInfo[] GetAllHistoryDirectories(DirectoryInfo historyFolder)
        {
            // Start with directories in user folder
            IEnumerable<DirectoryInfo> filteredFolderDirectories = historyFolder.GetDirectories().Where(f => !f.Name.Contains(ARCHIVE_FOLDER));
            var result = filteredFolderDirectories.ToList();
            // If cluster instrument - search for instrument directories in top level too
            if (InstrumentConfiguration.IsClusterInstrument)
            {
                // The Where query is lazy, but it runs over the array GetDirectories already
                // returned, so this second enumeration sees the same folders.
                foreach (DirectoryInfo instrumentDirectory in filteredFolderDirectories)
                    result.AddRange(instrumentDirectory.GetDirectories().Where(f => !f.Name.Contains(ARCHIVE_FOLDER)));
            }

            var folderDirectories = result.ToArray();

            return folderDirectories;
        }

        /// <summary>
        /// Refills histories with the entries of the sorted list from indexOfFirst up to pageSize
        /// items. LoadSortedHistoryFolders must have run first. For example, indexOfFirst 20 and
        /// pageSize 10 over 25 folders loads indexes 20 to 24. A negative start loads nothing. A
        /// failure on one entry is logged and that entry is left out. The result is true in every
        /// case that returns normally.
        /// </summary>
        public bool LoadPageOfSummaries(int indexOfFirst, int pageSize, ObservableCollection<IHistoryData> histories)
        {
            histories.Clear();
            // Load the summary data for this page
            int summaryIdx = indexOfFirst;
            for (summaryIdx = indexOfFirst; (summaryIdx >= 0) && (summaryIdx < indexOfFirst + pageSize) && (summaryIdx < this._sortedHistoryFolders.Count); summaryIdx++)
            {
                try
                {
                    HistoryDataElement hist = new HistoryDataElement(this._sortedHistoryFolders[summaryIdx].DirInfo.FullName, this, _eventAggregator);
                    // Entries whose DataState is still the enum default are dropped. Note that
                    // FetchRange instead keeps only SummaryLoaded.
                    if (hist.DataState != default(HistoryDataState))
                    {
                        histories.Add(hist);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Exception while loading page of summaries, indexed from " + indexOfFirst + " through " + (indexOfFirst + pageSize - 1) + ", at index " + summaryIdx + "." + Environment.NewLine + ex, ex);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the full path of the first file matching the summary prefix and extension, or an
        /// empty string when the folder or the file is missing.
        /// </summary>
        public static string GetSummaryFileName(string pathToHistory)
        {
            if (!Directory.Exists(pathToHistory)) return string.Empty;
            string historySummaryFileSearchPattern = (Standards.Instance.HistorySummaryPrefix + "*." + Standards.Instance.HistorySummaryExtension);
            DirectoryInfo historyFolderInfo = new DirectoryInfo(pathToHistory);
            FileInfo summaryFileInfo = historyFolderInfo.GetFiles(historySummaryFileSearchPattern).FirstOrDefault();
            if (summaryFileInfo == null)
            {
                _logger.Warn("No history summary file found in " + pathToHistory);
                return string.Empty;
            }
            return summaryFileInfo.FullName;
        }

        //Load the run data from the history run folder
        public bool LoadSummaryData(string pathToHistory, ref MethodRunSummary methodRunSummary, ref string summaryFileName)
        {
            // Fills methodRunSummary from the folder's XML summary and returns true only if it
            // passed every check. Both ref arguments may already be overwritten when the result is
            // false. Every exception is logged and turned into false.
            summaryFileName = GetSummaryFileName(pathToHistory);
            if (string.IsNullOrEmpty(summaryFileName))
                return false;

            // Gives up on the summary of the method that is executing right now when its file is
            // no longer on disk.
            if (_instrumentStatus.CurrentMethodState.IsExecuting()
                && _methodRunSummaryFileWriter.PathToSummaryForRunningMethod == pathToHistory
                && !File.Exists(summaryFileName))
                return false;

            try
            {
                using (StreamReader reader = new StreamReader(summaryFileName))
                {
                    // XmlSerializer reports malformed or invalid XML as InvalidOperationException,
                    // which the first catch below logs as invalid bytes.
                    XmlSerializer serial = new XmlSerializer(typeof(MethodRunSummary));
                    methodRunSummary = (MethodRunSummary)serial.Deserialize(reader);
                }
                // A summary without its method or run details cannot be shown, so it counts as a
                // failed load.
                if (methodRunSummary == null || methodRunSummary.Method == null ||
                    methodRunSummary.MethodRunDetails == null)
                    return false;

                // For an instrument model that uses plates, a missing holder is also a failed
                // load. A null InstrumentSummary would throw here and end up in the general catch.
                if ((methodRunSummary.Holder == null)
                    && (InstrumentTypeHelper.InstrumentModelToType(methodRunSummary.InstrumentSummary.InstrumentModel).UsesPlates()))
                    return false;

                // A WasConverted value of any kind means the durations are left untouched; only
                // summaries without one go through the date check.
                if (!methodRunSummary.WasConverted.HasValue)
                {
                    AdjustTreatmentAndDelayDurations(methodRunSummary);
                }
                // The Plate cast inside can throw for a holder of another type; that exception is
                // caught below and gives false.
                EnsureStripsHaveOneColumn(methodRunSummary);
            }
            catch (InvalidOperationException ex)
            {
                _logger.Error("Invalid bytes in history summary " + pathToHistory, ex);
                return false;
            }
            catch (IOException ex)
            {
                _logger.Error(ex.ToString(), ex);
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Exception encountered while loading history summary {0}.{1}{2}", pathToHistory, Environment.NewLine, ex), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// For instruments with a plate family whose plates are single-column, this forces the
        /// stored plate to one column. For example, a holder read with 12 columns becomes 1.
        /// Multi-column families and instruments without a plate family are left as read.
        /// </summary>
        private static void EnsureStripsHaveOneColumn(MethodRunSummary methodRunSummary)
        {
            var instrumentType = InstrumentTypeHelper.InstrumentModelToType(methodRunSummary.InstrumentSummary.InstrumentModel);
            var instrumentPlateFamily = instrumentType.GetInstrumentPlateFamily();
            if (instrumentPlateFamily != InstrumentPlateFamily.None)
            {
                var plate = (Plate)methodRunSummary.Holder;
                if (!instrumentPlateFamily.HasMultipleColumns() && plate.NumberOfColumns != 1)
                {
                    plate.NumberOfColumns = 1;
                }
            }
        }

        /// <summary>
        /// Applies only to runs that started at or before the cutoff. It visits every method step
        /// and scales the durations of delay and treatment steps down by 1000, so a stored 30000
        /// becomes 30. Other step types are unchanged. Because the summary is deserialised fresh on
        /// each load, the division happens once per loaded copy.
        /// </summary>
        private void AdjustTreatmentAndDelayDurations(MethodRunSummary summary)
        {
            if (summary.MethodRunDetails.StartTime > DATE_OF_DURATION_UNITS_CHANGE)
                return;
            summary.Method.VisitSteps(step =>
            {
                DelayStep delayStep = step as DelayStep;
                if (delayStep != null)
                {
                    delayStep.Duration /= 1000.0f;
                }
                else
                {
                    TreatmentStep treatmentStep = step as TreatmentStep;
                    if (treatmentStep != null)
                    {
                        treatmentStep.Duration /= 1000.0f;
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// Unlike GetSummaryFileName, this does not check that the folder exists first, so a
        /// missing path makes GetFiles throw.
        /// </summary>
        public static string GetMeasurementsFileName(string pathToHistory)
        {
            string historyMeasurementsFileSearchPattern = (Standards.Instance.HistoryMeasurementsPrefix + "*." + Standards.Instance.HistoryMeasurementsExtension);
            DirectoryInfo historyFolderInfo = new DirectoryInfo(pathToHistory);
            FileInfo measurementsFileInfo = historyFolderInfo.GetFiles(historyMeasurementsFileSearchPattern).FirstOrDefault();
            if (measurementsFileInfo == null)
            {
                _logger.Warn("No measurements file found in " + pathToHistory);
                return string.Empty;
            }
            return measurementsFileInfo.FullName;
        }

        /// <summary>
        /// Appends the valid rows of the folder's measurements CSV to allMeasurements without
        /// clearing it first. The header must match exactly. Rows with the wrong number of fields,
        /// or that HistoryMeasurementReading marks invalid, are logged or dropped. Any other
        /// failure gives ExceptionWhileLoading, but rows added before the failure stay in the
        /// collection.
        /// </summary>
        public LoadMeasurementsResult LoadMeasurementData(string pathToHistory, ObservableCollection<IMeasurementInfo> allMeasurements, ref string measurementFileName)
        {
            measurementFileName = GetMeasurementsFileName(pathToHistory);
            if (string.IsNullOrEmpty(measurementFileName))
                return LoadMeasurementsResult.MeasurementsFileNotFound;

            string[] allLines = new string[0];
            try
            {
                allLines = File.ReadAllLines(measurementFileName);
                if (allLines.Length == 0)
                {
                    _logger.Error("Measurements file " + measurementFileName + " is empty.");
                    return LoadMeasurementsResult.MeasurementsFileEmpty;
                }
            }
            catch (IOException ex)
            {
                // This is the HRESULT form of the Windows sharing-violation error, raised when
                // another process holds the file open in a way that blocks reading.
                var ERROR_SHARING_VIOLATION = unchecked((int)0x80070020);
                if (ex.HResult == ERROR_SHARING_VIOLATION)
                {
                    _logger.Error(string.Format("Unable to read measurements file {0}, probably because it is open in Excel:{1}{2}",
                                                pathToHistory, Environment.NewLine, ex));
                }
                else
                {
                    _logger.Error(string.Format("Exception occurred while reading measurements file in {0}:{1}{2}",
                                                pathToHistory, Environment.NewLine, ex));
                }
                // Only the log text depends on the HResult; the same result code is returned for
                // every IOException.
                return LoadMeasurementsResult.MeasurementsFileLockedByExcel;
            }

            try
            {
                // The header is trimmed and compared as a whole with string.Compare, so a
                // reordered, renamed or extra column fails the check. The same text is then split
                // to give the column names used for every row.
                string header = allLines[0].Trim();
                if (string.Compare(header, "Time,Index,Step Type,StepId,Plate Location,Step Time,Power,Temperature,Water Level,Instrument Status,Instrument Errors") != 0)
                {
                    _logger.Error("Measurements file is missing its header: " + header + ".");
                    return LoadMeasurementsResult.BadFormatMeasurementsFile;
                }
                string[] headers = header.Split(',');
                for (int idx = 1; idx < allLines.Length; idx++)
                {
                    string line = allLines[idx];
                    // Values are split on plain commas with no quote handling, so a field
                    // containing a comma shifts the count and the row is skipped.
                    string[] values = line.Split(',');
                    if (values.Length != headers.Length)
                    {
                        _logger.Error(string.Format("{0} line {1} number of values does not match column headers: {2}.", measurementFileName, idx, line));
                        continue;
                    }
                    HistoryMeasurementReading measurement = new HistoryMeasurementReading(headers, values);
                    if (measurement.Valid)
                    {
                        allMeasurements.Add(measurement);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception occurred while reading measurements file in {pathToHistory}:{Environment.NewLine}{ex}", ex);
                return LoadMeasurementsResult.ExceptionWhileLoading;
            }
            return LoadMeasurementsResult.Success;
        }

        //Load the treatment data from the history run folder
        public bool LoadTreatmentData(string pathToHistory, ObservableCollection<ITreatmentReading> treatmentReadings, ref string treatmentFileName)
        {
            // Appends parsed treatment rows to treatmentReadings. Unlike the summary and
            // measurement loaders, it sets treatmentFileName to the bare file name, not the full
            // path. It returns false for a missing folder, missing file, empty file, wrong header
            // or any exception.
            if (!Directory.Exists(pathToHistory))
            {
                _logger.Error("Unable to load treatment readings: " + pathToHistory + " path not found.");
                return false;
            }

            // The prefix comes from LimsFileWriter, the writer of this file, so the pattern and
            // the header check below stay tied to how the file is written.
            string treatmentsFileSearchPattern = LimsFileWriter.METHOD_RUN_TREATMENTS_FILE_PREFIX + "*." + Standards.Instance.HistoryTreatmentsExtension;
            DirectoryInfo historyFolderInfo = new DirectoryInfo(pathToHistory);
            FileInfo[] treatmentFiles = historyFolderInfo.GetFiles(treatmentsFileSearchPattern);

            if (treatmentFiles.Length == 0)
            {
                _logger.Error("Unable to load treatment readings: no treatments file found.");
                return false;
            }

            // When several files match, only the first one returned is read.
            treatmentFileName = treatmentFiles[0].Name;
            string treatFileName = treatmentFiles[0].FullName;
            try
            {
                string[] allTreatmentLines = File.ReadAllLines(treatFileName);
                if (allTreatmentLines.Length == 0)
                {
                    _logger.Error("Treatments file " + treatFileName + " is empty.");
                    return false;
                }

                string treatHeader = allTreatmentLines[0].Trim();
                if (string.Compare(treatHeader, LimsFileWriter.METHOD_RUN_TREATMENTS_COLUMN_HEADERS) != 0)
                {
                    _logger.Error("Treatment file is missing its header: " + treatHeader + ".");
                    return false;
                }
                string[] treatHeaders = treatHeader.Split(',');
                // Reads from the second line up to, but not including, the last line. With 5
                // lines, indexes 1 to 3 are parsed. A file holding only a header, or a header and
                // one row, gives no readings yet still returns true.
                for (int idx = 1; idx < allTreatmentLines.Length - 1; idx++)   // Skip the last line because it isn't a valid treatment
                {
                    string treatLine = allTreatmentLines[idx];
                    string[] treatValues = treatLine.Split(',');
                    if (treatValues.Length != treatHeaders.Length)
                    {
                        _logger.Error(string.Format("{0} line {1} number of values does not match column headers: {2}.", treatFileName, idx, treatLine));
                        continue;
                    }
                    HistoryTreatmentReading treatmentReading = new HistoryTreatmentReading(treatHeaders, treatValues);
                    if (treatmentReading.Valid)
                    {
                        treatmentReadings.Add(treatmentReading);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Exception encountered while loading treatments from {0}.{1}{2}", treatFileName, Environment.NewLine, ex), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves the folder into ArchiveLocation under its own name. If the move fails, for example
        /// because the archive directory is missing or a folder of that name is already there, the
        /// error is logged and swallowed and the folder stays where it was.
        /// </summary>
        private void ArchiveHistoryFolder(DirectoryInfo dirToArchive)
        {
            _logger.Warn("Archiving folder " + dirToArchive.Name + ".");
            DirectoryInfo archiveDir = new DirectoryInfo(ArchiveLocation);
            string newLocation = Path.Combine(archiveDir.FullName, dirToArchive.Name);
            try
            {
                dirToArchive.MoveTo(newLocation);
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception occurred while archiving: {ex}", ex);
            }
        }

        /// <summary>
        /// Set only by UpdateSourceOfHistoryData; every scan and page read resolves its directory
        /// from here or from the root history directory.
        /// </summary>
        public string SourceOfData { get; private set; }

        public string ArchiveLocation { get; private set; }


        /// <summary>
        /// Fetch Count
        /// </summary>
        public int FetchCount()
        {
            // Counts all subdirectories, including archive folders and folders that fail to load,
            // so it can be larger than the number of histories FetchRange returns.
            DirectoryInfo folder = new DirectoryInfo(this.SourceOfData);
            return folder.GetDirectories().Length;
        }


        /// <summary>
        /// Fetch Range of items
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="numItemsPerPage"></param>
        /// <param name="overallCount"></param>
        public IList<IHistoryData> FetchRange(int startIndex, int numItemsPerPage, out int overallCount)
        {
            // overallCount is the raw folder count from FetchCount, not the number of histories
            // loaded.
            overallCount = this.FetchCount();
            int count = 0;
            List<IHistoryData> loadedHistories = new List<IHistoryData>();

            DirectoryInfo folder = new DirectoryInfo(this.SourceOfData);
            // Paging runs over the order GetDirectories returns, not over the sorted list kept by
            // LoadSortedHistoryFolders.
            DirectoryInfo[] dirs = folder.GetDirectories();

            // When every folder fits on one page, startIndex is ignored and all loadable histories
            // are returned.
            if (dirs.Length <= numItemsPerPage)
            {
                // fill one page - we want all the history files to show
                foreach (DirectoryInfo dir in folder.GetDirectories())
                {
                    if (dir.Name.Contains(ARCHIVE_FOLDER))
                    {
                        continue;
                    }
                    HistoryDataElement hist = new HistoryDataElement(dir.FullName, this, _eventAggregator);
                    if (HistoryDataState.SummaryLoaded == hist.DataState)
                    {
                        // we have succeeded in loading a history here, so count it
                        count++;
                        loadedHistories.Add(hist);
                    }
                }
            }
            else if (startIndex > (dirs.Length - numItemsPerPage))
            {
                // fill second page if we're past the folders we have
                startIndex = Math.Max(0, dirs.Length - numItemsPerPage);
                // A start past the last full page is pulled back so that a full page ends at the
                // last folder. For example, with 25 folders, a page size of 10 and a start of 18,
                // loading begins at 15 and covers folders 15 to 24.
                for (int i = startIndex; i < dirs.Length; i++)
                {
                    if (count >= numItemsPerPage)
                    {
                        break;
                    }
                    DirectoryInfo dir = dirs[i];
                    if (dir.Name.Contains(ARCHIVE_FOLDER))
                    {
                        continue;
                    }

                    // we're getting a valid history that's not archived
                    HistoryDataElement hist = new HistoryDataElement(dir.FullName, this, _eventAggregator);
                    if (HistoryDataState.SummaryLoaded == hist.DataState)
                    {
                        // we have succeeded in loading a history here, so count it
                        count++;
                        loadedHistories.Add(hist);
                    }
                }
            }
            else
            {
                // we're in a middle page, so show whatever history we have
                for (int i = startIndex; i < dirs.Length; i++)
                {
                    // Archive folders and folders that fail to load do not count toward the page,
                    // so the loop reads further forward until the page is full or the folders run
                    // out.
                    if (count >= numItemsPerPage)
                    {
                        break;
                    }
                    DirectoryInfo dir = dirs[i];
                    if (dir.Name.Contains(ARCHIVE_FOLDER))
                    {
                        continue;
                    }
                    HistoryDataElement hist = new HistoryDataElement(dir.FullName, this, _eventAggregator);
                    if (HistoryDataState.SummaryLoaded == hist.DataState)
                    {
                        // we have succeeded in loading a history here, so count it
                        count++;
                        loadedHistories.Add(hist);
                    }
                }
            }
            // A page can hold fewer items than requested when too few folders load; only folders
            // whose state is SummaryLoaded are included.
            return loadedHistories;
        }
    }
}
