/*
 * Switches the history tab between a list of past runs and the details of one run, and guards the
 * switch to details. It keeps the latest method state from events, so details of a run without an
 * end state are refused while a method executes. It also asks the user to confirm before loading a
 * measurements file of one mebibyte or more. Method state, tab selection and history start and
 * done notifications are passed on to the list view model so both work from the same state. One
 * flag decides which view is visible, and both visibility properties are raised together after
 * each change.
 */
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.History;
using Taldarix.SonoLab.UI.History;
using Prism.Commands;
using System.IO;
using System.Windows;

namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// Determines whether to display <see cref="HistoryListViewModel"/> or <see cref="HistoryDetailViewModel"/>.
    /// </summary>
    public class HistoryViewModel : ViewModelBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private readonly HistoryListViewModel _historyListVM;
        private readonly HistoryDetailViewModel _historyDetailVM;
        private readonly IHistoryDataRepository _historyRepository;
        private bool _isHistoryTabSelected;
        /// <summary>
        /// Single source for both visibility properties, so exactly one of list and details is
        /// visible at a time; starts on the list.
        /// </summary>
        private bool _currentVMIsHistoryList = true;
        /// <summary>
        /// Treated as not running until the first MethodStateChanged event arrives, so the details
        /// guard lets everything through before then.
        /// </summary>
        private MethodState _lastMethodStateReported = MethodState.Idle;

        /// <summary>
        /// Initializes a new instance of the HistoryViewModel class.
        /// Defaults to History List View.
        /// </summary>
        /// <param name="listVM">HistoryListViewModel to use.</param>
        /// <param name="detailsVM">HistoryDetailViewModel to use.</param>
        public HistoryViewModel(HistoryListViewModel listVM, HistoryDetailViewModel detailsVM, IHistoryDataRepository historyRepository)
        {
            _historyListVM = listVM;
            _historyDetailVM = detailsVM;
            _historyRepository = historyRepository;

            DisplayHistoryListCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Execute_DisplayHistoryList, _logger);
            // A plain DelegateCommand with no can-execute predicate; the handler does its own
            // exception handling.
            DisplayHistoryDetailsCommand = new DelegateCommand<IHistoryData>(Execute_DisplayHistoryDetails);
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChange);
            // History start and done both feed one handler, which passes the event's flag to the
            // list view model.
            _eventAggregator.GetEvent<HistoryStarted>().Subscribe(HandleHistoryChanged);
            _eventAggregator.GetEvent<HistoryDone>().Subscribe(HandleHistoryChanged);
        }

        /// <summary>
        /// Gets the view model associated with the History List view.
        /// </summary>
        public HistoryListViewModel HistoryListVM => _historyListVM;

        /// <summary>
        /// Gets the view model associated with the History Details view.
        /// </summary>
        public HistoryDetailViewModel HistoryDetailsVM => _historyDetailVM;

        /// <summary>
        /// Gets a value indicating whether History List View is visible.
        /// </summary>
        public bool IsHistoryListVisible => _currentVMIsHistoryList;

        /// <summary>
        /// Gets a value indicating whether History Details View is visible.
        /// </summary>
        public bool IsHistoryDetailsVisible => !_currentVMIsHistoryList;

        /// <summary>
        /// Gets or sets whether this tab has been selected.
        /// Each tab on the main window is bound to this property, so it will only
        /// be selected on the tab that has been clicked.
        /// </summary>
        public bool IsHistoryTabSelected
        {
            get
            {
                return _isHistoryTabSelected;
            }
            set
            {
                // Unchanged values return early, so the list view model is only told about real
                // changes.
                if (_isHistoryTabSelected == value) return;

                _isHistoryTabSelected = value;
                _historyListVM.IsHistoryTabSelected = value;
            }
        }

        /// <summary>
        /// This command will switch back to the HistoryListView.
        /// </summary>
        public DelegateCommand DisplayHistoryListCommand { get; }
        private void Execute_DisplayHistoryList()
        {

            ExceptionHandler.ExecuteLogAndDisplayException(
                () =>
                {
                    // Only the flag changes; the list view model keeps its contents and selection
                    // as they were.
                    _currentVMIsHistoryList = true;

                    RaisePropertyChanged(nameof(IsHistoryListVisible));
                    RaisePropertyChanged(nameof(IsHistoryDetailsVisible));
                },
                _logger,
                "SonoLab Error",
                LogAction.Fatal);
        }

        /// <summary>
        /// User clicked the history details command via button.
        /// Switches UI back to History Details and
        /// sets the model with the selected history data.
        /// </summary>
        public DelegateCommand<IHistoryData> DisplayHistoryDetailsCommand { get; }
        private void Execute_DisplayHistoryDetails(IHistoryData historyData)
        {

            ExceptionHandler.ExecuteLogAndDisplayException(
                () =>
                {
                    // A run counts as unfinished when its EndState is null or empty, and it is
                    // blocked only while the last reported state is executing, so an unfinished
                    // run still opens when no method runs.
                    if (_lastMethodStateReported.IsExecuting() && string.IsNullOrEmpty(historyData.MethodRunDetails.EndState))
                    {
                        StaticDialogBoxManager.ShowMessage(
                            "Wait until method finishes running.",
                            "History details not available", MessageBoxButton.OK, MessageBoxImage.Asterisk, 
                            0, MessageBoxResult.OK);
                        return;
                    }

                    // Length throws if the measurements file does not exist, which ends the
                    // handler before any view switch.
                    var measurementsFileName = HistoryDataService.GetMeasurementsFileName(historyData.PathToHistoryData);
                    var measurementsFileInfo = new FileInfo(measurementsFileName);
                    // Threshold is 1,048,576 bytes: a 1,048,575-byte file loads without asking,
                    // while a file of exactly 1,048,576 bytes prompts.
                    if (measurementsFileInfo.Length >= 1048576) //1024 * 1024
                    {
                        MessageBoxResult result = StaticDialogBoxManager.ShowMessage(
                            $"{measurementsFileInfo.Name} data will take time to load",
                            "Measurements file is very large",
                            MessageBoxButton.OKCancel, MessageBoxImage.Asterisk,
                            0, MessageBoxResult.OK);
                        // Only Cancel aborts; any other result goes on to the details view.
                        if(result == MessageBoxResult.Cancel)
                        {
                            _logger.Info($"User cancelled load of large history file: {measurementsFileInfo.FullName}");
                            return;
                        }

                    }

                    _logger.Info("Displaying details for " + historyData.SummaryFileName);

                    // Update the DataContext.
                    _historyDetailVM.SelectedHistory = historyData;

                    // The selection is assigned before the flag flips, so the details view already
                    // holds the chosen run when it becomes visible.
                    _currentVMIsHistoryList = false;

                    // Raise Events for the View to bind to.
                    RaisePropertyChanged(nameof(IsHistoryListVisible));
                    RaisePropertyChanged(nameof(IsHistoryDetailsVisible));
                    // Called after the switch so the label reflects the newly selected run.
                    HistoryDetailsVM.RefreshPowerLevelLabel();
                },
                _logger,
                "SonoLab Error",
                LogAction.Fatal);
        }

        private void HandleMethodStateChange(MethodState methodState)
        {
            // Stored here for the details guard and copied to the list view model for its own use.
            _lastMethodStateReported = methodState;
            _historyListVM.LastMethodStateReported = methodState;
        }

        /// <summary>
        /// Tells the history list that the history summary has changed.
        /// </summary>
        private void HandleHistoryChanged(bool changed)
        {
            // Passes the event's value straight through; the list view model decides how to react
            // to it.
            _historyListVM.HistorySummaryChanged = changed;
        }
    }
}
