/*
 * Writes parameter operation records to a CSV file. CreateParamsCsvFile makes a new file named
 * from the instrument serial number and the local time, then writes the header row. Each
 * WriteNextParameter call reopens that file, appends one line and closes it. CreateParamsCsvFile
 * must run first, because CurrentCsvFile holds the only file path. Both methods pass their work to
 * ExceptionHandler.ExecuteAndLogException together with the logger and a message.
 */
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.IO;


namespace Taldarix.Common.Database
{
    public class ParamOperationCsvWriter
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();

        private const string CSV_FILE_MASK = @"{0}_230Parameters_{1}.csv";
        public const string COLUMN_HEADERS = "Serial#,Session Start,Param GUIx,Param Name,Param Value,DateTime,Context,Note";

        public string CurrentCsvFile { get; private set; }

        public void CreateParamsCsvFile(string path, string instrumentSerialNumber)
        {

            ExceptionHandler.ExecuteAndLogException(() =>
            {
                // An empty or null serial becomes 'Unknown' in the file name.
                string serNumToUse = String.IsNullOrEmpty(instrumentSerialNumber) ? "Unknown" : instrumentSerialNumber;
                CurrentCsvFile = Path.Combine(path, string.Format(CSV_FILE_MASK, serNumToUse, DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss")));

                using (var writer = File.CreateText(CurrentCsvFile))
                {
                    writer.WriteLine(COLUMN_HEADERS);
                }
            }, _logger, $"Exception while creating CSV file {CurrentCsvFile}");
        }


        /// <summary>
        /// Quotes a field for CSV by doubling any inner quotes, so ab"c becomes "ab""c".
        /// </summary>
        string FormatTextColumn(string text)
        {
            string transformedText = text.Replace("\"", "\"\"");
            return("\"" + transformedText + "\"");
        }

        public void WriteNextParameter(IParamOperationsRecord rec)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                using (var writer = File.AppendText(CurrentCsvFile))
                {
                    string sessionStart = rec.SessionStart.ToString("yyyy-MM-dd HH:mm:ss");
                    string opTimestamp = rec.OperationTimestamp.ToString("yyyy-MM-dd HH:mm:ss");
                    // Only values whose category is 'string', plus the note, are quoted. Other
                    // fields, including the parameter name, are written as they are.
                    string paramValue = rec.ParamCategory.ToLower() == "string" ? FormatTextColumn(rec.ParamValue) : rec.ParamValue;
                    string note = FormatTextColumn(rec.Note);
                    writer.WriteLine($"{rec.SerialNumber}," +
                                     $"{sessionStart}," +
                                     $"{rec.ParamGUIx},{rec.ParamName},{paramValue}," +
                                     $"{opTimestamp}," +
                                     $"{rec.Context},{note}");
                }
            }, _logger, $"Exception while writing to CSV file {CurrentCsvFile}");
        }

    }
}
