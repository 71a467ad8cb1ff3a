/*
 * Backs the Method tab. It loads a method by name into the current method manager, keeps the
 * positions to treat (the method options' position restrictions), and runs, pauses, resumes and
 * aborts the current method through the method runner, each command enabled by the method state
 * that the runner publishes and by the user's permission to run methods. A run is refused with the
 * reason the will-run checker gives. It hands the step list, the options, motion, water and status
 * panels, barcoding, the handheld RFID reader and the utilities menu to the views that show them.
 */
using System.Collections.Generic;
using System.Windows;
using Prism.Commands;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIServer;
using StatusCode = Taldarix.SonoLab.APIClient.Interfaces.StatusCode;
using Taldarix.SonoLab.MethodManager;

namespace Taldarix.SonoLab.UI.ViewModels
{
    public class MethodViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IInstrumentStatus _instrumentStatus;
        private ICurrentMethodManager _currentMethodManager;
        private IMethodRunner _methodRunner;
        private IMethodAndPlateInfoCache _methodAndPlateInfoCache;
        private IPermissionsManager _permissionsManager;
        private IMethodWillRunChecker _methodWillRunChecker;
        private List<string> _methodNames = new List<string>();

        public MethodViewModel(IInstrumentStatus instrumentStatus, ICurrentMethodManager currentMethodManager, IMethodRunner methodRunner,
            IMethodAndPlateInfoCache methodAndPlateInfoCache, IPermissionsManager permissionsManager, IMethodWillRunChecker methodWillRunChecker,
            StepsViewModel stepsVM, MethodOptionsViewModel methodOptionsVM, MotionControlViewModel motionControlVM,
            WaterControlViewModel waterControlVM, SystemStatusViewModel systemStatusVM, BarcodingViewModel barcodingVM,
            IHandheldRFIDViewModel handheldViewModel, UtilitiesMenuViewModel utilitiesMenuVM)
        {
            _instrumentStatus = instrumentStatus;
            _currentMethodManager = currentMethodManager;
            _methodRunner = methodRunner;
            _methodAndPlateInfoCache = methodAndPlateInfoCache;
            _permissionsManager = permissionsManager;
            _methodWillRunChecker = methodWillRunChecker;

            StepsVM = stepsVM;
            MethodOptionsVM = methodOptionsVM;
            MotionControlVM = motionControlVM;
            WaterControlVM = waterControlVM;
            SystemStatusVM = systemStatusVM;
            BarcodingVM = barcodingVM;
            HandheldViewModel = handheldViewModel;
            UtilitiesMenuVM = utilitiesMenuVM;

            RunCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Run, CanRun, _logger, false);
            PauseCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Pause, () => MethodState.CanBePaused(), _logger, false);
            ResumeCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Resume, () => MethodState.CanResume(), _logger, false);
            AbortCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Abort, () => MethodState.CanBeAborted(), _logger, false);
            RefreshMethodsCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(RefreshMethods, CanChangeMethod, _logger, false);
            OpenMethodOptionsCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(() => OpenPanel(UICommand.OpenMethodOptions, MethodOptionsVM), _logger);
            OpenMotionControlCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(() => OpenPanel(UICommand.OpenMotionControl, MotionControlVM), _logger);
            OpenWaterControlCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(() => OpenPanel(UICommand.OpenWaterControl, WaterControlVM), _logger);
            OpenSystemStatusCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(() => OpenPanel(UICommand.OpenSystemStatus, SystemStatusVM), _logger);
            OpenUtilitiesMenuCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(OpenUtilitiesMenu, _logger);
            ScanBarcodesCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(() => BarcodingVM.ScanBarcodes(PositionRestrictions), CanChangeMethod, _logger, false);
            ScanRFIDsCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(ScanRFIDs, () => CanChangeMethod() && HandheldViewModel.CanScanTags, _logger, false);

            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(_ => UIHelpers.InvokeAsync(UpdateUI));
            _eventAggregator.GetEvent<MethodCurrentMethodChanged>().Subscribe(_ => UIHelpers.InvokeAsync(UpdateUI));
            _eventAggregator.GetEvent<UserCurrentUserChanged>().Subscribe(_ => UIHelpers.InvokeAsync(UpdateUI));
            _eventAggregator.GetEvent<PositionRestrictionsChanged>().Subscribe(_ => UIHelpers.InvokeAsync(UpdateUI));
            _eventAggregator.GetEvent<UIEvents.MethodAndPlateListRefreshed>().Subscribe(() => UIHelpers.InvokeAsync(RefreshMethodNames));

            RefreshMethodNames();
        }

        #region Panels

        public StepsViewModel StepsVM { get; private set; }
        public MethodOptionsViewModel MethodOptionsVM { get; private set; }
        public MotionControlViewModel MotionControlVM { get; private set; }
        public WaterControlViewModel WaterControlVM { get; private set; }
        public SystemStatusViewModel SystemStatusVM { get; private set; }
        public BarcodingViewModel BarcodingVM { get; private set; }
        public IHandheldRFIDViewModel HandheldViewModel { get; private set; }
        public UtilitiesMenuViewModel UtilitiesMenuVM { get; private set; }

        #endregion

        #region Commands

        public DelegateCommand RunCommand { get; private set; }
        public DelegateCommand PauseCommand { get; private set; }
        public DelegateCommand ResumeCommand { get; private set; }
        public DelegateCommand AbortCommand { get; private set; }
        public DelegateCommand RefreshMethodsCommand { get; private set; }
        public DelegateCommand OpenMethodOptionsCommand { get; private set; }
        public DelegateCommand OpenMotionControlCommand { get; private set; }
        public DelegateCommand OpenWaterControlCommand { get; private set; }
        public DelegateCommand OpenSystemStatusCommand { get; private set; }
        public DelegateCommand OpenUtilitiesMenuCommand { get; private set; }
        public DelegateCommand ScanBarcodesCommand { get; private set; }
        public DelegateCommand ScanRFIDsCommand { get; private set; }

        #endregion

        public MethodState MethodState => _instrumentStatus.CurrentMethodState;

        public List<string> MethodNames
        {
            get => _methodNames;
            private set => SetProperty(ref _methodNames, value);
        }

        /// <summary>
        /// The current method; choosing another name loads it, unless a method is running.
        /// </summary>
        public string SelectedMethodName
        {
            get => _currentMethodManager.CurrentMethodName;
            set
            {
                if (value == _currentMethodManager.CurrentMethodName || !CanChangeMethod())
                    return;

                UILogger.LogValue(UICommand.SelectMethod, value);
                MethodValidationResult result = _currentMethodManager.SetCurrentMethodName(value, ActionSource.User);
                if (result != MethodValidationResult.NoError)
                    StaticDialogBoxManager.ShowMessage($"The method \"{value}\" cannot be loaded: {result.ToDescription()}", "Select Method",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                UpdateUI();
            }
        }

        /// <summary>
        /// The positions to treat, as typed in the method options (e.g. "A1-A6"); empty for all.
        /// </summary>
        public string PositionRestrictions
        {
            get => MethodOptionsVM.PositionRestrictions;
            set => MethodOptionsVM.PositionRestrictions = value;
        }

        public bool CanRunMethods => _permissionsManager.IsLoggedInOrLoginNotRequired() && _permissionsManager.CanRunMethods();

        private bool CanChangeMethod() => MethodState.IsntExecuting() && CanRunMethods;

        private bool CanRun() => MethodState.IsntExecuting() && CanRunMethods && _currentMethodManager.CurrentMethod != null
            && _permissionsManager.CanRunMethod(_currentMethodManager.CurrentMethodName);

        private void Run()
        {
            UILogger.LogValue(UICommand.RunMethod, _currentMethodManager.CurrentMethodName);

            MethodWillNotRunReason reason = _methodWillRunChecker.CheckIfMethodWillRun();
            if (reason != MethodWillNotRunReason.MethodWillRun)
            {
                StaticDialogBoxManager.ShowMessage(reason.ToDescription(), "Method Will Not Run", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            List<HolderPosition> positions = null;
            if (!string.IsNullOrWhiteSpace(PositionRestrictions))
            {
                StatusCode code = MethodPositionsParser.TryParseMethodPositions(PositionRestrictions, _currentMethodManager.CurrentMethod, out positions);
                if (code != StatusCode.Ok)
                {
                    StaticDialogBoxManager.ShowMessage($"The positions \"{PositionRestrictions}\" cannot be run: {code.ToDescription()}", "Method Will Not Run",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            CurrentActivityManager.BeginActivityAsync(ActivityType.RunMethod, ActivityOrigin.UserUI,
                () => ExceptionHandler.ExecuteLogAndDisplayException(() => _methodRunner.RunMethod(positions), _logger));
        }

        private void Pause()
        {
            UILogger.LogCommand(UICommand.PauseMethod);
            _methodRunner.PauseMethod(true);
        }

        private void Resume()
        {
            UILogger.LogCommand(UICommand.ResumeMethod);
            _methodRunner.ResumeMethod();
        }

        private void Abort()
        {
            var result = StaticDialogBoxManager.ShowMessage("Abort the running method?", "Abort Method", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
                return;

            UILogger.LogCommand(UICommand.AbortMethod);
            _methodRunner.AbortMethod(false);
        }

        private void RefreshMethods()
        {
            UILogger.LogCommand(UICommand.RefreshMethods);
            _currentMethodManager.RefreshCurrentMethod(true);
            RefreshMethodNames();
        }

        private void RefreshMethodNames()
        {
            MethodNames = _methodAndPlateInfoCache.GetMethodNames();
            RaisePropertyChanged(nameof(SelectedMethodName));
        }

        private void ScanRFIDs()
        {
            UILogger.LogCommand(HandheldViewModel.TagsHaveBeenScanned ? UICommand.RescanRFIDsWithHandheld : UICommand.ScanRFIDsWithHandheld);
            HandheldViewModel.ScanTags(PositionRestrictions);
        }

        private void OpenPanel(UICommand command, MethodDialogViewModelBase panel)
        {
            UILogger.LogCommand(command);
            if (!panel.IsOpen)
                panel.Open();
        }

        private void OpenUtilitiesMenu()
        {
            UILogger.LogCommand(UICommand.OpenUtilitiesMenu);
            StaticDialogBoxManager.ShowDialog(UtilitiesMenuVM);
        }

        protected override void UpdateUI()
        {
            RaisePropertyChanged(nameof(MethodState));
            RaisePropertyChanged(nameof(SelectedMethodName));
            RaisePropertyChanged(nameof(CanRunMethods));
            RaisePropertyChanged(nameof(PositionRestrictions));
            RunCommand.RaiseCanExecuteChanged();
            PauseCommand.RaiseCanExecuteChanged();
            ResumeCommand.RaiseCanExecuteChanged();
            AbortCommand.RaiseCanExecuteChanged();
            RefreshMethodsCommand.RaiseCanExecuteChanged();
            ScanBarcodesCommand.RaiseCanExecuteChanged();
            ScanRFIDsCommand.RaiseCanExecuteChanged();
        }
    }
}
