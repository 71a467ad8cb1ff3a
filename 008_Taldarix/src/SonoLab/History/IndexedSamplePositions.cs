/*
 * Pairs an index with a list of holder positions, where -1 marks a set that has no index assigned
 * yet. The list passed in is kept by reference, so later changes made by the caller show up here.
 */
using System.Collections.Generic;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
    public class IndexedSamplePositions
    {
        public int Index { get; protected set; } = -1;
        public List<HolderPosition> SamplePositions { get; protected set; } = new List<HolderPosition>();

        public IndexedSamplePositions() { }

        public IndexedSamplePositions(int index, List<HolderPosition> positions)
        {
            Index = index;
            SamplePositions = positions;
        }
    }
}
