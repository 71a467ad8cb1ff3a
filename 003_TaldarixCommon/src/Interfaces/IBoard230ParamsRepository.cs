using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Stores the acoustic board's parameter values per parameter operation (Taldarix.Common.Database.Board230ParamsRepository).
    /// </summary>
    public interface IBoard230ParamsRepository
    {
        void SaveParameterValues(IEnumerable<Board230ParamValue> paramValues);
    }
}
