/*
 * Clamps comparable values into a range and rounds floats to a number of significant digits.
 */
using System;

namespace Taldarix.Common
{
    public static class NumberHelpers
    {
        public static T CoerceToRange<T>(T input, T min, T max, bool ignoreOutOfRange = true) where T : IComparable
        {
            // ignoreOutOfRange only governs inverted bounds: with min > max the input comes back
            // unchanged or an exception is thrown. Example of a normal clamp: CoerceToRange(15, 0,
            // 10) gives 10.
            if (min.CompareTo(max) > 0)
            {
                if (ignoreOutOfRange)
                {
                    return input;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(min), $"{min} is greater than {max}");
                }
            }
            var output = input;
            if (input.CompareTo(min) < 0)
            {
                output = min;
            }
            else if (input.CompareTo(max) > 0)
            {
                output = max;
            }
            return output;
        }
        public static float RoundToSignificantDigits(float value, int significantDigits)
        {
            if (value == 0)
            {
                return 0;
            }
            // Example: 1234.5 with 2 digits gives scale 10^4, 0.12345 rounds to 0.12, and the
            // result is 1200. Math.Round accepts at most 15 digits, hence the cap, and by default
            // it rounds midpoints to even.
            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs((double)value))) + 1);
            double roundedValue = scale * Math.Round(value / scale, Math.Min(significantDigits, 15));
            return Convert.ToSingle(roundedValue);
        }
    }
}
