using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface IPositionsManager
    {
        List<HolderPosition> CalcTreatedPositions(string posRestrictions);
        List<HolderPosition> GetSkippedTags();

        /// <summary>
        /// Gets the list of positions that would normally be processed, however, due to user restrictions, there are some skipped
        /// </summary>
        /// <param name="positionsToTreat"></param>
        /// <returns>List of positions that have to be skipped thanks to restrictions passed in by the user</returns>
        List<HolderPosition> GetPositionsSkippedByRestrictions(List<HolderPosition> positionsToTreat);
    }
}
