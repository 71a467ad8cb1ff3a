/*
 * Adds population variance and standard deviation for float sequences, computed in one pass with a
 * running mean.
 */
using System;
using System.Collections.Generic;

namespace Taldarix.Common
{
    public static class StatisticsExtensionsMethods
    {
        // From Wiki - Computing shifted data ~n
        //     http://en.wikipedia.org/wiki/Algorithms_for_calculating_variance
        public static float Variance(this IEnumerable<float> source)
        {
            int num = 0;
            float A = 0;
            float Q = 0;
            float M = 0;

            foreach (float x in source)
            {
                num++;

                A = x - M;
                M = M + A / num;
                // For example, inputs 2 then 4 give M=2, Q=0, then A=2, M=3, Q=2, so the variance
                // is 2/2=1.
                Q = Q + A * (x - M);
            }

            // Divides by the count, not the count minus one; an empty sequence gives 0.
            return num == 0 ? 0 : Q / num;
        }

        public static float StandardDeviation(this IEnumerable<float> source)
        {
            return (float)Math.Sqrt(source.Variance());
        }
    }
}
