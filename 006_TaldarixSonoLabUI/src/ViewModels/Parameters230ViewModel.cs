/*
 * Drives the 230 parameter screen: collecting parameter values from the connected instrument on
 * demand, exporting stored parameter records to a CSV file, and writing a per-index parameter info
 * CSV. Export reads either the default parameters database in the SonoLab10 directory or a
 * user-picked .sqlite file; the mode flag, the chosen path and the text shown in its place are
 * kept consistent by CheckCustomDatabasePath and the ExportFromDatabaseFile setter. The CSV output
 * folder and the last database browse folder are restored from and saved to the key-value
 * repository. Exporting disables its own command until it finishes, and each finished CSV is
 * opened in its associated application.
 */
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.Common.ParamsDatabase;
using log4net;
using MethodEditorGUI.ViewModels;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class Parameters230ViewModel : BindableBase
    {
        /// <summary>
        /// Placeholder shown instead of a file path; ExportFromDatabaseFile falls back to it
        /// whenever no valid database is chosen.
        /// </summary>
        const string SELECT_DB_PROMPT = "Select DB File";
        const string CURRENT_SESSION = "current session";
        const string LATEST_SESSION = "latest session in selected database file";
        const string CURRENT_SESSION_TOOLTIP = "Select this to export all parameter values from the current session on the connected instrument";
        const string LATEST_SESSION_TOOLTIP = "Select this to export all parameter values from the latest session in the selected database file";

        IInstrument _instrument;
        IInstrumentStatus _instrumentStatus;
        IKeyValueRepository _keyValueRepository;
        IParamOperationsManager _paramOperationsManager;

        public Parameters230ViewModel(IInstrument instrument, IInstrumentStatus instrumentStatus, IKeyValueRepository keyValueRepository, IParamOperationsManager paramOperationsManager)
        {
            _instrument = instrument;
            _instrumentStatus = instrumentStatus;
            _keyValueRepository = keyValueRepository;

            // Both remembered folders are restored only when the export-path key exists; a stored
            // folder that no longer exists leaves the built-in default in place.
            if (_keyValueRepository.KeyExists(DatabaseKey.Default230ParametersExportPath))
            {
                string lastSpecifiedPath = _keyValueRepository.GetValue(DatabaseKey.Default230ParametersExportPath);
                if (Directory.Exists(lastSpecifiedPath))
                    _csvDestination = lastSpecifiedPath;
                else
                    _logger.Info("Previous path specified for CSV exports of parameter values does not exist. Default path (" + _csvDestination + ") will be used.");

                string defaultCustomDbPath = _keyValueRepository.GetValue(DatabaseKey.DefaultPathForCustomParametersDatabase);
                if (Directory.Exists(defaultCustomDbPath))
                    _defaultCustomDbPath = defaultCustomDbPath;
                else
                    _logger.Info("Previous path specified for custom parameter database filess does not exist. Default path (" + _defaultCustomDbPath + ") will be used.");
            }

            _paramOperationsManager = paramOperationsManager;
            // Picks the first category as the initial filter; with no categories the selection
            // stays empty.
            if(_paramOperationsManager.Categories != null && _paramOperationsManager.Categories.Count() > 0)
                SelectedParameterCategory = _paramOperationsManager.Categories.FirstOrDefault();

            SelectDatabaseFileCommand = Taldarix.Common.DelegateCommandHelper.CreateWithLogException(new Action(Exec_SelectDatabaseFileCommand), new Func<bool>(CanExec_SelectDatabaseFileCommand), _logger, false);
            ReadFromInstrumentCommand = Taldarix.Common.DelegateCommandHelper.CreateWithLogException(new Action(Exec_ReadFromInstrumentCommand), new Func<bool>(CanExec_ReadFromInstrumentCommand), _logger, false);
            ExportToCsvCommand = Taldarix.Common.DelegateCommandHelper.CreateWithLogException(new Action(Exec_ExportToCsvCommand), new Func<bool>(CanExec_ExportToCsvCommand), _logger, false);
            SelectCsvDestinationCommand = Taldarix.Common.DelegateCommandHelper.CreateWithLogException(new Action(Exec_SelectCsvDestinationCommand), _logger);
            DisplayParamsInfoCommand = Taldarix.Common.DelegateCommandHelper.CreateWithLogException(new Action(Exec_DisplayParamsInfoCommand), new Func<bool>(CanExec_DisplayParamsInfoCommand), _logger, false);
        }

        #region Bindables

        bool _isExportFromConnectedInstrument = true;
        public bool IsExportFromConnectedInstrument
        {
            get { return _isExportFromConnectedInstrument; }
            set
            {
                SetProperty(ref _isExportFromConnectedInstrument, value);

                // Switching mode enables the database browse button only in file mode and
                // refreshes the session wording shown with the time-range choice.
                SelectDatabaseFileCommand.RaiseCanExecuteChanged();

                ExportToCsvCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(CurrentOrLatestSession));
                RaisePropertyChanged(nameof(CurrentOrLatestSessionTooltip));
            }
        }

        /// <summary>
        /// The time-range wording follows the source: the current instrument session, or the latest
        /// session stored in the chosen file.
        /// </summary>
        public string CurrentOrLatestSession => (IsExportFromConnectedInstrument) ? CURRENT_SESSION : LATEST_SESSION;
        
        public string CurrentOrLatestSessionTooltip => (IsExportFromConnectedInstrument) ? CURRENT_SESSION_TOOLTIP : LATEST_SESSION_TOOLTIP;
         
        string _exportFromDatabaseFile = SELECT_DB_PROMPT;
        public string ExportFromDatabaseFile
        {
            get { return _exportFromDatabaseFile; }
            set
            {
                // The prompt and any existing .sqlite path are accepted; anything else is replaced
                // by the prompt, so the field never shows a path that failed the check.
                if(value == SELECT_DB_PROMPT)
                    SetProperty(ref _exportFromDatabaseFile, value);
                else if (IsValidCustomDatabasePath(value))
                    SetProperty(ref _exportFromDatabaseFile, value);
                else
                    SetProperty(ref _exportFromDatabaseFile, SELECT_DB_PROMPT);

                RaisePropertyChanged("SelectedDatabaseFileToolTip");
            }
        }

        /// <summary>
        /// Hint text while no file is chosen, otherwise the full chosen path.
        /// </summary>
        public string SelectedDatabaseFileToolTip => (ExportFromDatabaseFile == SELECT_DB_PROMPT) ? "Click browse button to select a diagnostic database file" : _exportFromDatabaseFile;

        private bool IsValidCustomDatabasePath(string file)
        {
            // Needs an existing file whose extension matches without regard to case, e.g.
            // "run.SQLite" passes while a missing file or a ".db" file fails.
            return File.Exists(file) && (new FileInfo(file)).Extension.ToLower() == ".sqlite";
        }

        private void CheckCustomDatabasePath(string file)
        {
            // On success the path is stored, file mode is switched on and the path is shown; on
            // failure the user is warned and the view returns to instrument mode with the prompt.
            if (IsValidCustomDatabasePath(file))
            {
                SetProperty(ref _customDatabasePath, file);
                IsExportFromConnectedInstrument = false;

                ExportFromDatabaseFile = file;
            }
            else
            {
                StaticDialogBoxManager.ShowMessage("File selected does not have .sqlite extension", "Not a SQLite database", MessageBoxButton.OK, MessageBoxImage.Warning);
                IsExportFromConnectedInstrument = true;
                ExportFromDatabaseFile = SELECT_DB_PROMPT;
            }
        }

        string _customDatabasePath = string.Empty;
        string CustomDatabasePath
        {
            get { return _customDatabasePath; }
            set
            {
                CheckCustomDatabasePath(value);
            }
        }

        public DelegateCommand SelectDatabaseFileCommand { get; set; }
        /// <summary>
        /// Browsing for a database is possible only in file mode.
        /// </summary>
        bool CanExec_SelectDatabaseFileCommand() => (!IsExportFromConnectedInstrument);
        void Exec_SelectDatabaseFileCommand()
        {
            UILogger.LogCommand(UICommand.Engineering_230Params_SelectParamsDbPath);
            OpenFileDialog fileDialog = new OpenFileDialog()
            {
                Filter = "SQLite database files (*.sqlite)|*.sqlite",
                InitialDirectory = DefaultCustomDbPath,
                Multiselect = false
            };

            if (fileDialog.ShowDialog() == true)
            {
                // The folder is remembered for the next browse only for a valid pick; the check
                // below then warns about an invalid one.
                if (IsValidCustomDatabasePath(fileDialog.FileName))
                    DefaultCustomDbPath = new FileInfo(fileDialog.FileName).DirectoryName;

                CheckCustomDatabasePath(fileDialog.FileName);
            }
        }

        public DelegateCommand ReadFromInstrumentCommand { get; set; }
        /// <summary>
        /// Reading needs a connected acoustics link.
        /// </summary>
        bool CanExec_ReadFromInstrumentCommand() => _instrumentStatus.AcousticsConnected;
        void Exec_ReadFromInstrumentCommand()
        {
            UILogger.LogCommand(UICommand.Engineering_230Params_ReadValuesFromInstrument);

            // Notes are cleared first so the dialog opens empty; the trimmed entry is passed to
            // the on-demand collection, and cancelling starts nothing.
            Notes = string.Empty;
            InputMessageDialogViewModel vm = new InputMessageDialogViewModel("Enter Notes", Notes);
            if (StaticDialogBoxManager.ShowDialog(vm) == true)
            {
                Notes = vm.Message.Trim();
                _paramOperationsManager.StartOperation(ParameterOperationContext.OnDemand, Notes);
            }
            else
                StaticDialogBoxManager.ShowMessage("Reading parameters has been cancelled.", "230 Parameter Collection", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public DelegateCommand DisplayParamsInfoCommand { get; set; }
        /// <summary>
        /// Enabled only when the configured instrument is of 230 type.
        /// </summary>
        bool CanExec_DisplayParamsInfoCommand() => InstrumentConfiguration.Instrument.Is230Type();
        void Exec_DisplayParamsInfoCommand()
        {
            UILogger.LogCommand(UICommand.Engineering_230Params_DisplayParamsInfo);

            // An instrument that is not IInstrument230 gives -1, so the loop writes no rows; with
            // LargestGUIx 3 it writes indices 0 to 3, four rows.
            int largestParamIndexNum = (_instrument is IInstrument230) ? (_instrument as IInstrument230).LargestGUIx : -1;
            ParamInfoCsvWriter infoWriter = new ParamInfoCsvWriter(Standards.Instance.SonoLab10Directory, _instrument.ControllerSerialNumber);
            try
            {
                for (int paramIndex = 0; paramIndex <= largestParamIndexNum; ++paramIndex)
                {
                    infoWriter.WriteNextParameter(paramIndex,
                        _paramOperationsManager.IsParamCollectedAtStartupOrOnDemand(paramIndex),
                        _paramOperationsManager.IsParamCollectedForMethods(paramIndex),
                        _paramOperationsManager.ParameterName(paramIndex));
                }
            }
            catch (Exception ex)
            {
                // A failure stops the writing, but the file is still opened below with whatever
                // rows were written.
                _logger.Warn("Exception while trying to calculate parameter info", ex);
            }

            // Shell execution opens the CSV in the application associated with its file type.
            Process.Start(new ProcessStartInfo(infoWriter.CurrentCsvFile) { UseShellExecute = true });
        }

        bool _isExporting = false;
        bool IsExporting
        {
            get => _isExporting;
            set
            {
                // Command state is re-queried only when the flag actually changes.
                bool oldVal = _isExporting;
                _isExporting = value;
                if (value != oldVal)
                    ExportToCsvCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand ExportToCsvCommand { get; set; }
        bool CanExec_ExportToCsvCommand() => !IsExporting;
        void Exec_ExportToCsvCommand()
        {
            UILogger.LogCommand(UICommand.Engineering_230Params_ExportToCsv);

            // A file chosen earlier may have been moved or deleted since; the view then falls back
            // to instrument mode before any export starts.
            if (!_isExportFromConnectedInstrument && !File.Exists(CustomDatabasePath))
            {
                StaticDialogBoxManager.ShowMessage("Selected file has been moved or deleted", "Mssing Database File");
                IsExportFromConnectedInstrument = true;
                ExportFromDatabaseFile = SELECT_DB_PROMPT;
                return;
            }

            // Disables the export command until the finally block clears the flag.
            IsExporting = true;
            var csvWriter = new ParamOperationCsvWriter();
            try
            {
                // The whole query and write run under a wait cursor.
                UIHelpers.UseWaitCursor(() =>
                {
                    // Instrument mode reads the default parameters database in the SonoLab10
                    // directory; file mode reads the chosen file.
                    string file = IsExportFromConnectedInstrument ? Standards.Instance.SonoLab10Directory + "\\" + ParametersDatabase.DEFAULT_DATABASE_FILENAME : CustomDatabasePath;
                    if (!ParametersDatabase.IsValidParametersDatabase(file))
                    {
                        StaticDialogBoxManager.ShowMessage("Selected file is either corrupt or not a parameters database: " + file, "Invalid File");
                        _logger.Info($"{file} file exists = {File.Exists(file)}");
                        IsExportFromConnectedInstrument = true;
                        ExportFromDatabaseFile = SELECT_DB_PROMPT;
                        // Returns from the lambda only; the finally block still clears
                        // IsExporting.
                        return;
                    }
                    
                    // An unfiltered export passes an empty category.
                    string filteredCategory = AreParametersUnfiltered ? string.Empty : SelectedParameterCategory;
                    string serialNum = _paramOperationsManager.GetInstrumentSerialNumber(file);
                    Stopwatch sw = Stopwatch.StartNew();
                    // The range end is moved one day on, e.g. To on the 8th at 10:00 becomes the
                    // 9th at 10:00, so later records from the chosen end day are included.
                    var ops = (IsTimeRangeCurrentSession) ? _paramOperationsManager.GetParamsForLatestSession(serialNum, filteredCategory, file) : _paramOperationsManager.GetParamsForDateRange(serialNum, CustomDateRange_From, CustomDateRange_To.AddDays(1), filteredCategory, file);
                    // Count() enumerates the result once here and again in the write loop below.
                    if (ops.Count() == 0)
                    {
                        StaticDialogBoxManager.ShowMessage("No matching data");
                        return;
                    }

                    // The output file is created only once there are records; it is named with the
                    // connected controller's serial number, while the query used the serial read
                    // from the database file.
                    csvWriter.CreateParamsCsvFile(CsvDestination, _instrument.ControllerSerialNumber);
                    foreach (IParamOperationsRecord record in ops)
                        csvWriter.WriteNextParameter(record);

                    Trace.WriteLine($"Exec_ExportToCsvCommand Elapsed={sw.Elapsed}");
                    Process.Start(new ProcessStartInfo(csvWriter.CurrentCsvFile) { UseShellExecute = true });
                });

            }
            catch (Exception ex)
            {
                // Any export failure is only logged here; no message is shown to the user.
                _logger.Warn(ex);
            }
            finally
            {
                IsExporting = false;
            }
        }

        string _csvDestination = Standards.Instance.SonoLab10DiagnosticsDirectory;
        public string CsvDestination
        {
            get { return _csvDestination; }
            set
            {
                // The repository is written only on a real change; the constructor sets the field
                // directly, so restoring a stored path writes nothing back.
                if (value != _csvDestination)
                    _keyValueRepository.SetValue(DatabaseKey.Default230ParametersExportPath, value);

                SetProperty(ref _csvDestination, value);
            }
        }

        string _defaultCustomDbPath = Standards.Instance.SonoLab10Directory;
        public string DefaultCustomDbPath
        {
            get { return _defaultCustomDbPath; }
            set
            {
                // Same persistence rule as CsvDestination, under its own key.
                if (value != _defaultCustomDbPath)
                    _keyValueRepository.SetValue(DatabaseKey.DefaultPathForCustomParametersDatabase, value);
                SetProperty(ref _defaultCustomDbPath, value);
            }
        }

        public DelegateCommand SelectCsvDestinationCommand { get; set; }
        void Exec_SelectCsvDestinationCommand()
        {
            UILogger.LogCommand(UICommand.Engineering_230Params_SelectCsvOutputPath);

            // The browser starts at the current destination; cancelling leaves it unchanged.
            VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();
            dlg.SelectedPath = CsvDestination;
            if (dlg.ShowDialog() == true)
                CsvDestination = dlg.SelectedPath;
        }

        string _notes = string.Empty;
        public string Notes
        {
            get
            {
                return _notes;
            }
            set
            {
                if(_notes != value)
                    SetProperty(ref _notes, value);
            }
        }

        public IEnumerable<string> ParameterCategories => _paramOperationsManager.Categories;

        string _selectedParameterCategory = string.Empty;
        /// <summary>
        /// Used as the export filter only while AreParametersUnfiltered is false.
        /// </summary>
        public string SelectedParameterCategory
        {
            get => _selectedParameterCategory;
            set
            {
                SetProperty(ref _selectedParameterCategory, value);
            }
        }

        bool _areParametersUnfiltered = true;
        public bool AreParametersUnfiltered
        {
            get => _areParametersUnfiltered;
            set
            {
                SetProperty(ref _areParametersUnfiltered, value);
            }
        }

        bool _isTimeRangeCurrentSession = true;
        /// <summary>
        /// True queries the latest session; false uses the From/To range.
        /// </summary>
        public bool IsTimeRangeCurrentSession
        {
            get => _isTimeRangeCurrentSession;
            set
            {
                SetProperty(ref _isTimeRangeCurrentSession, value);
            }
        }

        DateTime _customDateRange_To = DateTime.Now;
        public DateTime CustomDateRange_To
        {
            get => _customDateRange_To;
            set
            {
                SetProperty(ref _customDateRange_To, value);
            }
        }

        /// <summary>
        /// Defaults to the seven days up to construction time.
        /// </summary>
        DateTime _customDateRange_From = DateTime.Now.AddDays(-7.0);
        public DateTime CustomDateRange_From
        {
            get => _customDateRange_From;
            set
            {
                SetProperty(ref _customDateRange_From, value);
            }
        }

        /// <summary>
        /// Counts are read from the manager on each binding read.
        /// </summary>
        public string AtStartParamsInfo => string.Format($"{_paramOperationsManager.NumParamsForStartupOrOnDemand} params collected at start");

        public string MethodParamsInfo => string.Format($"{_paramOperationsManager.NumParamsForMethod} params collected for methods");
        #endregion

        private static readonly Taldarix.Common.Interfaces.ILogger _logger = Taldarix.Common.LoggerManager.GetLogger();
    }
}
