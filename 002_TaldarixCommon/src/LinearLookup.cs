/*
 * Maps an input value to an output by piecewise-linear interpolation over a table of points sorted
 * by X. When the input falls outside the table, it extrapolates along the first or last segment.
 */
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common.Exceptions;

namespace Taldarix.Common
{
    public class LinearLookup
    {
        private List<LookupDataPoint> _dataPoints;

        public LinearLookup(IEnumerable<LookupDataPoint> dataPoints)
        {
            // Sorting once here lets Lookup walk the segments in order. Fewer than two points
            // leave no segment at all, so that case is rejected up front.
            _dataPoints = dataPoints.OrderBy(dp => dp.X).ToList();
            if (_dataPoints.Count < 2)
                throw new System.ArgumentException($"dataPoints count must be > 1. Count={_dataPoints.Count}", nameof(dataPoints));
        }

        /// <summary>
        /// Given an input value x, lookup and return output value y. Interpolation is used if x is within the range of
        /// the x values; an extrapolation is used if x is not.
        /// </summary>
        public float Lookup(float x)
        {
            var dpCount = _dataPoints.Count;
            for (int index = 1; index < dpCount; index++)
            {
                var startPt = _dataPoints[index - 1];
                var endPt = _dataPoints[index];
                
                // The first segment whose end reaches x is used. Past the last point the final
                // segment is reused, and below the first point the first segment gives a negative
                // ratio.
                if (x <= endPt.X || index == dpCount - 1)
                {
                    // For points (1,2) and (3,6), x=2 gives ratio 0.5 and y=4. x=5 lies past the
                    // end and gives ratio 2 and y=10.
                    var ratio = (x - startPt.X) / (endPt.X - startPt.X);
                    var y = startPt.Y + ratio * (endPt.Y - startPt.Y);
                    return y;
                }
            }
            
            throw new SonoLabInvalidStateException("Should not have gotten here!");
        }
    }
}
