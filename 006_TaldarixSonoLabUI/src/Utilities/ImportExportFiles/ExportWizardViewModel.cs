/*
 * Runs a multi-page export wizard that gathers methods, plate definitions, history folders and log
 * files into one zip archive. The constructor builds one step view model per page, and Initialize
 * resets them all; the overload can first force an export type. MoveFirst, GetNextStepViewModel
 * and GetPreviousStepViewModel pick pages from the chosen content, the instrument's plate use and
 * the delete-after-export option. Before the summary page, ComputeConfirmationFiles refills
 * FilesToImportExport and FilesToExportButNotDelete. Finish hands those lists, plus the
 * destination from the options page, to ExportFilesCommand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.Common.UI;
using Taldarix.Common.UI.Wizard;
using Taldarix.SonoLab.Cluster;
using Taldarix.SonoLab.History;
using File = Taldarix.Common.FileSystem.File;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    public class ExportWizardViewModel : ImportExportWizardViewModelBase
    {
        #region Class Variables

        /// <summary>
        /// Shared by every instance; passed to ExceptionHandler so that failures in the wrapped
        /// blocks are logged and displayed rather than thrown to the caller.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private IMethodAndPlateInfoCache _methodAndPlateInfoCache;
        private ExportFilesCommand _exportFilesCommand;
        private IDialogBoxManager _dialogBoxManager;
        private IClusterRepository _clusterRepository;
        /// <summary>
        /// Export type fixed for the current run. Unknown means the user picks the content on the
        /// file-type page.
        /// </summary>
        private ImportExportFileTypes _exportFileType = ImportExportFileTypes.Unknown;
        /// <summary>
        /// Set only by the Initialize overload. Initialize reads it once and resets it, so a forced
        /// type lasts for one run only.
        /// </summary>
        private ImportExportFileTypes _overrideExportFileType = ImportExportFileTypes.Unknown;
        /// <summary>
        /// Empty defaults keep the generated file name well formed when no instrument is given.
        /// With no instrument, the name starts with two underscores.
        /// </summary>
        private string _instrumentModelName = "";
        private string _instrumentSerialNumber = "";

        #endregion // Class Variables

        #region Constructors

        /// <summary>
        /// The same SelectMethodsOrPlateDefsViewModel class serves both the methods page and the
        /// plate-definitions page; only the FileType differs. The instrument may be null.
        /// </summary>
        public ExportWizardViewModel(IMethodAndPlateInfoCache methodAndPlateInfoCache,
                                     IKeyValueRepository keyValueRepository,
                                     ExportFilesCommand exportFilesCommand,
                                     IHistoryDataRepository historyDataRepository, 
                                     IDialogBoxManager dialogBoxManager,
                                     IClusterRepository clusterRepository,
                                     IInstrument instrument)
        {
            _methodAndPlateInfoCache = methodAndPlateInfoCache;
            _exportFilesCommand = exportFilesCommand;
            _dialogBoxManager = dialogBoxManager;
            _clusterRepository = clusterRepository;

            // A null instrument leaves the model and serial empty, so no exception is raised here.
            if (instrument != null)
            {
                _instrumentModelName = instrument.InstrumentModel;
                _instrumentSerialNumber = instrument.InstrumentSerialNumber;
            }

            SelectFileTypeVM = new SelectFileTypeViewModel(this);
            SelectHistoryDateRangeVM = new SelectHistoryDateRangeViewModel(this, historyDataRepository, clusterRepository);
            SelectMethodsVM = new SelectMethodsOrPlateDefsViewModel(this, FileType.Method, methodAndPlateInfoCache);
            SelectPlateDefsVM = new SelectMethodsOrPlateDefsViewModel(this, FileType.PlateDefinition, methodAndPlateInfoCache);
            SelectExportOptionsVM = new SelectExportOptionsViewModel(this, keyValueRepository);
            ConfirmSummaryVM = new ConfirmSummaryViewModel(this);
            ConfirmPlateDefDeletionVM = new ConfirmPlateDefDeletionViewModel(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Method file names (with the method extension) that are not selected for export but use a
        /// selected plate definition. Rebuilt by ComputeOrphanedMethods and emptied by Initialize.
        /// </summary>
        public List<string> OrphanedMethods { get; private set; }
        /// <summary>
        /// Distinct plate-definition file names (with the plate extension) used by the orphaned
        /// methods. A non-empty list is what makes the deletion-confirmation page appear.
        /// </summary>
        public List<string> OrphanedMethodsPlateDefinitions { get; private set; }
        internal SelectFileTypeViewModel      SelectFileTypeVM              { get; private set; }
        internal SelectHistoryDateRangeViewModel SelectHistoryDateRangeVM   { get; private set; }
        internal SelectExportOptionsViewModel SelectExportOptionsVM         { get; private set; }
        internal ConfirmSummaryViewModel      ConfirmSummaryVM              { get; private set; }
        internal ConfirmPlateDefDeletionViewModel ConfirmPlateDefDeletionVM { get; private set; }
        public override string                Name                          => "Export";
        /// <summary>
        /// Plate-definition files that are exported but kept on disk when delete-after-export is
        /// chosen. Filled by ComputeMethodsAndPlateDefsConfirmationFiles.
        /// </summary>
        public List<IFile> FilesToExportButNotDelete { get; set; } = new List<IFile>();

        #endregion // Properties

        #region Public Methods

        public override void Initialize()
        {
            // The whole reset runs inside the handler, so a failing step is logged and shown, and
            // the steps after it are not initialized.
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                // Read _overrideExportFileType
                {
                    // Consumes the override. For example, after Initialize(HistoryFiles) this run
                    // uses that type, and a later plain Initialize falls back to Unknown.
                    var isExportFileTypeBeingOverridden = (_overrideExportFileType != ImportExportFileTypes.Unknown);
                    _exportFileType = isExportFileTypeBeingOverridden ? _overrideExportFileType : ImportExportFileTypes.Unknown;
                    _overrideExportFileType = ImportExportFileTypes.Unknown;
                }

                FilesToExportButNotDelete.Clear();
                SelectFileTypeVM.Initialize();
                // Preselects the forced type on the file-type page. With Unknown, the page is left
                // for the user to choose.
                SelectFileTypeVM.SetExportFileType(_exportFileType);
                SelectHistoryDateRangeVM.Initialize();
                // Back is allowed from the history page only when the user chose the type. With a
                // forced type the history page can be the first page, so there is nothing to go
                // back to.
                SelectHistoryDateRangeVM.CanMoveBack = (_exportFileType == ImportExportFileTypes.Unknown);
                SelectMethodsVM.Initialize();
                SelectPlateDefsVM.Initialize();
                SelectExportOptionsVM.Initialize();
                ConfirmSummaryVM.Initialize();
                ConfirmPlateDefDeletionVM.Initialize();
                OrphanedMethods = new List<string>();
                OrphanedMethodsPlateDefinitions = new List<string>();
                // The file lists are filled only after every step is initialized, so both pages
                // start the run with current cache contents.
                SelectMethodsVM.PopulateFiles();
                SelectPlateDefsVM.PopulateFiles();
                // The base reset runs last, after all step models are ready.
                base.Initialize();
            }, _logger);
        }

        /// <summary>
        /// Stores the type for Initialize to consume, then runs the normal reset.
        /// </summary>
        public void Initialize(ImportExportFileTypes exportFileType)
        {
            _overrideExportFileType = exportFileType;
            Initialize();
        }

        /// <summary>
        /// Only FileType.Method reads method paths; every other FileType reads holder paths. The
        /// Select is deferred, so File objects are created when the caller enumerates.
        /// </summary>
        public override IEnumerable<IFile> GetFiles(FileType fileType)
        {
            var filePaths = (fileType == FileType.Method)
                          ? _methodAndPlateInfoCache.GetMethodFilePaths()
                          : _methodAndPlateInfoCache.GetHolderFilePaths();

            return filePaths.Select((path) => new File(path));
        }

        /// <summary>
        /// Returns null for a null file or empty name. It also returns null when the cache has no
        /// info for the method, or the info has no plate definition.
        /// </summary>
        public override string GetPlateDefinitionName(IFile methodFile)
        {
            if ((methodFile == null) || String.IsNullOrEmpty(methodFile.Name))
                return null;

            var methodInfo = _methodAndPlateInfoCache.GetMethodInfo(methodFile.Name);
            return methodInfo?.PlateDefinitionInfo?.Name;
        }

        /// <summary>
        /// With a forced type, the file-type page is skipped and the first page for the content is
        /// chosen, in the same priority order GetNextStepViewModel uses. If no check matches, the
        /// file-type page is kept. Entering(firstTime: true) is called on whichever page is
        /// returned, under a wait cursor.
        /// </summary>
        public override WizardStepViewModelBase MoveFirst()
        {
            WizardStepViewModelBase firstStepVM = SelectFileTypeVM;
            UIHelpers.UseWaitCursor(() =>
            {
                if (_exportFileType.IncludesMethodsAndPlateDefinitions())
                {
                    firstStepVM = SelectMethodsVM;
                }
                else if (_exportFileType.IncludesHistoryFiles())
                {
                    firstStepVM = SelectHistoryDateRangeVM;
                }
                else if (_exportFileType.IncludesLogFiles())
                {
                    // A logs-only export goes straight to the options page, with a freshly
                    // generated file name.
                    firstStepVM = GetSelectExportOptionsVMAndEnsureFilename();
                }

                firstStepVM.Entering(firstTime: true);
            });

            return firstStepVM;
        }

        /// <summary>
        /// From the file-type page, priority is methods, then history, then logs. From the methods
        /// page, the plate-definition page follows when the instrument uses plates or plate
        /// definitions are already selected. Otherwise methods or plate definitions lead to history
        /// if chosen, else to options. History always leads to options. Options leads to either the
        /// deletion confirmation or the summary.
        /// </summary>
        public override WizardStepViewModelBase GetNextStepViewModel()
        {
            if (CurrentStepViewModel == SelectFileTypeVM)
            {
                if (SelectFileTypeVM.ExportFileType.IncludesMethodsAndPlateDefinitions()) // includes methods or plate defs
                    return SelectMethodsVM;

                if (SelectFileTypeVM.ExportFileType.IncludesHistoryFiles())              // includes history files, no methods
                    return SelectHistoryDateRangeVM;

                if (SelectFileTypeVM.ExportFileType.IncludesLogFiles())                  // includes logs, no methods, history or plates defs
                    return GetSelectExportOptionsVMAndEnsureFilename();

                // Reached when the selected type includes none of the three kinds of content.
                throw new SonoLabInvalidStateException();
            }

            // Check for the presence of plate definitions, based on instrument type and selected plate definitions
            if ((CurrentStepViewModel == SelectMethodsVM) &&
                (Common.InstrumentConfiguration.Instrument.UsesPlates() || SelectPlateDefsVM.SelectedFiles.Any()))
                return SelectPlateDefsVM;

            // No plate definitions present, so skip to next step, based on export type
            else if (((CurrentStepViewModel == SelectMethodsVM) && !SelectPlateDefsVM.SelectedFiles.Any()) || (CurrentStepViewModel == SelectPlateDefsVM))
                return SelectFileTypeVM.ExportHistory ? SelectHistoryDateRangeVM
                                                      : GetSelectExportOptionsVMAndEnsureFilename();
            else if (CurrentStepViewModel == SelectHistoryDateRangeVM)
            {
                // History is always followed by options, and the file name is regenerated here so
                // that it reflects the current selections.
                return GetSelectExportOptionsVMAndEnsureFilename();
            }
            else if ((CurrentStepViewModel == SelectExportOptionsVM) ||
                     (CurrentStepViewModel == ConfirmPlateDefDeletionVM))
            {
                // The orphan check runs only when leaving the options page with deletion on and
                // plate definitions selected. Coming from the confirmation page skips it, so the
                // user's choice there is not recomputed.
                if ((CurrentStepViewModel == SelectExportOptionsVM) &&
                    SelectExportOptionsVM.DeleteFilesAfterExport && 
                    SelectPlateDefsVM.SelectedFiles.Any())
                {
                    // Runs with deletion on, which satisfies the precondition that
                    // ComputeOrphanedMethods throws on.
                    ComputeOrphanedMethods();
                    if (OrphanedMethodsPlateDefinitions.Any())
                    {
                        // Shown only when some selected plate definition is used by a method that
                        // is not being exported, since deleting it would leave that method without
                        // its plate definition.
                        return ConfirmPlateDefDeletionVM;
                    }
                }

                // The lists are rebuilt every time the summary is reached, so any change on
                // earlier pages is reflected in what Finish exports.
                ComputeConfirmationFiles();
                return ConfirmSummaryVM;
            }
            else
                throw new SonoLabInvalidStateException($"Cannot determine next step view model for {CurrentStepViewModel}");
        }

        /// <summary>
        /// Works out which pages were shown from the current selections, not from a stored history.
        /// selectPlateDefs mirrors the forward rule. Example: history plus methods, on an
        /// instrument without plates and with no plate definitions selected, goes back from options
        /// to history, then to methods, then to the file-type page.
        /// </summary>
        public override WizardStepViewModelBase GetPreviousStepViewModel()
        {
            var selectMethods = SelectFileTypeVM.ExportMethodsAndPlateDefinitions;
            var selectPlateDefs = ((selectMethods && Common.InstrumentConfiguration.Instrument.UsesPlates()) || SelectPlateDefsVM.SelectedFiles.Any());
            var selectHistory = SelectFileTypeVM.ExportHistory;

            if (CurrentStepViewModel == SelectMethodsVM)
                return SelectFileTypeVM;                // SelectFileTypeVM is always the previous view model to SelectMethodsVM - assuming it was actually shown
            else if (CurrentStepViewModel == SelectPlateDefsVM)
                return SelectMethodsVM;                 // SelectMethodsVM/DefsVM is always the previous view model to SelectPlateDefsVM
            else if (CurrentStepViewModel == SelectHistoryDateRangeVM)
                return selectPlateDefs ? SelectPlateDefsVM // SelectMethodsVM must have been shown to get to SelectPlateDefsVM
                     : selectMethods   ? SelectMethodsVM
                     : SelectFileTypeVM;
            else if (CurrentStepViewModel == SelectExportOptionsVM)
            {
                if (selectHistory)
                    return SelectHistoryDateRangeVM;
                else if (selectPlateDefs)
                    return SelectPlateDefsVM;
                else if (selectMethods)
                    return SelectMethodsVM;
                else
                    return SelectFileTypeVM;
            }
            else if (CurrentStepViewModel == ConfirmSummaryVM)
            {
                // The same test as the forward path: deletion on and orphaned plate definitions
                // found means the confirmation page came before the summary.
                if (SelectExportOptionsVM.DeleteFilesAfterExport && OrphanedMethodsPlateDefinitions.Any())
                    return ConfirmPlateDefDeletionVM;
                return SelectExportOptionsVM;
            }
            else if (CurrentStepViewModel == ConfirmPlateDefDeletionVM)
            {
                return SelectExportOptionsVM;
            }
            else
                throw new SonoLabInvalidStateException($"Cannot determine previous step view model for {CurrentStepViewModel}");
        }

        /// <summary>
        /// Every selected export goes into the same destination folder, in the order methods and
        /// plate definitions, then history, then logs. base.Finish runs only if all of them
        /// succeed. A permission failure shows a message and leaves the wizard open; other
        /// exceptions are logged and displayed by the handler.
        /// </summary>
        public override void Finish()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                var zipFolder = SelectExportOptionsVM.ComputeDestinationZipFolder(true);
                try
                {
                    if (SelectFileTypeVM.ExportMethodsAndPlateDefinitions)
                    {
                        // The deletion flag is passed along; FilesToExportButNotDelete carries the
                        // plate definitions to keep.
                        _exportFilesCommand.ExportMethodAndPlateDefFiles(FilesToImportExport, FilesToExportButNotDelete, zipFolder, SelectExportOptionsVM.DeleteFilesAfterExport);
                    }
                    if (SelectFileTypeVM.ExportHistory)
                    {
                        // Uses the folders computed by ComputeHistoryConfirmationFiles when the
                        // summary was reached.
                        _exportFilesCommand.ExportHistory(SelectHistoryDateRangeVM.SelectedFolders, zipFolder, SelectExportOptionsVM.DeleteFilesAfterExport);
                    }
                    if (SelectFileTypeVM.ExportLogs)
                    {
                        _exportFilesCommand.ExportLogs(FilesToImportExport, zipFolder, SelectExportOptionsVM.DeleteFilesAfterExport);
                    }
                    base.Finish();
                }
                catch (UnauthorizedAccessException)
                {
                    // Writing stops at the failing export, and the user is asked to pick another
                    // folder.
                    _dialogBoxManager.ShowMessage($@"You do not have permission to write to the selected export folder{Environment.NewLine}{Environment.NewLine}Please select a different export folder and try again", 
                                                  "File Export Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation, 0);
                }
            }, _logger);
        }

        /// <summary>
        /// Uses only the first cluster instrument. For example, a first instrument of type T gives
        /// "T_", and an empty cluster gives "".
        /// </summary>
        private string GetClusterInstrumentModelPrefix()
        {
            var clusterInstrument = _clusterRepository.ClusterInstruments.FirstOrDefault();

            if (clusterInstrument == null) return "";

            return $"{clusterInstrument.InstrumentType}_";
        }

        #endregion // Public Methods

        #region Private Methods

        /// <summary>
        /// Builds the default archive name from the instrument prefix, one part per selected kind
        /// of content, and a timestamp in 24-hour month_day_year-hours-minutes-seconds form.
        /// Example: model M, serial 123, methods without plate definitions, plus logs gives
        /// "M_123_Methods_Logs_" followed by the timestamp and ".zip".
        /// </summary>
        private WizardStepViewModelBase GetSelectExportOptionsVMAndEnsureFilename()
        {
            var filename = _instrumentModelName + "_" + _instrumentSerialNumber + "_";

            if (ApplicationTypeExtensionMethods.IsClusterManager(Common.InstrumentConfiguration.ApplicationType))
            {
                // In Cluster Manager the model and serial are dropped. With a first cluster
                // instrument of type T, the prefix becomes "T_Cluster_".
                filename = GetClusterInstrumentModelPrefix() + "Cluster_";
            }
            //Since user can't have an active instrument in Cluster Manager, Cluster name must be appended in singleton mode.
            else if (Common.InstrumentConfiguration.IsClusterInstrument)
            {
                // Appends the cluster instrument name, e.g. "M_123_A_" for an instrument named A.
                filename = filename +$"{Common.InstrumentConfiguration.ClusterInstrumentName }_";
            }

            // Plate definitions alone give "PlateDefs_". Plate definitions with methods give
            // "MethodsAndPlateDefs_". With no plate definitions, the name uses "Methods_".
            if (SelectFileTypeVM.ExportMethodsAndPlateDefinitions)
            {
                // Files must always be selected in the VM
                if (SelectPlateDefsVM.SelectedFiles.Any())
                {
                    if (SelectMethodsVM.SelectedFiles.Any())
                    {
                        filename += "MethodsAndPlateDefs_";
                    }
                    else // Just plate defs
                    {
                        filename += "PlateDefs_";
                    }
                }
                else // No plate defs
                {
                    filename += "Methods_";
                }
            }
            
            if (SelectFileTypeVM.ExportHistory)
            {
                // date range must already be validated in the VM
                filename += "History_";
            }

            if (SelectFileTypeVM.ExportLogs)
            {
                filename += "Logs_";
            }

            // ExportFilename is reassigned each time the options page is reached through this
            // method.
            SelectExportOptionsVM.ExportFilename = $"{filename}{DateTime.Now:MM_dd_yyyy-HH-mm-ss}.zip";

            return SelectExportOptionsVM;
        }

        /// <summary>
        /// Both lists are cleared first so that repeated visits to the summary do not accumulate
        /// files. If a step throws, the handler logs and shows the error, and the lists keep
        /// whatever was added before the failure.
        /// </summary>
        private void ComputeConfirmationFiles()
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                FilesToImportExport.Clear();
                FilesToExportButNotDelete.Clear();

                if (SelectFileTypeVM.ExportMethodsAndPlateDefinitions)
                {
                    ComputeMethodsAndPlateDefsConfirmationFiles();
                }                   

                if (SelectFileTypeVM.ExportHistory)
                {
                    ComputeHistoryConfirmationFiles();
                }

                if (SelectFileTypeVM.ExportLogs)
                {
                    ComputeLogConfirmationFiles();
                }
            }, _logger);
        }

        /// <summary>
        /// Methods always go to the main list. Plate definitions are split only when orphans exist
        /// and the user chose to keep the plate definitions they use.
        /// </summary>
        private void ComputeMethodsAndPlateDefsConfirmationFiles()
        {
            FilesToImportExport.AddRange(SelectMethodsVM.SelectedFiles);

            var selectedPlateDefFiles = SelectPlateDefsVM.SelectedFiles;
            if (selectedPlateDefFiles.Any())
            {
                // Reads the orphan list held by the confirmation page, not this class's property.
                if (ConfirmPlateDefDeletionVM.OrphanedMethodsPlateDefinitions.Any() && ConfirmPlateDefDeletionVM.DoNotDeletePlateDefs)
                {
                    // Matching is by Filename and ignores case, against names that carry the plate
                    // extension. Example: with orphan list ["P.ext"], a selected file "p.ext" is
                    // exported but kept, and any other selected plate definition goes to the main
                    // list and may be deleted.
                    FilesToExportButNotDelete.AddRange(selectedPlateDefFiles.Where(plateFile => ConfirmPlateDefDeletionVM.OrphanedMethodsPlateDefinitions
                                                                                                                         .Contains(plateFile.Filename, StringComparer.OrdinalIgnoreCase)));
                    FilesToImportExport.AddRange(selectedPlateDefFiles.Where(plateFile => !ConfirmPlateDefDeletionVM.OrphanedMethodsPlateDefinitions
                                                                                                                     .Contains(plateFile.Filename, StringComparer.OrdinalIgnoreCase)));
                }
                else
                {
                    FilesToImportExport.AddRange(selectedPlateDefFiles);
                }
            }
        }

        /// <summary>
        /// History adds nothing to FilesToImportExport. The folders are computed on the date-range
        /// page, and Finish reads them from there.
        /// </summary>
        private void ComputeHistoryConfirmationFiles()
        {
            SelectHistoryDateRangeVM.ComputeSelectedFolders();
        }

        /// <summary>
        /// In Cluster Manager, this gathers the top-level log files plus each cluster instrument's
        /// log subfolder. Otherwise it gathers one folder: the cluster instrument's subfolder or
        /// the top level. Method-failure .txt files are added the same way. A missing folder makes
        /// EnumerateFiles throw, and the exception goes to the handler in ComputeConfirmationFiles.
        /// </summary>
        private void ComputeLogConfirmationFiles()
        {
            string methodFailureFolder;

            if (ApplicationTypeExtensionMethods.IsClusterManager(Common.InstrumentConfiguration.ApplicationType))
            {
                //get cluster manager log files
                FilesToImportExport.AddRange(Directory.EnumerateFiles(Standards.Instance.SonoLab10LogsDirectory, $"*.{Standards.Instance.LogExtension}")
                                                               .Select((path) => new File(path)));

                // Add all cluster instrument log files
                foreach (var instrumentName in _clusterRepository.ClusterInstruments.Select(clusterInstrument => clusterInstrument.Name))
                {
                    //build the cluster instrument log dir based on the cluster instrument name
                    string clusterInstrumentDir = Path.Combine(Standards.Instance.SonoLab10LogsDirectory, instrumentName);
                    // Instrument log files are wrapped with an empty second argument, unlike
                    // method-failure files, which get the instrument name.
                    FilesToImportExport.AddRange(Directory.EnumerateFiles(clusterInstrumentDir, $"*.{Standards.Instance.LogExtension}")
                                                     .Select((path) => new ClusterInstrumentFile(path, "")));
                }             
            }
            else
            {
                var ComputeLogFileFolder = Common.InstrumentConfiguration.IsClusterInstrument 
                                                    ? Path.Combine(Standards.Instance.SonoLab10LogsDirectory, Common.InstrumentConfiguration.ClusterInstrumentName) 
                                                    : Standards.Instance.SonoLab10LogsDirectory;
                FilesToImportExport.AddRange(Directory.EnumerateFiles(ComputeLogFileFolder, $"*.{Standards.Instance.LogExtension}")
                                                       .Select((path) => new File(path)));
            }

            //get method failure logs
            methodFailureFolder = Standards.Instance.SonoLab10MethodFailureLogsDirectory;

             
            // In Cluster Manager only the per-instrument method-failure folders are read; the
            // top-level method-failure folder is not.
            if (ApplicationTypeExtensionMethods.IsClusterManager(Common.InstrumentConfiguration.ApplicationType))
            {

                //get cluster instrument methodfailure logs
                foreach (var instrumentName in _clusterRepository.ClusterInstruments.Select(clusterInstrument => clusterInstrument.Name))
                {
                    //build the cluster instrument methodfailure dir based on the cluster instrument name
                    var ClusterInstrumentMethodFailureFolder = GetClusterInstrumentMethodFailureFolder(instrumentName);
                    // Each file carries its instrument's name, which distinguishes same-named
                    // files from different instruments.
                    FilesToImportExport.AddRange(Directory.EnumerateFiles(ClusterInstrumentMethodFailureFolder, "*.txt")
                                                          .Select((path) => new ClusterInstrumentFile(path, instrumentName)));
                }
            }
            else
            {
                string methodFailureFolderPath = Common.InstrumentConfiguration.IsClusterInstrument
                                                    ? GetClusterInstrumentMethodFailureFolder(Common.InstrumentConfiguration.ClusterInstrumentName)
                                                    : methodFailureFolder;
                FilesToImportExport.AddRange(Directory.EnumerateFiles(methodFailureFolderPath, "*.txt")
                                                      .Select((path) => new File(path)));
            }
        }

        /// <summary>
        /// Moves the method-failure folder under the instrument's log folder. Example: if the
        /// standard method-failure folder's last segment is F and the instrument is A, the result
        /// is the logs directory, then A, then F.
        /// </summary>
        private string GetClusterInstrumentMethodFailureFolder(string clusterInstrumentName)
        {
            //get method failure directory name only
            var methodFailureDir = new DirectoryInfo(Standards.Instance.SonoLab10MethodFailureLogsDirectory).Name;

            //build the cluster instrument log dir based on the cluster instrument name
            var methodFailureFolderPath = Path.Combine(Standards.Instance.SonoLab10LogsDirectory, clusterInstrumentName);

            //build the cluster instrument methodfailure dir based on the cluster instrument name
            methodFailureFolderPath = Path.Combine(methodFailureFolderPath, methodFailureDir);
            return methodFailureFolderPath;
        }

        /// <summary>
        /// Finds methods that use any selected plate definition, excluding methods that are
        /// themselves selected (names compared ignoring case). Example: plate definition P is
        /// selected, methods A and B use P, and only A is selected. OrphanedMethods becomes B plus
        /// the method extension, and the plate list becomes P plus the plate extension.
        /// </summary>
        private void ComputeOrphanedMethods()
        {
            if (!SelectExportOptionsVM.DeleteFilesAfterExport) throw new SonoLabInvalidStateException("ComputeOrphanedMethods must be called only when deleting files after export");

            var methodsToDelete = SelectMethodsVM.SelectedFiles.Select(x => x.Name);
            var plateDefsToDelete = SelectPlateDefsVM.SelectedFiles.Select(x => x.Name);
            // The query is deferred, so the cache is queried once for each of the two lists built
            // below.
            var methodsThatUseSelectedPlateDefs = _methodAndPlateInfoCache.GetMethodInfosThatUsePlates(plateDefsToDelete)
                .Where(methodInfo => !methodsToDelete.Contains(methodInfo.Name, StringComparer.OrdinalIgnoreCase));
            OrphanedMethods = methodsThatUseSelectedPlateDefs.Select(x => x.Name + "." + Standards.Instance.MethodExtension).ToList(); ;
            // Distinct keeps one entry for a plate definition shared by several orphaned methods.
            OrphanedMethodsPlateDefinitions = methodsThatUseSelectedPlateDefs.Select(methodInfo => methodInfo.PlateDefinitionInfo.Name + "." + Standards.Instance.PlateExtension).Distinct().ToList();
        }
        #endregion // Private Methods
    }
}
