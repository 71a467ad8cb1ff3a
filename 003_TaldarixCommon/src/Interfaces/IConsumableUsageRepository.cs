using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface IConsumableUsageRepository
    {
        void Initialize();

        IEnumerable<ConsumableUsageCount> GetUseageCounts(string consumableId);

        ConsumableUsageCount GetUseageCount(string consumableId, HolderPosition position);

        void IncrementUsageCount(string consumableId, HolderPosition position);
    }
}
