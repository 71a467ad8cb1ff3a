using System.Collections.Generic;
using System.Collections.ObjectModel;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
    /// <summary>
    /// Reads history data (method run folders) from disk.
    /// </summary>
    public interface IHistoryDataService
    {
        long NumberOfHistoryFolders { get; }
        HistoryFolderDiskUsage HistoryFolderInfo { get; }
        void SetClusterInstrumentFolder(string clusterInstrumentFolder);
        List<HistoryFolder> LoadSortedHistoryFolders(bool loadAllHistoryFolders);
        bool LoadPageOfSummaries(int indexOfFirst, int pageSize, ObservableCollection<IHistoryData> histories);
        bool LoadSummaryData(string pathToHistory, ref MethodRunSummary methodRunSummary, ref string summaryFileName);
        LoadMeasurementsResult LoadMeasurementData(string pathToHistory, ObservableCollection<IMeasurementInfo> allMeasurements, ref string measurementFileName);
        bool LoadTreatmentData(string pathToHistory, ObservableCollection<ITreatmentReading> treatmentReadings, ref string treatmentFileName);
    }
}
