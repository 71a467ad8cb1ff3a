/*
 * Backs the dialog that collects diagnostic data into a zip file and copies it to a chosen folder.
 * Initialize resets the choices: the log period, the method whose history is collected (all
 * methods, or one; the current method is preselected) and the user's notes. Collect runs the
 * diagnostic manager on a background task, shows each stage it reports, and then exports the zip
 * to the destination folder; the same button cancels a collection under way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class CollectDiagnosticsViewModel : DialogViewModelBase
    {
        public const string ALL_METHODS = "All Methods";

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IPermissionsManager _permissionsManager;
        private ICurrentMethodManager _currentMethodManager;
        private IMethodAndPlateInfoCache _methodAndPlateInfoCache;
        private IDiagnosticInfoManager _diagnosticInfoManager;
        private IParamOperationsManager _paramOperationsManager;

        private bool _isCollecting;
        private string _statusMessage;
        private string _notes = string.Empty;
        private string _selectedMethod;
        private LogFileCollection _logFileCollection = LogFileCollection.LastWeek;
        private IFolder _destinationFolder;

        public CollectDiagnosticsViewModel(IPermissionsManager permissionsManager, ICurrentMethodManager currentMethodManager,
            IMethodAndPlateInfoCache methodAndPlateInfoCache, IDiagnosticInfoManager diagnosticInfoManager, IParamOperationsManager paramOperationsManager)
        {
            _permissionsManager = permissionsManager;
            _currentMethodManager = currentMethodManager;
            _methodAndPlateInfoCache = methodAndPlateInfoCache;
            _diagnosticInfoManager = diagnosticInfoManager;
            _paramOperationsManager = paramOperationsManager;

            _diagnosticInfoManager.StageChanged += (s, e) => StatusMessage = e.Stage.ToDescription() + (string.IsNullOrEmpty(e.Message) ? "" : ": " + e.Message);

            CollectCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(CollectOrCancelCollection, CanCollect, _logger, false);
            SelectFolderCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(SelectFolder, () => !IsCollecting, _logger, false);
            CloseCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Close, _logger);
        }

        public DelegateCommand CollectCommand { get; private set; }
        public DelegateCommand SelectFolderCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }

        public IEnumerable<LogFileCollection> LogFileCollections => Enum.GetValues(typeof(LogFileCollection)).Cast<LogFileCollection>();

        public LogFileCollection LogFileCollection
        {
            get => _logFileCollection;
            set => SetProperty(ref _logFileCollection, value);
        }

        public List<string> MethodNames { get; private set; } = new List<string>();

        public string SelectedMethod
        {
            get => _selectedMethod;
            set => SetProperty(ref _selectedMethod, value);
        }

        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value);
        }

        public string DestinationPath => _destinationFolder?.Path;

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public bool IsCollecting
        {
            get => _isCollecting;
            private set
            {
                if (SetProperty(ref _isCollecting, value))
                    UIHelpers.InvokeAsync(UpdateUI);
            }
        }

        public string CollectButtonText => IsCollecting ? "Cancel" : "Collect";

        public void Initialize()
        {
            MethodNames = new List<string> { ALL_METHODS };
            MethodNames.AddRange(_methodAndPlateInfoCache.GetMethodNames());
            RaisePropertyChanged(nameof(MethodNames));

            string currentMethod = _currentMethodManager.CurrentMethodName;
            SelectedMethod = MethodNames.Contains(currentMethod) ? currentMethod : ALL_METHODS;
            LogFileCollection = LogFileCollection.LastWeek;
            Notes = string.Empty;
            StatusMessage = DiagnosticCollectionStage.WaitingForUserInput.ToDescription();

            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (_destinationFolder == null || !Directory.Exists(_destinationFolder.Path))
                _destinationFolder = new Folder(documents, false);
            RaisePropertyChanged(nameof(DestinationPath));
        }

        private bool CanCollect() => IsCollecting || (_destinationFolder != null && Directory.Exists(_destinationFolder.Path));

        private void SelectFolder()
        {
            var selectFolderViewModel = new SelectFolderViewModel(_destinationFolder);
            StaticDialogBoxManager.ShowDialog(selectFolderViewModel);
            if (selectFolderViewModel.IsCancelled)
                return;

            _destinationFolder = selectFolderViewModel.Folder;
            RaisePropertyChanged(nameof(DestinationPath));
            UpdateUI();
        }

        private void CollectOrCancelCollection()
        {
            if (IsCollecting)
            {
                UILogger.LogCommand(UICommand.CancelDiagnosticsExport);
                _diagnosticInfoManager.CancelCollection = true;
                return;
            }

            UILogger.LogCommand(UICommand.StartDiagnosticsExport);
            IsCollecting = true;
            string methodToCollect = SelectedMethod == ALL_METHODS ? DiagnosticInfoManager.COLLECT_ALL_METHODS : SelectedMethod;
            LogFileCollection logFileCollection = LogFileCollection;
            string notes = Notes;
            string destination = DestinationPath;

            Task.Run(() =>
            {
                ExceptionHandler.ExecuteLogAndDisplayException(() =>
                {
                    try
                    {
                        if (InstrumentConfiguration.Instrument.Is230Type())
                            _paramOperationsManager.StartOperation(ParameterOperationContext.OnDemand, notes);

                        DiagnosticCollectionResult result = _diagnosticInfoManager.Collect(logFileCollection, methodToCollect, notes);
                        if (result == null || !result.CollectionSucceeded)
                        {
                            StatusMessage = "Collection cancelled";
                            return;
                        }

                        string target = Path.Combine(destination, result.ZipFile.Name);
                        ExportResult exportResult = _diagnosticInfoManager.Export(result.ZipFile.FullName, target);
                        StatusMessage = exportResult == ExportResult.Success ?
                            "Diagnostic data saved to " + target :
                            "Diagnostic data could not be saved to " + destination + ": " + exportResult;
                    }
                    finally
                    {
                        IsCollecting = false;
                    }
                }, _logger);
            });
        }

        private void Close()
        {
            if (IsCollecting)
                _diagnosticInfoManager.CancelCollection = true;
            DialogResult = true;
            RequestClose();
        }

        protected override void UpdateUI()
        {
            RaisePropertyChanged(nameof(CollectButtonText));
            CollectCommand?.RaiseCanExecuteChanged();
            SelectFolderCommand?.RaiseCanExecuteChanged();
        }
    }
}
