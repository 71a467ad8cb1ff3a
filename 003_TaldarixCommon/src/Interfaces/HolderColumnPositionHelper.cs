using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.Common.Interfaces
{
    public static class HolderColumnPositionHelper
    {
        /// <summary>
        /// The column positions A1 to A{numberOfColumns}.
        /// </summary>
        public static IEnumerable<HolderColumnPosition> GetAllHolderColumnPositions(int numberOfColumns)
        {
            return Enumerable.Range(1, numberOfColumns)
                .Select(columnNumber => (HolderColumnPosition)Enum.Parse(typeof(HolderColumnPosition), string.Format("A{0}", columnNumber)));
        }
    }
}
