using System.IO;
using System;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;

namespace Taldarix.Common.ParamsDatabase
{
    public class ParamInfoCsvWriter
    {
        private const string CSV_FILE_MASK = "{0}_230ParameterInfo.csv";
        public const string COLUMN_HEADERS = "Parameter#,Collect at Start?,Collect for Method?";

        private string _currCsvFile;
        private readonly ILogger _logger = LoggerManager.GetLogger();


        public ParamInfoCsvWriter(string path, string instrumentSerialNumber)
        {
            CreateCsvFile(path, instrumentSerialNumber);
        }

        #region file action methods
        

        private void CreateCsvFile(string path, string instrumentSerialNumber)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                _currCsvFile = Path.Combine(path, string.Format(CSV_FILE_MASK, instrumentSerialNumber));
                if (File.Exists(_currCsvFile))
                {
                    File.Delete(_currCsvFile);
                }

                using (StreamWriter sw = File.CreateText(_currCsvFile))
                {
                    sw.WriteLine(COLUMN_HEADERS);
                }
            }, _logger, "Exception while creating CSV file " + _currCsvFile, LogAction.Warn);
        }

        public void WriteNextParameter(int guix, bool collectAtStart, bool collectForMethods, string paramName)
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                using (StreamWriter sw = File.AppendText(_currCsvFile))
                {
                    string atStart = collectAtStart ? paramName : "-";
                    string forMethods = collectForMethods ? paramName : "-";
                    sw.WriteLine(guix + ", " + atStart + ", " + forMethods);
                }
            }, _logger, "Exception while writing to CSV file " + _currCsvFile, LogAction.Warn);
        }
        #endregion

        #region properties
        public string CurrentCsvFile
        {
            get => _currCsvFile;
        }
        #endregion

    }
}
