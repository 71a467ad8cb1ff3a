/*
 * Reads typed values out of one parsed CSV row by looking up each wanted column in the header row.
 * Every Get method finds the column index through IndexOfColumn, then reads or parses the value at
 * that same index in the row. When the column is missing or the text does not parse, it returns
 * the supplied default. The shared ref flag is only ever cleared, never set, so a caller sets it
 * to true, reads all columns of a row, then checks it once to learn whether any column was missing
 * or unparseable.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
    public class CsvFileHelper
    {
        #region Private Definitions

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        #endregion

        #region Csv header helper methods

        /// <summary>
        /// values is indexed by header position, so a row shorter than the header row throws
        /// IndexOutOfRangeException instead of returning the default. Example: headers "Id, Count"
        /// and values "7","x", asked for Count, give idx 1; TryParse fails, valid becomes false and
        /// defaultVal is returned.
        /// </summary>
        public static int GetIntColumnValue(String headerSought, String[] colHeaders, String[] values, ref bool valid, int defaultVal = 0)
        {
            int idx = IndexOfColumn(headerSought, colHeaders, ref valid);
            if (idx == -1)
                return defaultVal;

            int value;
            bool parsed = int.TryParse(values[idx], out value);
            valid = valid && parsed;
            if (parsed)
                return value;

            return defaultVal;
        }

        public static float GetFloatColumnValue(String headerSought, String[] colHeaders, String[] values, ref bool valid, float defaultVal = 0.0f)
        {
            int idx = IndexOfColumn(headerSought, colHeaders, ref valid);
            if (idx == -1) 
                return defaultVal;

            float value;
            // float.TryParse uses the current culture, so a file written with a different decimal
            // separator can fail to parse and clear valid.
            bool parsed = float.TryParse(values[idx], out value);
            valid = valid && parsed;
            if (parsed) 
                return value; 

            return defaultVal;
        }

        public static TimeSpan GetTimeSpanColumnValue(String headerSought, String[] colHeaders, String[] values, ref bool valid, TimeSpan defaultVal)
        {
            int idx = IndexOfColumn(headerSought, colHeaders, ref valid);
            if (idx == -1)
                return defaultVal;

            TimeSpan value;
            bool parsed = TimeSpan.TryParse(values[idx], out value);
            valid = valid && parsed;
            if (parsed)
                return value;

            return defaultVal;
        }

        public static DateTime GetDateTimeColumnValue(String headerSought, String[] colHeaders, String[] values, ref bool valid, DateTime defaultVal)
        {
            int idx = IndexOfColumn(headerSought, colHeaders, ref valid);
            if (idx == -1)
                return defaultVal;

            DateTime value;
            bool parsed = DateTime.TryParse(values[idx], out value);
            valid = valid && parsed;
            if (parsed)
                return value;

            return defaultVal;
        }
        
        public static string GetStringColumnValue(String headerSought, String[] colHeaders, String[] values, ref bool valid, string defaultVal)
        {
            int idx = IndexOfColumn(headerSought, colHeaders, ref valid);
            if (idx == -1)
                return defaultVal;

            // The text is returned as found, untrimmed and unparsed, so valid changes only when
            // the column is missing.
            return values[idx];
        }

        public static Guid GetGuidColumnValue(String headerSought, String[] colHeaders, String[] values, ref bool valid, Guid defaultVal)
        {
            int idx = IndexOfColumn(headerSought, colHeaders, ref valid);
            if (idx == -1)
                return defaultVal;

            Guid value;
            bool parsed = Guid.TryParse(values[idx], out value);
            valid = valid && parsed;
            if (parsed)
                return value;

            return defaultVal;
        }

        private static int IndexOfColumn(String headingSought, String[] colHeaders, ref bool valid)
        {
            for (int idx = 0; idx < colHeaders.Length; idx++)
            {
                // Only the header cell is trimmed, so a sought name with surrounding spaces never
                // matches; the comparison is case-sensitive and the first matching column wins.
                String header = colHeaders[idx].Trim();

                if (String.Compare(headingSought, header) == 0)
                    return idx;
            }

            _logger.Error(headingSought + " missing from CSV header.");
            valid = false;
            return -1;
        }

        #endregion
    }
}
