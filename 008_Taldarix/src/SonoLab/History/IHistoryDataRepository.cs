using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
    /// <summary>
    /// Pages through the history summaries, newest first.
    /// </summary>
    public interface IHistoryDataRepository
    {
        bool CanPagePrev { get; }
        bool CanPageNext { get; }
        bool CanChangeDate { get; }
        long NumberOfHistoryFolders { get; }
        string ClusterInstrumentFolder { get; set; }
        bool NeedToRefreshSummaries { get; set; }
        DateTime OldestHistoryFound { get; }
        List<HistoryFolder> GetHistoryFolders();
        HistoryPageLoadResult LoadPageOfSummaries(DateTime latestDate, int pageSize, ObservableCollection<IHistoryData> histories);
        HistoryPageLoadResult LoadPageOfSummaries(int pageSize, ObservableCollection<IHistoryData> histories);
        HistoryPageLoadResult LoadPrevPageOfSummaries(int pageSize, ObservableCollection<IHistoryData> histories);
        HistoryPageLoadResult LoadNextPageOfSummaries(int pageSize, ObservableCollection<IHistoryData> histories);
    }
}
