/*
 * Presents a utilities menu dialog whose four commands each close the menu and then open a
 * follow-on dialog: diagnostic data collection, the export or import wizard, or holder control.
 * Every command except close is enabled only while no method is executing and the method editor is
 * hidden. The menu subscribes to method state changes only once the dialog service announces it is
 * about to show this view model. It re-evaluates command availability on each change and drops
 * that subscription when it closes. The diagnostics view model is built here from the injected
 * managers, while the wizards and holder control arrive ready-made.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.UI.Utilities.ImportExportFiles;
using Prism.Commands;
using Prism.Events;
using System.Threading.Tasks;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class UtilitiesMenuViewModel : DialogViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IPermissionsManager _permissionsManager;
        private ICurrentMethodManager _currentMethodManager;
        private IMethodAndPlateInfoCache _methodAndPlateInfoCache;
        private IDiagnosticInfoManager _diagnosticInfoManager;
        private IInstrumentStatus _instrumentStatus;
        private IDialogBoxManager _dialogBoxManager;
        private ExportWizardViewModel _exportWizardViewModel;
        private ImportWizardViewModel _importWizardViewModel;
        private DownholderControlViewModel _downholderControlViewModel;
        private IInstrument _instrument;
        private CollectDiagnosticsViewModel _collectDiagnosticsViewModel;
        private SubscriptionToken _methodStateChangedSubscription;
        /// <summary>
        /// Shared gate for the menu commands, read live from instrument status; a view bound to it
        /// is refreshed only through HandleMethodStateChanged.
        /// </summary>
        public bool CanUseUtilities => _instrumentStatus.CurrentMethodState.IsntExecuting() && !_instrumentStatus.IsMethodEditorVisible;
        /// <summary>
        /// Both conditions must hold: holder support in the configuration and a holder the
        /// instrument reports as present.
        /// </summary>
        public bool IsDownholderControlVisible => InstrumentConfiguration.Downholder_IsSupported && _instrument.DownholderIsPresent;
        public DelegateCommand OpenCollectDiagnosticDataViewCommand { get; private set; }
        public DelegateCommand ExportFilesCommand { get; private set; }
        public DelegateCommand ImportFilesCommand { get; private set; }
        public DelegateCommand OpenDownholderControlCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }
        public UtilitiesMenuViewModel(IInstrumentStatus instrumentStatus, IPermissionsManager permissionsManager,
            ICurrentMethodManager currentMethodManager, IMethodAndPlateInfoCache methodAndPlateInfoCache,
            IDiagnosticInfoManager diagnosticInfoManager, IDialogBoxManager dialogBoxManager,
            ExportWizardViewModel exportWizardViewModel, ImportWizardViewModel importWizardViewModel,
            DownholderControlViewModel downholderControlViewModel, IInstrument instrument,
            IParamOperationsManager paramOperationsManager)
        {
            _instrumentStatus = instrumentStatus;

            _permissionsManager = permissionsManager;
            _currentMethodManager = currentMethodManager;
            _methodAndPlateInfoCache = methodAndPlateInfoCache;
            _diagnosticInfoManager = diagnosticInfoManager;

            _exportWizardViewModel = exportWizardViewModel;
            _importWizardViewModel = importWizardViewModel;
            _downholderControlViewModel = downholderControlViewModel;

            _instrument = instrument;

            // Created once and reused, so every open of the diagnostics view calls Initialize on
            // this same instance before showing it.
            _collectDiagnosticsViewModel = new CollectDiagnosticsViewModel(_permissionsManager, _currentMethodManager, _methodAndPlateInfoCache, _diagnosticInfoManager, paramOperationsManager);

            // Each can-execute predicate reads the status when queried; the RaiseCanExecuteChanged
            // calls in HandleMethodStateChanged make bound buttons query it again.
            OpenCollectDiagnosticDataViewCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OpenCollectDiagnosticDataView, () => CanUseUtilities, _logger, false);
            ExportFilesCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(ExportFiles, () => CanUseUtilities, _logger, false);
            ImportFilesCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(ImportFiles, () => CanUseUtilities, _logger, false);
            // Holder control has a stricter predicate than the other entries, see
            // CanOpenDownholderControl.
            OpenDownholderControlCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OpenDownholderControl, CanOpenDownholderControl, _logger, false);
            CloseCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Cancel, _logger);

            // This subscription lasts as long as the view model; it sees every dialog about to be
            // shown and acts only when that dialog is this menu.
            _eventAggregator.GetEvent<BeforeShowDialog>().Subscribe(HandleBeforeShowDialog);
            _dialogBoxManager = dialogBoxManager;
        }

        private void HandleBeforeShowDialog(IDialogViewModel viewModel)
        {
            if(viewModel == this)
            {
                // When displaying the UtilitiesMenuViewModel we need to subscribe for method state changed events.
                // This allows us to disable various menu items while a method is running or if editing is in process.
                // However, we only want to subscribe when the Utilities Menu is actually displayed to prevent
                // calls to HandleMethodStateChanged that we don't need while other views are displayed.
                _methodStateChangedSubscription = _eventAggregator.GetEvent<MethodStateChanged>()
                    .Subscribe(HandleMethodStateChanged);
            }
        }

        /// <summary>
        /// The state argument is unused because each predicate re-reads the instrument status
        /// itself.
        /// </summary>
        private void HandleMethodStateChanged(MethodState c)
        {
            OpenCollectDiagnosticDataViewCommand.RaiseCanExecuteChanged();
            ExportFilesCommand.RaiseCanExecuteChanged();
            ImportFilesCommand.RaiseCanExecuteChanged();
            OpenDownholderControlCommand.RaiseCanExecuteChanged();

            RaisePropertyChanged(nameof(CanUseUtilities));
        }

        private void OpenCollectDiagnosticDataView()
        {
            UILogger.LogCommand(UICommand.OpenCollectDiagnostics);

            // Marks the menu as accepted and closes it before anything else opens; RequestClose
            // also releases the method-state subscription.
            DialogResult = true;
            RequestClose();

            // The follow-on dialog is started from a background task rather than shown directly
            // inside this command, and the wait cursor covers only Initialize, not the time the
            // dialog stays open.
            Task.Run(() =>
            {
                UIHelpers.Invoke(() =>
                {
                    UIHelpers.UseWaitCursor(() => _collectDiagnosticsViewModel.Initialize());
                    _dialogBoxManager.ShowDialog(_collectDiagnosticsViewModel);
                });
            });
        }

        private void ExportFiles()
        {
            UILogger.LogCommand(UICommand.OpenExportFiles);

            DialogResult = true;
            RequestClose();

            // Same close-then-show sequence as the diagnostics entry, using the export wizard
            // instance injected in the constructor.
            Task.Run(() =>
            {
                UIHelpers.Invoke(() =>
                {
                    UIHelpers.UseWaitCursor(() => _exportWizardViewModel.Initialize());
                    _dialogBoxManager.ShowDialog(_exportWizardViewModel);
                });
            });
        }

        private void ImportFiles()
        {
            UILogger.LogCommand(UICommand.OpenImportFiles);

            DialogResult = true;
            RequestClose();

            // Same close-then-show sequence, using the injected import wizard instance.
            Task.Run(() =>
            {
                UIHelpers.Invoke(() =>
                {
                    UIHelpers.UseWaitCursor(() => _importWizardViewModel.Initialize());
                    _dialogBoxManager.ShowDialog(_importWizardViewModel);
                });
            });
        }

        private void OpenDownholderControl()
        {
            UILogger.LogCommand(UICommand.OpenDownholder);

            DialogResult = true;
            RequestClose();

            // Unlike the other entries, holder control is opened directly, with no background task
            // or wait cursor.
            _downholderControlViewModel.Open();
        }
        
        private bool CanOpenDownholderControl()
        {
            // The IsOpen check stops a second open while holder control is already showing;
            // presence is asked of the holder view model, not of the instrument used by
            // IsDownholderControlVisible.
            return CanUseUtilities && _downholderControlViewModel.IsDownholderPresent() && !_downholderControlViewModel.IsOpen;
        }

        /// <inheritdoc />
        /// <remarks>
        ///     <para>
        ///         Releases the method state changed subscription when the view model is closed.
        ///     </para>
        /// </remarks>
        protected override void RequestClose()
        {
            // Null-conditional because the menu can close without HandleBeforeShowDialog having
            // subscribed; clearing the token lets the next show subscribe afresh.
            _methodStateChangedSubscription?.Dispose();
            _methodStateChangedSubscription = null;

            base.RequestClose();
        }
    }
}
