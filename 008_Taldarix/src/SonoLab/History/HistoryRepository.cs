/*
 * Keeps a list of history folders loaded from a history data service and pages through it, asking
 * the service to fill a caller's collection with each page's summaries. GetHistoryFolders must run
 * first: it loads the list when NeedToRefreshSummaries is set and resets the page start, and the
 * paging methods then read that list directly. _indexOfFirst is the shared cursor. The date-based
 * load positions it, the previous and next methods shift it by one page, and the index-based load
 * reads it and recomputes CanPagePrev, CanPageNext and CanChangeDate. Setting
 * ClusterInstrumentFolder passes the folder to the service and forces a reload on the next
 * GetHistoryFolders call.
 */
using Taldarix.Common;
using Taldarix.Common.History;
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using System.Xml.Serialization;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;

namespace Taldarix.SonoLab.History
{
    public class HistoryRepository : IHistoryDataRepository
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Read-only view over _histories, exposed through HistoryList; it reflects changes made to
        /// the underlying collection.
        /// </summary>
        private readonly ReadOnlyObservableCollection<IHistoryData> _readOnlyHistories;

        private readonly IHistoryDataService _historyDataService;

        private ObservableCollection<IHistoryData> _histories = new ObservableCollection<IHistoryData>();
        /// <summary>
        /// Starts true so that the first GetHistoryFolders call loads the list.
        /// </summary>
        private bool _needToRefreshSummaries = true;

        /// <summary>
        /// These flags stay true until a page load recomputes them from the cursor and the list
        /// size.
        /// </summary>
        public bool CanPagePrev { get; private set; } = true;
        public bool CanPageNext { get; private set; } = true;

        public bool CanChangeDate { get; private set; } = true;

        public HistoryRepository(IHistoryDataService historyDataService)
        {
            _logger.Info("HistoryRepository singleton instantiated.");
            _readOnlyHistories = new ReadOnlyObservableCollection<IHistoryData>(_histories);

            _historyDataService = historyDataService;
        }

        public long NumberOfHistoryFolders
        {
            get { return _historyDataService.NumberOfHistoryFolders; }
        }

        /// <summary>
        /// Cached folder list; it stays null until GetHistoryFolders loads it.
        /// </summary>
        private List<HistoryFolder> _historyFolders;
        private string _clusterInstrumentFolder;

        public string ClusterInstrumentFolder
        {
            get { return _clusterInstrumentFolder; }
            set
            {
                _clusterInstrumentFolder = value;

                // The service gets the new folder before the refresh flag is set, so the next load
                // reads from that folder.
                _historyDataService.SetClusterInstrumentFolder(_clusterInstrumentFolder);

                NeedToRefreshSummaries = true;
            }
        }

        /// <summary>
        /// Index in _historyFolders of the first entry on the current page.
        /// </summary>
        private int _indexOfFirst = 0;

        public List<HistoryFolder> GetHistoryFolders()
        {
            // A cluster manager with no instrument folder chosen gets null, and the cache is left
            // untouched.
            if (InstrumentConfiguration.ApplicationType.IsClusterManager()
                && string.IsNullOrEmpty(ClusterInstrumentFolder))
                return null;

            if (NeedToRefreshSummaries)
            {
                _historyFolders = _historyDataService.LoadSortedHistoryFolders(false);

                // Stays true after a null or empty load, so the next call tries again instead of
                // caching nothing.
                NeedToRefreshSummaries = _historyFolders == null || _historyFolders.Count == 0;

                // The list may have changed, so paging restarts at the first entry.
                _indexOfFirst = 0;
            }

            return _historyFolders;
        }

        public HistoryPageLoadResult LoadPageOfSummaries(DateTime latestDate, int pageSize, ObservableCollection<IHistoryData> histories)
        {
            HistoryPageLoadResult loadResult = HistoryPageLoadResult.Success;
            int firstOnLaterDateIndex = -1;
            int firstOnEarlierDateIndex = -1;
            DateTime firstOnEarlierDateTime = DateTime.MinValue;
            for (int i = 0; i < _historyFolders.Count; i++)
            {
                // The first folder on exactly the requested day wins, and the search stops there;
                // folders after that day are skipped.
                if (_historyFolders[i].Timestamp.Date == latestDate.Date)
                {
                    firstOnLaterDateIndex = i;
                    break;
                }
                else
                {
                    // Find the first on an earlier date (closest one)
                    if (_historyFolders[i].Timestamp.Date < latestDate.Date)
                    {
                        // May be the second one on that date
                        if (_historyFolders[i].Timestamp.Date > firstOnEarlierDateTime)
                        {
                            // The strict comparison keeps the first index of the latest earlier
                            // day. For example, with folders dated the 5th, 3rd, 3rd and 1st and a
                            // request for the 4th, index 1 is chosen, and the result is
                            // ClosestPreviousDateLoaded.
                            firstOnEarlierDateIndex = i;
                            firstOnEarlierDateTime = _historyFolders[i].Timestamp.Date;
                        }
                    }
                }
            }
            // No found later dates, so just find on prev dates.
            if (firstOnLaterDateIndex == -1)
            {
                if (firstOnEarlierDateIndex != -1)
                {
                    _indexOfFirst = firstOnEarlierDateIndex;
                    loadResult = HistoryPageLoadResult.ClosestPreviousDateLoaded;
                }
                else
                {
                    // _indexOfFirst is left as it was, so the page below still loads from the
                    // previous cursor.
                    loadResult = HistoryPageLoadResult.NoHistoriesFoundOnDateOrPrevious;
                }
            }
            else
            {
                _indexOfFirst = firstOnLaterDateIndex;
                loadResult = HistoryPageLoadResult.Success;
            }

            // The page loads whatever the search found; the inner call's result is discarded in
            // favour of the search outcome.
            LoadPageOfSummaries(pageSize, histories);
            return loadResult;
        }

        public HistoryPageLoadResult LoadPageOfSummaries(int pageSize, ObservableCollection<IHistoryData> histories)
        {
            if (_indexOfFirst == -1)
                return HistoryPageLoadResult.NoHistoriesFoundOnDateOrPrevious;

            _historyDataService.LoadPageOfSummaries(_indexOfFirst, pageSize, histories);
            // Example: with 25 folders, a page size of 10 and a cursor of 10, previous and next
            // are both true (20 < 25); with a cursor of 20, next is false (30 ≥ 25).
            CanPagePrev = _historyFolders.Count > 0 && _indexOfFirst > 0;
            CanPageNext = _historyFolders.Count > 0 && _indexOfFirst + pageSize < _historyFolders.Count;
            CanChangeDate = _historyFolders.Count > pageSize;

            // Success depends only on whether the service put any entries into the collection.
            return histories.Count > 0 ? HistoryPageLoadResult.Success : HistoryPageLoadResult.NoHistoriesFoundOnDateOrPrevious;
        }

        public HistoryPageLoadResult LoadPrevPageOfSummaries(int pageSize, ObservableCollection<IHistoryData> histories)
        {
            // Already at the start: nothing is reloaded.
            if (_indexOfFirst == 0)
                return HistoryPageLoadResult.Success;

            // Clamps to the start; a cursor of 4 with a page size of 10 becomes 0.
            if (_indexOfFirst < pageSize)
            {
                _indexOfFirst = 0;
            }
            else
            {
                _indexOfFirst = _indexOfFirst - pageSize;
            }

            LoadPageOfSummaries(pageSize, histories);

            return HistoryPageLoadResult.Success;
        }

        public HistoryPageLoadResult LoadNextPageOfSummaries(int pageSize, ObservableCollection<IHistoryData> histories)
        {

            // Stops when the next page would begin at or past the end; a cursor of 20 with 10 per
            // page and 30 folders stays put.
            if (_indexOfFirst + pageSize >= _historyFolders.Count)
                return HistoryPageLoadResult.Success;

            _indexOfFirst += pageSize;

            LoadPageOfSummaries(pageSize, histories);

            return HistoryPageLoadResult.Success;
        }

        public ReadOnlyObservableCollection<IHistoryData> HistoryList
        {
            get
            {
                return _readOnlyHistories;
            }
        }

        public Boolean NeedToRefreshSummaries
        {
            get { return _needToRefreshSummaries; }
            set { _needToRefreshSummaries = value; }
        }
        public DateTime OldestHistoryFound
        {
            get
            {
                // With no folders loaded, MinValue is returned; otherwise the timestamp of the
                // last entry in the list is returned.
                if (_historyFolders == null || _historyFolders.Count == 0)
                    return DateTime.MinValue;

                return _historyFolders[_historyFolders.Count - 1].Timestamp;
            }
        }
    }
}
