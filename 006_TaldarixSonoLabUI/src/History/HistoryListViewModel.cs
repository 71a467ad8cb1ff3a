/*
 * Keeps a paged list of method run history summaries for a WPF view, with month and day pickers
 * and, in cluster manager mode, an instrument picker. Each command loads a page from the history
 * repository into the shared _histories collection in place, copies the repository's paging flags
 * into bindable properties, and calls SynchronizeCalendarDate so that DateOfFirstHistory and the
 * picker indices follow the first loaded entry. While DateOfFirstHistory updates those indices it
 * sets _paging, and the date, month and day commands return early. Reloads also come from method
 * state changes, summary change notices, tab selection and power display events, and most of them
 * only run while the history tab is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Events;
using Taldarix.SonoLab.Cluster;
using Taldarix.SonoLab.History;
using Taldarix.SonoLab.UI.ViewModels;
using Unity;
using Taldarix.Common.Interfaces;
using Taldarix.Common.History;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.History
{
    /// <summary>
    /// SetProperty and _eventAggregator are inherited from ViewModelBase; SetProperty raises change
    /// notification for the bound properties below.
    /// </summary>
    public class HistoryListViewModel : ViewModelBase
    {
        #region Private Members

        //Data members
        private readonly IHistoryDataRepository _historyRepository;
        private readonly IClusterRepository _clusterRepository;
        private static readonly ILogger _logger = LoggerManager.GetLogger();
        private readonly IDialogBoxManager _dialogBoxManager;
        /// <summary>
        /// Resolved from the Unity container on the first power display change, then cached for
        /// later calls.
        /// </summary>
        private HistoryViewModel _historyViewModel = null;

        //UI properties
        private ObservableCollection<IHistoryData> _histories;
        /// <summary>
        /// Wraps _histories once in the constructor; repository loads fill _histories in place, so
        /// this wrapper and ViewSource keep seeing the current page without being replaced.
        /// </summary>
        private readonly ReadOnlyObservableCollection<IHistoryData> _readOnlyHistories;
        /// <summary>
        /// Starts as Unknown, so the first report of any other state runs the setter's logic.
        /// </summary>
        private MethodState _lastMethodStateReported = MethodState.Unknown;

        /// <summary>
        /// Month labels in the form "&lt;MonthName&gt; &lt;Year&gt;", bound through
        /// MonthsViewSource; MonthIndex and the year regex parse them back.
        /// </summary>
        private ObservableCollection<string> _methodRunMonths;
        /// <summary>
        /// Day numbers as text for the month being shown, bound through DatesViewSource.
        /// </summary>
        private ObservableCollection<string> _methodRunDates;
        private ObservableCollection<string> _clusterIntrumentNames;
        private bool _isHistoryTabSelected = false;
        private bool _methodIsRunning = false;
        private DateTime _loadHistoriesThroughDate = DateTime.Now;
        private DateTime _dateOfFirstHistory = DateTime.Now;
        /// <summary>
        /// DateTime.MinValue acts as the marker for "no date chosen while the calendar popup was
        /// open".
        /// </summary>
        private DateTime _dateSelectedWithCalendarOpen = DateTime.MinValue;

        private const int DEFAULT_PAGE_SIZE = 100;
        /// <summary>
        /// Passed to every repository page load in this class.
        /// </summary>
        private int _pageSize = DEFAULT_PAGE_SIZE;

        /// <summary>
        /// True only while the DateOfFirstHistory setter runs; SelectDate, MonthSelected and
        /// DateSelected return early while it is set, so index changes made by the setter do not
        /// start another page load.
        /// </summary>
        private bool _paging = false;
        /// <summary>
        /// Set by ToggleCalendarCommand; while true, a calendar date choice is stored instead of
        /// loaded.
        /// </summary>
        private bool _calendarIsOpen = false;

        #endregion

        #region Constructor

        public HistoryListViewModel(IHistoryDataRepository historyRepository, IClusterRepository clusterRepository, IDialogBoxManager dialogBoxManager)
        {
            UIHelpers.Invoke(() =>
            {
                _histories = new ObservableCollection<IHistoryData>();
                _methodRunMonths = new ObservableCollection<string>();
                _methodRunDates = new ObservableCollection<string>();
                _clusterIntrumentNames = new ObservableCollection<string>();
            });
                
            _historyRepository = historyRepository;
            _clusterRepository = clusterRepository;
            _dialogBoxManager = dialogBoxManager;

            _readOnlyHistories = new ReadOnlyObservableCollection<IHistoryData>(_histories);

            // Most commands are wrapped so that exceptions are logged and shown. SelectDate and
            // ToggleCalendar are plain Prism commands that do their own handling through
            // ExceptionHandler.
            LoadHistoryCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Execute_LoadHistory, _logger);
            PrevHistoryPageCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Execute_LoadPrevHistoryPage, _logger);
            NextHistoryPageCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Execute_LoadNextHistoryPage, _logger);
            SelectDateCommand = new Prism.Commands.DelegateCommand<string>(Execute_SelectDateCommand);
            ToggleCalendarCommand = new Prism.Commands.DelegateCommand<string>(Execute_ToggleCalendarCommand);

            MonthSelectedCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Execute_MonthSelectedCommand, _logger);
            DateSelectedCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Execute_DateSelectedCommand, _logger);

            InstrumentSelectedCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Execute_InstrumentSelectedCommand, _logger);
            RefreshInstrumentCommand = DelegateCommandHelper.CreateWithLogAndDisplayException(Execute_RefreshInstrumentCommand, _logger);

            // Instrument list changes refresh the picker, and power display changes may reload the
            // list.
            _eventAggregator.GetEvent<ClusterInstrumentsChanged>().Subscribe(HandleUpdateClusterInstruments);
            _eventAggregator.GetEvent<StatusPowerDisplayChanged>().Subscribe(HandlePowerDisplayChanged);

            // ViewSource reads the read-only wrapper; ResortHistoryList adds its sort to this
            // source.
            ViewSource = new CollectionViewSource { Source = HistoryList };
            MonthsViewSource = new CollectionViewSource { Source = _methodRunMonths };
            DatesViewSource = new CollectionViewSource { Source = _methodRunDates };

            UIHelpers.Invoke(() => ClusterInstrumentsSource = new CollectionViewSource { Source = _clusterIntrumentNames });

            // A cluster manager starts with index -1, meaning no instrument chosen, and
            // IsHistoryTabSelected skips loading until one is picked. A cluster member instead
            // points the repository at its own instrument folder.
            if (InstrumentConfiguration.ApplicationType.IsClusterManager())
            {
                UIHelpers.Invoke(() =>
                {
                    PopulateClusterInstrumentNamesList();
                    SelectedInstrumentIndex = -1;
                });
                
            }
            else if (_clusterRepository.ClusterModeOn)
            {
                _historyRepository.ClusterInstrumentFolder = InstrumentConfiguration.ClusterInstrumentName;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Reloads only when HistoryViewModel reports the list as visible.
        /// </summary>
        private void HandlePowerDisplayChanged()
        {
            if (_historyViewModel == null)
            {
                _historyViewModel = UnityContainerSingleton.Instance.Resolve<HistoryViewModel>();
            }

            if (_historyViewModel.IsHistoryListVisible)
            {
                Execute_LoadHistory();
            } 
        }

        /// <summary>
        /// Only a cluster manager shows instrument names, so other application types ignore this
        /// event.
        /// </summary>
        private void HandleUpdateClusterInstruments()
        {
            UIHelpers.Invoke(() =>
            {
                if (InstrumentConfiguration.ApplicationType.IsClusterManager())
                {
                    PopulateClusterInstrumentNamesList();
                }
            });
        }

        #endregion

        #region Bound Properties

        public DateTime LoadHistoriesThroughDate
        {
            get => _loadHistoriesThroughDate;
            set => SetProperty(ref _loadHistoriesThroughDate, value);
        }

        /// <summary>
        /// Besides storing the date, moves the month and day pickers to match it. For example, a
        /// date in March with day 7 selects the label "March &lt;year&gt;" and the day "7". If
        /// either is not in its list, that index stays as it was.
        /// </summary>
        public DateTime DateOfFirstHistory
        {
            get => _dateOfFirstHistory;
            set
            {
                _paging = true;
                try
                {
                    SetProperty(ref _dateOfFirstHistory, value);

                    // Built the same way as the labels in PopulateMonthList, so an exact string
                    // match finds the entry.
                    string monthStr = $"{MonthStr(_dateOfFirstHistory.Month)} {_dateOfFirstHistory.Year }";
                   
                    foreach (string item in _methodRunMonths)
                    {
                        if (string.Compare(monthStr, item) == 0)
                        {
                            this.SelectedMonthIndex = _methodRunMonths.IndexOf(item);
                            break;
                        }
                    }

                    string day = _dateOfFirstHistory.Day.ToString();
                    foreach (string item in _methodRunDates)
                    {
                        if (string.Compare(day, item) == 0)
                        {
                            this.SelectedDateIndex = _methodRunDates.IndexOf(item);
                            break;
                        }
                    }
                }
                finally
                {
                    // The finally block clears _paging even if a property change handler throws,
                    // so the commands are not left blocked.
                    _paging = false;
                }
            }
        }
    
        #endregion

        #region Commands

        #region SelectDateCommand

        /// <summary>
        /// Loads the page that starts at the given date. The result tells whether that date was
        /// found, whether the closest earlier date was loaded, or whether nothing was found on or
        /// before it. Any other result shows no message.
        /// </summary>
        private void PageToDate(DateTime date)
        {
            //try to load first page with selected date
            HistoryPageLoadResult result = _historyRepository.LoadPageOfSummaries(date, _pageSize, _histories);
            CanLoadPrevHistoryPage = _historyRepository.CanPagePrev;
            CanLoadNextHistoryPage = _historyRepository.CanPageNext;

            //Show user a message if no histories were found
            string prevDateFoundMsg;
            switch (result)
            {
                case HistoryPageLoadResult.ClosestPreviousDateLoaded:
                    // Reads _histories[0], which the repository has just filled with the earlier
                    // date's entries.
                    _dialogBoxManager.ShowMessage(
                        $"Closest previous date on which methods were run is {this._histories[0].MethodRunDetails.StartTime.Date.ToShortDateString()}",
                        $"No histories found on {date.ToShortDateString()}");
                    break;
                case HistoryPageLoadResult.NoHistoriesFoundOnDateOrPrevious:
                    // OldestHistoryFound equal to DateTime.MinValue means the repository found no
                    // history at all.
                    prevDateFoundMsg = _historyRepository.OldestHistoryFound != DateTime.MinValue ? $"Oldest methods were run on {_historyRepository.OldestHistoryFound.ToShortDateString()}" : "No method run histories found on disk";
                    _dialogBoxManager.ShowMessage(prevDateFoundMsg, $"No histories found on {date.ToShortDateString()} or previous");
                    break;
            }

            // Rebuilds the day list for the month that was actually loaded, which may be earlier
            // than the requested one, before the calendar sync selects the day.
            if (_histories.Count > 0)
            {
                PopulateDatesList(_histories[0].MethodRunDetails.StartTime.Month, _histories[0].MethodRunDetails.StartTime.Year);
            }

            SynchronizeCalendarDate();
        }

        /// <summary>
        /// Only the exact, case-sensitive text "open" counts as open; any other value means closed.
        /// On closing, a date stored while the popup was open is loaded once and the marker is
        /// cleared, so only the last pick is paged to.
        /// </summary>
        private void Execute_ToggleCalendarCommand(string isOpen)
        {
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                _calendarIsOpen = String.Compare(isOpen, "open", false) == 0;

                if (!_calendarIsOpen && _dateSelectedWithCalendarOpen != DateTime.MinValue)
                {
                    PageToDate(_dateSelectedWithCalendarOpen);
                    _dateSelectedWithCalendarOpen = DateTime.MinValue;
                }
            }, _logger, "SonoLab Error", LogAction.Error, null, false);
        }

        /// <summary>
        /// Text that DateTime.TryParse cannot read, in the current culture, is ignored without a
        /// message.
        /// </summary>
        private void Execute_SelectDateCommand(string selectedDate)
        {
            if (_paging) return;

            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                DateTime date = DateTime.MinValue;
                if (DateTime.TryParse(selectedDate, out date))
                {
                    if (_calendarIsOpen)
                    {
                        _dateSelectedWithCalendarOpen = date;
                    } 
                    else
                    {
                        PageToDate(date);
                    }
                }
            }, _logger, "SonoLab Error", LogAction.Error, null, false);
        }

        #endregion

        /// <summary>
        /// Loads the previous page into _histories in place, then refreshes the paging flags and
        /// the picker state.
        /// </summary>
        private void Execute_LoadPrevHistoryPage()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                UIHelpers.UseWaitCursor(() =>
                {
                    _historyRepository.LoadPrevPageOfSummaries(_pageSize, _histories);
                    CanLoadPrevHistoryPage = _historyRepository.CanPagePrev;
                    CanLoadNextHistoryPage = _historyRepository.CanPageNext;
                    CanChangeDate = _historyRepository.CanChangeDate;

                    // Reads _histories[0], so it expects the repository to leave at least one
                    // entry; the day list is rebuilt only when the month number differs from the
                    // one shown.
                    if (DateOfFirstHistory.Month != _histories[0].MethodRunDetails.StartTime.Month)
                    {
                        PopulateDatesList(_histories[0].MethodRunDetails.StartTime.Month, _histories[0].MethodRunDetails.StartTime.Year);
                    }

                    SynchronizeCalendarDate();
                });
            }, _logger, "Exception while loading history page.");
        }

        /// <summary>
        /// Same steps as the previous-page load, moving the other way.
        /// </summary>
        private void Execute_LoadNextHistoryPage()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                UIHelpers.UseWaitCursor(() =>
                {
                    _historyRepository.LoadNextPageOfSummaries(_pageSize, _histories);
                    CanLoadPrevHistoryPage = _historyRepository.CanPagePrev;
                    CanLoadNextHistoryPage = _historyRepository.CanPageNext;
                    CanChangeDate = _historyRepository.CanChangeDate;

                    if (DateOfFirstHistory.Month != _histories[0].MethodRunDetails.StartTime.Month)
                    {
                        PopulateDatesList(_histories[0].MethodRunDetails.StartTime.Month, _histories[0].MethodRunDetails.StartTime.Year);
                    }

                    SynchronizeCalendarDate();
                });

            }, _logger, "Exception while loading history page.");
        }

        /// <summary>
        /// Does nothing for an empty list. Otherwise it strips the time of day and goes through the
        /// DateOfFirstHistory setter, which also moves the pickers.
        /// </summary>
        private void SynchronizeCalendarDate()
        {
            if (_histories.Count == 0) return;

            DateOfFirstHistory = _histories[0].MethodRunDetails.StartTime.Date;
        }

        private bool _canLoadNextHistoryPage = true;
        /// <summary>
        /// Default true until the first load copies the repository's CanPageNext.
        /// </summary>
        public bool CanLoadNextHistoryPage
        {
            get => _canLoadNextHistoryPage;
            set => SetProperty(ref _canLoadNextHistoryPage, value);
        }

        private bool _canLoadPrevHistoryPage = true;
        public bool CanLoadPrevHistoryPage
        {
            get => _canLoadPrevHistoryPage;
            set => SetProperty(ref _canLoadPrevHistoryPage, value);
        }

        private bool _canChangeDate = true;
        public bool CanChangeDate
        {
            get => _canChangeDate;
            set => SetProperty(ref _canChangeDate, value);
        }

        /// <summary>
        /// Rebuilds the names in the order of ClusterInstruments; Execute_InstrumentSelectedCommand
        /// reads a name from this list by SelectedInstrumentIndex.
        /// </summary>
        private void PopulateClusterInstrumentNamesList()
        {
            UIHelpers.Invoke(() =>
            {
                _clusterIntrumentNames.Clear();
                foreach (string clusterInstrumentName in _clusterRepository.ClusterInstruments.Select(ci => ci.Name))
                {
                    _clusterIntrumentNames.Add(clusterInstrumentName);
                }
            });
        }

        /// <summary>
        /// Merges consecutive folders with the same month and year into one label, keeping the
        /// folders' order. For example, folders in March, March and February give two labels: March
        /// then February. The first folder is added before the loop and is then skipped inside it
        /// because it matches.
        /// </summary>
        private void PopulateMonthList()
        {
            _methodRunMonths.Clear();

            List<HistoryFolder> historyFolders = _historyRepository.GetHistoryFolders();
            
            if (historyFolders == null || historyFolders.Count == 0) return;

            int year = historyFolders[0].Timestamp.Year;
            int month = historyFolders[0].Timestamp.Month;
           
            _methodRunMonths.Add($"{MonthStr(month)} {year}");

            foreach (var folder in historyFolders)
            {
                if ((month == folder.Timestamp.Month) && (year == folder.Timestamp.Year)) continue;

                year = folder.Timestamp.Year;
                month = folder.Timestamp.Month;
                _methodRunMonths.Add($"{MonthStr(month)} {year}");
            }
        }

        /// <summary>
        /// Collects the distinct day numbers of folders in the given month and year, in folder
        /// order. For example, folders on days 7, 7 and 3 give "7" and "3". With no folders, the
        /// list is left empty.
        /// </summary>
        private void PopulateDatesList(int whichMonth, int whichYear)
        {
            _methodRunDates.Clear();

            List<HistoryFolder> historyFolders = _historyRepository.GetHistoryFolders();

            if (historyFolders == null || historyFolders.Count == 0) return;

            List<int> dates = new List<int>();

            for (int i = 0; i < historyFolders.Count; ++i)
            {
                HistoryFolder folder = historyFolders[i];

                if ((whichMonth != folder.Timestamp.Month) || (whichYear != folder.Timestamp.Year)) continue;

                if (!dates.Contains(folder.Timestamp.Day))
                {
                    dates.Add(folder.Timestamp.Day);
                }
            }

            foreach (var day in dates)
            {
                _methodRunDates.Add(day.ToString());
            }
        }

        /// <summary>
        /// Gives fixed month lengths with February always 28; any value not listed, including
        /// out-of-range ones, gives 31.
        /// </summary>
        private int NumDates(int month)
        {
            switch (month)
            {
                case 2: //Feb
                    return 28;

                case 4: //April
                case 6: //June
                case 9: //Sept
                case 11: //Nov
                    return 30;

                case 1: //Jan
                case 12: //Dec
                default:
                    return 31;
            }
        }

        /// <summary>
        /// English names for 1 to 12 and "???" otherwise. The labels must match the prefixes
        /// MonthIndex checks, because month labels are parsed back with it.
        /// </summary>
        private string MonthStr(int month)
        {
            switch (month)
            {
                case 1:
                    return "January";
                case 2:
                    return "February";
                case 3:
                    return "March";
                case 4:
                    return "April";
                case 5:
                    return "May";
                case 6:
                    return "June";
                case 7:
                    return "July";
                case 8:
                    return "August";
                case 9:
                    return "September";
                case 10:
                    return "October";
                case 11:
                    return "November";
                case 12:
                    return "December";
                default:
                    return "???";
            }
        }

        /// <summary>
        /// The reverse of MonthStr, matching the start of the label. It returns 0 when no name
        /// matches; DateSelected would then pass month 0 to the DateTime constructor, which throws,
        /// and its exception handler reports the error.
        /// </summary>
        private int MonthIndex(string monthAndYear)
        {
            if (monthAndYear.StartsWith("January")) return 1;
            if (monthAndYear.StartsWith("February")) return 2;
            if (monthAndYear.StartsWith("March")) return 3;
            if (monthAndYear.StartsWith("April")) return 4;
            if (monthAndYear.StartsWith("May")) return 5;
            if (monthAndYear.StartsWith("June")) return 6;
            if (monthAndYear.StartsWith("July")) return 7;
            if (monthAndYear.StartsWith("August")) return 8;
            if (monthAndYear.StartsWith("September")) return 9;
            if (monthAndYear.StartsWith("October")) return 10;
            if (monthAndYear.StartsWith("November")) return 11;
            if (monthAndYear.StartsWith("December")) return 12;
            return 0;
        }

        private int _selectedMonthIndex = 0;

        /// <summary>
        /// -1 means no selection, and the month and day commands return early on it.
        /// </summary>
        public int SelectedMonthIndex
        {
            get => _selectedMonthIndex;
            set => SetProperty(ref _selectedMonthIndex, value);
        }

        private int _selectedInstrumentIndex = 0;
        /// <summary>
        /// -1 means no instrument chosen. Set by the constructor in cluster manager mode and
        /// checked by the tab, instrument and refresh logic.
        /// </summary>
        public int SelectedInstrumentIndex
        {
            get => _selectedInstrumentIndex;
            set => SetProperty(ref _selectedInstrumentIndex, value);
        }

        /// <summary>
        /// Works in two steps. First it fetches the history folders only to log a warning when the
        /// result is null; this step has its own handler, so a failure does not stop the second
        /// step. The second step runs through the application dispatcher because _histories is
        /// bound to the view and this method can be called from Task.Run in IsHistoryTabSelected.
        /// </summary>
        private void Execute_LoadHistory()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                UIHelpers.UseWaitCursor(() =>
                {
                    List<HistoryFolder> historyFolders = _historyRepository.GetHistoryFolders();
                    if (historyFolders == null)
                    {
                        _logger.Warn("No history folders found.");
                    }
                });
            }, _logger, "Exception while HistoryRepository gets information on all history folders.");
            
            Application.Current.Dispatcher.Invoke(() =>
            {
                ExceptionHandler.ExecuteAndLogException(() =>
                {
                    UIHelpers.UseWaitCursor(() =>
                    {
                        // Loads the default page, with no date given, into _histories.
                        _historyRepository.LoadPageOfSummaries(_pageSize, _histories);
                        CanLoadPrevHistoryPage = _historyRepository.CanPagePrev;
                        CanLoadNextHistoryPage = _historyRepository.CanPageNext;
                        CanChangeDate = _historyRepository.CanChangeDate;
                        // Runs before the month and day lists are rebuilt, so the picker matching
                        // in DateOfFirstHistory sees the previous lists; the month index is then
                        // reset to 0 below.
                        SynchronizeCalendarDate();

                        if (_histories.Count > 0)
                        {
                            PopulateMonthList();
                            SelectedMonthIndex = 0;
                            PopulateDatesList(_histories[0].MethodRunDetails.StartTime.Month, _histories[0].MethodRunDetails.StartTime.Year);
                        }

                    });
                }, _logger, "Exception while loading first page of history files.");
            });
        }


        #region MonthSelectedCommand
        /// <summary>
        /// Rebuilds the day list for the chosen month without loading a page; the load happens when
        /// the day selection fires DateSelectedCommand.
        /// </summary>
        private void Execute_MonthSelectedCommand()
        {
            if (SelectedMonthIndex == -1) return;
            if (_paging) return;
            
            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                string monthAndYear = _methodRunMonths[SelectedMonthIndex];

                //get the year by pulling out the numbers
                Regex regex = new Regex(@"^[A-Z][a-z]+\s+(\d+)");
                Match match = regex.Match(monthAndYear);

                if (!match.Success) return;

                int year = -1;
                if (!Int32.TryParse(match.Groups[1].Value, out year)) return;

                PopulateDatesList(MonthIndex(monthAndYear), year);
                // Selects the first day of the new list.
                SelectedDateIndex = 0; 

            }, _logger, "SonoLab Error", LogAction.Error);
        }

        public DelegateCommand MonthSelectedCommand { get; }
        #endregion

        private int _selectedDateIndex = 0;
        public int SelectedDateIndex
        {
            get => _selectedDateIndex;
            set => SetProperty(ref _selectedDateIndex, value);
        }

        #region DateSelectedCommand

        /// <summary>
        /// Builds a date from the month label and the day text and pages to it. A parse failure at
        /// any step returns without a message.
        /// </summary>
        private void Execute_DateSelectedCommand()
        {

            if (SelectedMonthIndex == -1 || SelectedDateIndex == -1) return;
            if (_paging) return;

            ExceptionHandler.ExecuteLogAndDisplayException(() =>
            {
                string monthAndYear = _methodRunMonths[SelectedMonthIndex];

                string dateText = _methodRunDates[SelectedDateIndex];

                Int32 day = -1;
                if (!Int32.TryParse(dateText, out day)) return;

                Int32 month = MonthIndex(monthAndYear);

                //get the year by pulling out the numbers
                Regex regex = new Regex(@"^[A-Z][a-z]+\s+(\d+)");
                Match match = regex.Match(monthAndYear);

                if (!match.Success) return;

                int year = -1;
                if (!Int32.TryParse(match.Groups[1].Value, out year)) return;

                DateTime date = new DateTime(year, month, day);
                PageToDate(date);

            }, _logger, "SonoLab Error", LogAction.Error);

        }

        public DelegateCommand DateSelectedCommand { get; }

        #endregion


        #region InstrumentSelectedCommand

        /// <summary>
        /// Points the repository at the chosen instrument's folder, then reloads from the start.
        /// </summary>
        private void Execute_InstrumentSelectedCommand()
        {
            if (SelectedInstrumentIndex == -1) return;
            
            string clusterInstrumentName = _clusterIntrumentNames[_selectedInstrumentIndex];
            _historyRepository.ClusterInstrumentFolder = clusterInstrumentName;

            Execute_LoadHistory();
        }

        public DelegateCommand InstrumentSelectedCommand { get; }

        /// <summary>
        /// Repeats the current instrument selection so its history is loaded again.
        /// </summary>
        private void Execute_RefreshInstrumentCommand()
        {
            if (SelectedInstrumentIndex != -1)
            {
                Execute_InstrumentSelectedCommand();
            }
        }

        public DelegateCommand RefreshInstrumentCommand { get; }
        #endregion


        /// <summary>
        /// Loading is allowed only while the history tab is selected.
        /// </summary>
        private bool CanExecute_LoadHistory()
        {
            return _isHistoryTabSelected;
        }

        public DelegateCommand LoadHistoryCommand { get; }

        public DelegateCommand PrevHistoryPageCommand { get; }

        public DelegateCommand NextHistoryPageCommand { get; }

        public DelegateCommand<string> SelectDateCommand { get; }

        public DelegateCommand<string> SelectInstrumentCommand { get; }

        public DelegateCommand<string> ToggleCalendarCommand { get; }

        #endregion

        #region Public Functions / Properties

        public ReadOnlyObservableCollection<IHistoryData> HistoryList => _readOnlyHistories;

        /// <summary>
        /// Sorts newest first using the nested MethodRunDetails.StartTime path, then refreshes the
        /// view so the new order shows at once.
        /// </summary>
        public void ResortHistoryList()
        {
            ViewSource.SortDescriptions.Add(new SortDescription("MethodRunDetails.StartTime", ListSortDirection.Descending));
            ViewSource.View.Refresh();
        }

        public bool IsHistoryTabSelected
        {
            get => _isHistoryTabSelected;
            // The new value is stored before any early return, so deselecting the tab, or
            // selecting it with no instrument chosen, still records the tab state.
            set
            {
                if (_isHistoryTabSelected == value) return;

                _isHistoryTabSelected = value;

                if (InstrumentConfiguration.ApplicationType.IsClusterManager() && SelectedInstrumentIndex == -1)
                {
                     return;
                }

                // Loads only when the tab is selected and the repository reports its summaries as
                // stale. The load runs on a background task with a progress window, and
                // LoadHistoryFilesDone is published afterwards.
                if (CanExecute_LoadHistory() && _historyRepository.NeedToRefreshSummaries)
                {
                    //Load the last page
                    Task.Run(() =>
                    {
                        HistoryLoadProgressViewModel progressVm = new HistoryLoadProgressViewModel();
                        progressVm.TotalFolders = _historyRepository.NumberOfHistoryFolders;

                        _dialogBoxManager.ShowWindow(progressVm, true); //historyrepository does the closing of the viewmodel

                        Execute_LoadHistory();
                        _eventAggregator.GetEvent<LoadHistoryFilesDone>().Publish();

                    });
                }
            }
        }

        public MethodState LastMethodStateReported
        {
            get => _lastMethodStateReported;
            // Repeated reports of the same state are ignored, so they do not start reloads.
            set
            {
                if (_lastMethodStateReported == value) return;

                _lastMethodStateReported = value;

                MethodIsRunning = _lastMethodStateReported.IsExecuting();

                // While a method runs, the summaries are only marked stale; once it stops, and the
                // tab is selected, the list reloads right away.
                if (_lastMethodStateReported.IsExecuting())
                {
                    //Always mark the summaries as stale when a method is running
                    _historyRepository.NeedToRefreshSummaries = true;
                }
                else if (CanExecute_LoadHistory())
                {
                    Execute_LoadHistory();
                }
            }
        }

        /// <summary>
        /// Write-only trigger: false is ignored, and true forces a stale mark and a reload, but
        /// only while the tab is selected.
        /// </summary>
        public bool HistorySummaryChanged
        {
            set
            {
                if (!value) return;

                if (CanExecute_LoadHistory())
                {
                    UIHelpers.UseWaitCursor(() =>
                    {
                        //So the list view is updated when the user deletes a method run.
                        _historyRepository.NeedToRefreshSummaries = true;
                        Execute_LoadHistory();

                    });
                }
            }
        }

        /// <summary>
        /// The instrument picker is shown only in cluster manager mode, matching the constructor's
        /// instrument setup.
        /// </summary>
        public bool ShowInstrumentSelector => InstrumentConfiguration.ApplicationType.IsClusterManager();

        public bool MethodIsRunning
        {
            get => _methodIsRunning;
            set => SetProperty(ref _methodIsRunning, value);
        }

        public CollectionViewSource ViewSource { get; set; }

        public CollectionViewSource MonthsViewSource { get; set; }

        public CollectionViewSource DatesViewSource { get; set; }

        public CollectionViewSource ClusterInstrumentsSource { get; set; }
       
        #endregion

    }
}
