using System.Collections.Generic;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.History
{
    /// <summary>
    /// The samples selected in the history view, and whether the selected step holds a scan.
    /// </summary>
    public class HistorySelection
    {
        public HistorySelection(bool containsScan, List<HolderPosition> samples)
        {
            ContainsScan = containsScan;
            Samples = samples;
        }

        public bool ContainsScan { get; }

        public List<HolderPosition> Samples { get; }
    }
}
