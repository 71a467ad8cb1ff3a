using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A motion coordinate: one target per axis (Taldarix.Common.Coordinate).
    /// </summary>
    public interface ICoordinate : IEnumerable<double>
    {
        double this[int i] { get; set; }

        int Length { get; }

        bool SetValues(string text);

        bool IsNear(object obj, double tolerance = 0.01, bool skipCoverAxis = false);

        string ToString(string format);

        List<double> ToList();

        ICoordinate EnsureLength(int length);

        ICoordinate Copy();
    }
}
