/*
 * Maps a zero-based axis index to its configured axis name, and tests single bits of an integer.
 */
using System;

namespace Taldarix.Common
{
    public static class IntExtensionMethods
    {
        public static string GetAxisName(this int axisNumber)
        {
            int maxAxisNumber = InstrumentConfiguration.Motion_NumberOfAxes - 1;
            // The allowed range follows Motion_NumberOfAxes, but the switch names only indexes 0
            // to 3. With more than four configured axes, an index of 4 or above passes this check
            // and reaches the NotImplementedException.
            if (axisNumber < 0 || axisNumber > maxAxisNumber)
            {
                throw new ArgumentOutOfRangeException(nameof(axisNumber), $"Value must be between 0 and {maxAxisNumber}. Value = {axisNumber}.");
            }

            switch (axisNumber)
            {
                case 0:
                    return InstrumentConfiguration.Motion_FirstAxisName;
                case 1:
                    return InstrumentConfiguration.Motion_SecondAxisName;
                case 2:
                    return InstrumentConfiguration.Motion_ThirdAxisName;
                case 3:
                    return InstrumentConfiguration.Motion_FourthAxisName;
                default:
                    throw new NotImplementedException($"Case {axisNumber} not implemented.");
            }
        }

        public static bool IsBitSet(this int i, int position)
        {
            // Example: i = 5 (binary 101) with position 2 gives mask 4 and returns true; position
            // 1 gives mask 2 and returns false.
            return (i & (1 << position)) != 0;
        }
    }
}
