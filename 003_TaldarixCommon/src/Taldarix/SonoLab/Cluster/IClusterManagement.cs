using System.Collections.Generic;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.Cluster
{
    /// <summary>
    /// Adds, finds, repairs and starts the instruments of the cluster (Taldarix.SonoLab.Cluster.ClusterManagement).
    /// </summary>
    public interface IClusterManagement
    {
        void ChangeBoardIP(ChangeBoardIPType boardToChange, string newBoardIP);

        void AddInstrument(string instrumentName, InstrumentType instrumentType);

        void AddDiscoveredInstrument(ClusterInstrument clusterInstrument);

        void RemoveInstrument(string instrumentName);

        void RevertInstrument(ClusterInstrument clusterInstrument);

        void RenameInstrument(string oldInstrumentName, string newInstrumentName);

        void IdentifyInstrument(string acousticIP);

        void CancelFindInstruments();

        List<ClusterInstrument> FindClusterInstruments();

        void NotifyHandheldCaptureChange(bool isCaptured);

        void NotifyClusterScheduleChange();

        void EnsureFoldersAndConfigsExist();

        bool IsInstrumentConnected(string instrumentName);

        void RunSonoLab(string instrumentName, bool ManFieldMode = false);

        bool IsSonoLabRunning { get; }
    }
}
