using System;
using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    public interface IStep
    {
        Guid ID { get; set; }
        bool VisitSteps(Func<IStep, bool> func);
        bool HasChild(IStep possibleChildStep);

        /// <summary>
        /// Get all the Positions in the Method(s) Plate File corresponding to this Step's PositionAlias.
        /// </summary>
        IEnumerable<HolderPosition> GetPositions();
    }
}
