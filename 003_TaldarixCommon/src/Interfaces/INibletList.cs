/*
 * A sequence of niblets with read-only counts: Count, InstanceCount, and the AFA and process-scan
 * counts.
 */
using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface INibletList : IEnumerable<INiblet>
    {
        #region Properties

        int AFACount { get; }

        int ProcessScanCount { get; }

        int Count { get; }

        int InstanceCount { get; }

        #endregion
    }
}
