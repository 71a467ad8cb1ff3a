using System;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// How often a consumable has been used at one position: a row of the ConsumableUsageCount table.
    /// Position holds the position's name as stored; HolderPosition reads and writes it as the enum,
    /// and a name that is no position reads as UNKNOWN.
    /// </summary>
    public class ConsumableUsageCount
    {
        public string ConsumableId { get; set; }

        public string Position { get; set; }

        public HolderPosition HolderPosition
        {
            get => Enum.TryParse(Position, out HolderPosition position) ? position : HolderPosition.UNKNOWN;
            set => Position = value.ToString();
        }

        public int UsageCount { get; set; }

        public DateTime LastUsage { get; set; }
    }
}
