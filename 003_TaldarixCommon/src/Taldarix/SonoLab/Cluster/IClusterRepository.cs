using System.Collections.Generic;

namespace Taldarix.SonoLab.Cluster
{
    /// <summary>
    /// The instruments of the cluster and whether cluster mode is on (Taldarix.SonoLab.Cluster.ClusterRepository).
    /// </summary>
    public interface IClusterRepository
    {
        List<ClusterInstrument> ClusterInstruments { get; set; }

        bool ClusterModeOn { get; set; }

        void AddInstrument(ClusterInstrument instrument);

        void DeleteInstrument(string instrumentName);

        void RenameInstrument(string oldInstrumentName, string newInstrumentName);

        ClusterInstrument FindInstrument(string instrumentName);
    }
}
