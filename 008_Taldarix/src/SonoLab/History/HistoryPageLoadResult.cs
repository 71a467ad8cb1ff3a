namespace Taldarix.SonoLab.History
{
    /// <summary>
    ///   Used to indicate the status of loading a history page.
    /// </summary>
    public enum HistoryPageLoadResult
    {
        Success = 0,
        NoHistoriesFoundOnDateOrPrevious,
        ClosestPreviousDateLoaded,
    }
}
