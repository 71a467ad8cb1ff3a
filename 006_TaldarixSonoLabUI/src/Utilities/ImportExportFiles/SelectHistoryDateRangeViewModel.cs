/*
 * Export-wizard step that lets the user pick a cut-off day from the recorded history and turns it
 * into the set of history folders to export. On first entry it loads history folders and
 * summaries, either from the local instrument or from every cluster instrument. It then lists the
 * distinct "Month Year" entries and, for the chosen month, the distinct days. GetSelectedDate
 * parses the selected month and day strings back into a date, so MonthStr and MonthIndex must stay
 * inverses of each other. ComputeSelectedFolders uses that date to choose the folders.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.FileSystem;
using Taldarix.Common.History;
using Taldarix.Common.UI.Wizard;
using Taldarix.SonoLab.Cluster;
using Taldarix.SonoLab.History;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Diagnostics;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
	public class SelectHistoryDateRangeViewModel : WizardStepViewModelBase
	{
		#region private data
		/// <summary>
		/// A direct cast, so this throws InvalidCastException if the step is hosted by any other
		/// wizard type.
		/// </summary>
		private ExportWizardViewModel ExportWizardVM => (ExportWizardViewModel)_wizardViewModel;
		private static readonly ILogger _logger = LoggerManager.GetLogger();

		private readonly IHistoryDataRepository _historyRepository;
		private readonly IClusterRepository _clusterRepository;
        private ObservableCollection<IHistoryData> _histories = new ObservableCollection<IHistoryData>();
		/// <summary>
		/// Filled by LoadHistoryData and null before that. Month grouping in PopulateMonthList
		/// depends on the order of this list.
		/// </summary>
		private List<HistoryFolder> _historyFolders;
		/// <summary>
		/// Number of summaries requested per LoadPageOfSummaries call; in cluster-manager mode the
		/// request is made once per instrument that has folders.
		/// </summary>
		private int _pageSize = 100;

		private bool _isHistoryLoaded;
		/// <summary>
		/// Month index whose days were last loaded by the month command; -1 makes the next month
		/// selection repopulate the dates.
		/// </summary>
		private int _lastSelectedMonthIndex = -1;
        private int _selectedDateIndex = 0;
        private ObservableCollection<string> _methodRunDates = new ObservableCollection<string>();
		private int _selectedMonthIndex = 0;
		private ObservableCollection<string> _methodRunMonths = new ObservableCollection<string>();


		#endregion /* private data */

		public bool CanMoveBack { get; set; }

        public bool HasHistory => _histories.Count > 0;

		public int SelectedDateIndex
		{
			get => _selectedDateIndex;
			set => SetProperty(ref _selectedDateIndex, value);
		}
		public CollectionViewSource DatesViewSource { get; set; }

		public int SelectedMonthIndex
		{
			get => _selectedMonthIndex;
			set => SetProperty(ref _selectedMonthIndex, value);
		}
		public CollectionViewSource MonthsViewSource { get; set; }

		public DelegateCommand MonthSelectedCommand { get; }
		public DelegateCommand DateSelectedCommand { get; }
		public IEnumerable<IFolder> SelectedFolders { get; private set; }

		public SelectHistoryDateRangeViewModel(
            WizardViewModelBase wizardViewModel,
            IHistoryDataRepository historyRepository,            
            IClusterRepository clusterRepository
            )
			: base(wizardViewModel)
		{
            
            _historyRepository = historyRepository;            
            _clusterRepository = clusterRepository;
            MonthSelectedCommand = new DelegateCommand(Execute_MonthSelectedCommand);
			DateSelectedCommand = new DelegateCommand(Execute_DateSelectedCommand);
            
        }

		/// <summary>
		/// Precondition: history must have been loaded, because _historyFolders is dereferenced
		/// directly. With no month or day selected, the cut-off is DateTime.MinValue, so almost
		/// nothing qualifies.
		/// </summary>
		public void ComputeSelectedFolders()
		{
			// Only the Date part of each timestamp is compared, so a folder stamped late on the
			// selected day is still included. The query is deferred, so GetSelectedDate runs
			// during enumeration and reflects the selection at that moment.
			var selectedHistoryFolders = _historyFolders.Where(historyFolder => historyFolder.Timestamp.Date <= GetSelectedDate());

			// Cluster folders are ordered by parent folder plus name; plain folders are ordered by
			// name, with null treated as empty.
			if (InstrumentConfiguration.ApplicationType.IsClusterManager() || InstrumentConfiguration.IsClusterInstrument)
			{
				SelectedFolders = selectedHistoryFolders
					.Select(historyFolder => new ClusterInstrumentFolder(historyFolder.DirInfo.FullName, false))
					.OrderBy(cif => cif.ParentFolder + cif.Name);
			}
			else
			{
				SelectedFolders = selectedHistoryFolders
					.Select(historyFolder => new Folder(historyFolder.DirInfo.FullName, false))
					.OrderBy(f => f.Name ?? "");
			}
		}

		/// <summary>
		/// Resets the step so that the next Entering reloads history. The view sources wrap the
		/// same collections that the populate methods clear and refill.
		/// </summary>
		public override void Initialize()
		{
			MonthsViewSource = new CollectionViewSource() { Source = _methodRunMonths };
			DatesViewSource = new CollectionViewSource() { Source = _methodRunDates };


			_isHistoryLoaded = false;

			SelectedDateIndex = -1;
			SelectedMonthIndex = -1;
			_lastSelectedMonthIndex = -1;
			CanMoveBack = true;

			base.Initialize();
		}

		public override void Entering(bool forward)
		{
			if (!_isHistoryLoaded)
			{
				_isHistoryLoaded = true;
				LoadHistory();

				// Auto-selects the first day only after a fresh load; later entries keep the
				// user's choice.
				if (_histories.Count > 0 && _methodRunDates.Count > 0)
				{
					SelectedDateIndex = 0;
				}
			}

			Update();
			base.Entering(forward);
		}

		public override void Update() 
		{
			ExportWizardVM.Subtitle = "Select History Date Range";
			ExportWizardVM.CanMoveBack = CanMoveBack;
			// Next requires loaded summaries plus both a month and a day selection.
			ExportWizardVM.CanMoveNext = _histories.Count > 0 
			     && SelectedMonthIndex != -1 
			     && SelectedDateIndex != -1;
			ExportWizardVM.CanFinish = false;
			// HasHistory is computed, so its change has to be raised by hand here.
			RaisePropertyChanged("HasHistory");

			base.Update();
        }

		/// <summary>
		/// Returns DateTime.MinValue when either index is -1 or any parse fails. For example, a
		/// month entry "March" followed by a year and a day entry "7" give month 3 from MonthIndex,
		/// the year from the regex group, and the 7th of that month.
		/// </summary>
		public DateTime GetSelectedDate()
		{
			var selectedDate = DateTime.MinValue;

            if (SelectedMonthIndex == -1 || SelectedDateIndex == -1)
				return selectedDate;

			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				var dateString = _methodRunMonths[SelectedMonthIndex];
				var dayString = _methodRunDates[SelectedDateIndex];
				var isDayValid = int.TryParse(dayString, out var day);
				if (!isDayValid) return;

				var month = MonthIndex(dateString);

				var regEx = new Regex("^[A-Z][a-z]+\\s+(\\d+)");
				var match = regEx.Match(dateString);
				if (!match.Success) return;

				var isYearValid = int.TryParse(match.Groups[1].Value, out var year);
				if (!isYearValid) return;

				// Month 0 from MonthIndex, or a day past the month's end, makes this constructor
				// throw before selectedDate is assigned.
				selectedDate = new DateTime(year, month, day);
			}, _logger);

			return selectedDate;
		}

		/// <summary>
		/// The repository is stateful: ClusterInstrumentFolder must be set before GetHistoryFolders
		/// and LoadPageOfSummaries, because both read from whichever instrument folder is current.
		/// If the application is neither type, nothing is loaded.
		/// </summary>
		private void LoadHistoryData()
		{
			if (InstrumentConfiguration.ApplicationType.IsSonoLab())
            {
                 
                if (InstrumentConfiguration.IsClusterInstrument)
                {
					_historyRepository.ClusterInstrumentFolder = InstrumentConfiguration.ClusterInstrumentName;
				}

				_historyFolders = _historyRepository.GetHistoryFolders();
				if (_historyFolders == null)
				{
					_logger.Warn($"No history folders found.");
					return;
				}

				// Summaries are appended to _histories, whose count controls whether the month and
				// day lists are built at all.
				_historyRepository.LoadPageOfSummaries(_pageSize, _histories);
			}
			else if (InstrumentConfiguration.ApplicationType.IsClusterManager())
			{
				// Folders from all instruments are merged, then sorted newest first after the
				// loop. This keeps each month contiguous for PopulateMonthList and puts the newest
				// month at index 0.
				_historyFolders = new List<HistoryFolder>();
				_histories.Clear();
				foreach (var instrument in _clusterRepository.ClusterInstruments)
				{
					_historyRepository.ClusterInstrumentFolder = instrument.Name;
					var historyFolders = _historyRepository.GetHistoryFolders();

					// Instruments without history folders are skipped entirely, so they contribute
					// no summaries.
					if (historyFolders.Count > 0)
					{
						_historyFolders.AddRange(historyFolders);

						var tmphistories = new ObservableCollection<IHistoryData>();
						_historyRepository.LoadPageOfSummaries(_pageSize, tmphistories);

						_histories.AddRange(tmphistories);
					}
				}

				if (_historyFolders.Count == 0)
				{
					_logger.Warn($"No history folders found.");
				}

				// sort _historyFolders, newest first
				_historyFolders.Sort((x, y) => -x.Timestamp.CompareTo(y.Timestamp));
			}
		}

		private void LoadHistory()
		{
			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				Stopwatch timer = Stopwatch.StartNew();
				UIHelpers.UseWaitCursor(() =>
				{
					LoadHistoryData();
					if (_histories.Count > 0)
					{
						UIHelpers.Invoke(() =>
						{
							PopulateMonthList();
							SelectedMonthIndex = 0;
							// Month entry 0 comes from _historyFolders[0], so this fills in the
							// days of the month that was just selected.
							PopulateDatesList(_historyFolders[0].Timestamp.Month, _historyFolders[0].Timestamp.Year);
						});
					}
				});
				Trace.WriteLine($"LoadHistory elapsed time: {timer.Elapsed}");
			}, _logger, "Exception while loading first page of history files.");
		}

		/// <summary>
		/// Adds a "Month Year" entry each time the month or year changes from the previous folder.
		/// Only consecutive repeats collapse, so the list is distinct only when folders are grouped
		/// by month. For folders from May, May and April, the result is "May &lt;year&gt;" followed
		/// by "April &lt;year&gt;".
		/// </summary>
		private void PopulateMonthList()
		{
			_methodRunMonths.Clear();

			if (_historyFolders == null || _historyFolders.Count == 0) return;

			var loadedYear = _historyFolders[0].Timestamp.Year;
            var loadedMonth = _historyFolders[0].Timestamp.Month;
           
			_methodRunMonths.Add($"{MonthStr(loadedMonth)} {loadedYear}");

			foreach (var history in _historyFolders)
			{
				if ((loadedMonth == history.Timestamp.Month) &&
					(loadedYear == history.Timestamp.Year))
				{
					continue;
				}

				loadedYear = history.Timestamp.Year;
				loadedMonth = history.Timestamp.Month;
				_methodRunMonths.Add($"{MonthStr(loadedMonth)} {loadedYear}");
			}
		}
	
        /// <summary>
        /// Collects the distinct days of the given month in folder order, for example folders on
        /// days 20, 20 and 3 yield "20" and "3". The strings are parsed back with int.TryParse in
        /// GetSelectedDate.
        /// </summary>
        private void PopulateDatesList(int whichMonth, int whichYear)
		{
			_methodRunDates.Clear();

			var historyFolders = _historyFolders;
			if (historyFolders == null || historyFolders.Count == 0) return;

			List<int> daysOfMonth = new List<int>();
			for (int i = 0; i < historyFolders.Count; i++)
			{ 
				var history = historyFolders[i];
				if ((whichMonth != history.Timestamp.Month) ||
					(whichYear != history.Timestamp.Year))
				{
					continue;
				}
				if (!daysOfMonth.Contains(history.Timestamp.Day))
				{
					daysOfMonth.Add(history.Timestamp.Day);
				}
			}

            foreach (var day in daysOfMonth)
			{
				_methodRunDates.Add(day.ToString());
			}
		}

		private void Execute_MonthSelectedCommand()
		{
			// Reselecting the current month is ignored so that the chosen day is not reset to the
			// first entry.
			if (SelectedMonthIndex == -1 || SelectedMonthIndex == _lastSelectedMonthIndex)
				return;

			ExceptionHandler.ExecuteLogAndDisplayException(() =>
			{
				var dateString = _methodRunMonths[SelectedMonthIndex];
                // English version regex
                var regEx = new Regex("^[A-Z][a-z]+\\s+(\\d+)");
				var match = regEx.Match(dateString);
				if (!match.Success) return;

				var isValid = int.TryParse(match.Groups[1].Value, out var value);
				if (!isValid) return;

				// The last-month marker advances only after the year parses, so a failed parse
				// allows a retry.
				_lastSelectedMonthIndex = SelectedMonthIndex;
                PopulateDatesList(MonthIndex(dateString), value);
				SelectedDateIndex = 0; // "auto-select" first date in the month
			}, _logger);
		}

		private void Execute_DateSelectedCommand()
		{

		}

		#region helper functions

		/// <summary>
		/// Produces the English names that MonthIndex and the month regex expect; out-of-range
		/// input gives "???", which neither of them can parse.
		/// </summary>
		private string MonthStr(int month)
		{
			switch (month)
			{
				case 1: return "January";
				case 2: return "February";
				case 3: return "March";
				case 4: return "April";
				case 5: return "May";
				case 6: return "June";
				case 7: return "July";
				case 8: return "August";
				case 9: return "September";
				case 10: return "October";
				case 11: return "November";
				case 12: return "December";
				default: return "???";
			}
		}
		/// <summary>
		/// Matches by prefix and returns 0 for unrecognised text, which later makes the DateTime
		/// constructor throw.
		/// </summary>
		private int MonthIndex(string monthAndYear)
		{
			if (monthAndYear.StartsWith("January")) return 1;
			else if (monthAndYear.StartsWith("February")) return 2;
			else if (monthAndYear.StartsWith("March")) return 3;
			else if (monthAndYear.StartsWith("April")) return 4;
			else if (monthAndYear.StartsWith("May")) return 5;
			else if (monthAndYear.StartsWith("June")) return 6;
			else if (monthAndYear.StartsWith("July")) return 7;
			else if (monthAndYear.StartsWith("August")) return 8;
			else if (monthAndYear.StartsWith("September")) return 9;
			else if (monthAndYear.StartsWith("October")) return 10;
			else if (monthAndYear.StartsWith("November")) return 11;
			else if (monthAndYear.StartsWith("December")) return 12;
			else return 0;
		}

		#endregion /* helper functions */
	}
}
