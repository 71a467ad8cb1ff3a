/*
 * Static helpers that print unsigned integers as padded binary text, turn seconds into whole
 * milliseconds, and convert loosely typed values to float, int or bool with a success flag.
 */
using System;
using System.Text.RegularExpressions;

namespace Taldarix.Common
{
    public static class Conversions
    {
        /// <summary>
        /// Casting to long keeps all 64 bits, because Convert.ToString(long, 2) prints negative
        /// values in two's complement; PadLeft only widens, so a small minBits never truncates
        /// digits.
        /// </summary>
        public static string ConvertToBinaryString(UInt64 value, bool prepend0b = false, string separator = "", int minBits = 64)
        {
            string formatted = Convert.ToString((long)value, 2).PadLeft(minBits, '0');
            if (!string.IsNullOrEmpty(separator))
            {
                // Example: value 5 with minBits 8 and separator " " becomes " 0000 0101 ", which
                // is trimmed to "0000 0101"; Trim removes only whitespace, so a separator such as
                // "_" would stay at both ends.
                formatted = separator + Regex.Replace(formatted, ".{4}", "$0" + separator);  // add a separator after every 4 bits, add a separator before the first 4 bits
            }

            return prepend0b ? "0b" + formatted.Trim() : formatted.Trim();
        }

        public static string ConvertToBinaryString(UInt32 value, bool prepend0b = false, string separator = "", int minBits = 32)
        {
            string formatted = Convert.ToString(value, 2).PadLeft(minBits, '0');
            if (!string.IsNullOrEmpty(separator))
            {
                formatted = separator + Regex.Replace(formatted, ".{4}", "$0" + separator);  // add a separator after every 4 bits, add a separator before the first 4 bits
            }

            return prepend0b ? "0b" + formatted.Trim() : formatted.Trim();
        }

        public static int SecondsToMilliseconds(float seconds)
        {
            return (int)Math.Round(seconds * 1000.0f);
        }

        /// <summary>
        /// Null gives NaN and false, and strings go through float.TryParse; other objects go to
        /// Convert.ToSingle, which throws instead of returning false if it cannot convert them.
        /// </summary>
        public static bool TryToSingle(object obj, out float floatValue)
        {
            if (obj == null)
            {
                floatValue = float.NaN;
                return false;
            }

            if (obj is string)
                return float.TryParse(obj as string, out floatValue);

            floatValue = Convert.ToSingle(obj);
            return true;
        }

        public static bool TryToInt32(object obj, out int intValue)
        {
            if (obj == null)
            {
                intValue = Int32.MinValue;
                return false;
            }

            if (obj is string)
                return Int32.TryParse(obj as string, out intValue);

            // Convert.ToInt32 rounds fractional numbers and throws when a value is out of range,
            // so true here only means that no exception was raised.
            intValue = Convert.ToInt32(obj);
            return true;
        }

        public static bool TryToBool(object obj, out bool boolValue)
        {
            if (obj == null)
            {
                boolValue = false;
                return false;
            }

            if (obj is string)
                return bool.TryParse(obj as string, out boolValue);

            boolValue = Convert.ToBoolean(obj);
            return true;
        }
    }
}
