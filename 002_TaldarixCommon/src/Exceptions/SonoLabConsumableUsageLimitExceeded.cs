using System;
using System.Collections.Generic;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// A consumable has reached its usage limit at one or more positions.
    /// </summary>
    [Serializable]
    public class SonoLabConsumableUsageLimitExceeded : SonoLabException
    {
        public SonoLabConsumableUsageLimitExceeded(List<HolderPosition> exceededPositions)
            : base("Consumable usage limit exceeded at position(s): " + string.Join(", ", exceededPositions))
        {
            ExceededPositions = exceededPositions;
        }

        public List<HolderPosition> ExceededPositions { get; }
    }
}
