/*
 * Formats a byte count as text by dividing by 1024 while the value is at least 1024.
 */
using System;

namespace Taldarix.Common.Helpers
{
    public static class DoubleExtensionMethods
    {
        /// <summary>
        /// 1536 is divided once to 1.5, giving '1.5 KB'; 500 stays in bytes and prints as a whole
        /// number, '500 B'.
        /// </summary>
        public static string FormatBytes(this Double numBytes)
        {
            string[] units = new[] {"B", "KB", "MB", "GB", "TB"};

            int unitIndex;
            double result = numBytes;
            for (unitIndex = 0; unitIndex < units.Length - 1 && numBytes >= 1024; unitIndex++, numBytes /= 1024)
            {
                result = numBytes / 1024;
            }

            if (unitIndex == 0) return string.Format("{0:D} {1}", Convert.ToInt32(result), units[unitIndex]);

            return string.Format("{0:F1} {1}", result, units[unitIndex]);
        }
    }
}
