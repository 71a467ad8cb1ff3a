using System;
using System.IO;
using System.Linq;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.MethodManager;

namespace Taldarix.SonoLab.History
{
    /// <summary>
    /// Writes the treatments (LIMS) file of a method run: one row per completed treatment or scan, and a last row
    /// with the method's end state; at the method's end a copy goes to User_LIMSFileCopyPath when that folder exists.
    /// HistoryDataService reads the file back (LoadTreatmentData).
    /// </summary>
    public class LimsFileWriter : BaseFileWriter, ILimsFileWriter
    {
        public const string METHOD_RUN_TREATMENTS_FILE_PREFIX = "Treatments";
        public const string METHOD_RUN_TREATMENTS_COLUMN_HEADERS =
            "Start Time,End Time,User ID,Sample ID,Consumable Barcode,Plate Location,Protocol Name,Plate / Rack Description,Plate Holder/Rack Cat#," +
            "Consumable Description,Consumable Part Number,Consumable Lot #,RFID Serial Number,RFID Lot Number,Duty Factor,PIP,Cycles per burst," +
            "Duration,Speed,Start Water Temp,End Water Temp,Start Water Level,End Water Level,Status,Message";

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private string _filePath;
        private DateTime _afaStartTime;
        private float _afaStartTemp, _afaStartLevel, _methodStartTemp, _methodStartLevel;

        public LimsFileWriter(IEventAggregator eventAggregator, ICurrentMethodManager currentMethodManager, IMethodRunner methodRunner,
            IInstrumentStatus instrumentStatus, ICurrentUserManager currentUserManager)
            : base(eventAggregator, currentMethodManager, methodRunner, instrumentStatus, currentUserManager)
        {
        }

        protected override void OnMethodStarting()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                string folder = HistoryFolderManager.CreateMethodRunFolder(_methodRunner, Method);
                _filePath = Path.Combine(folder, $"{METHOD_RUN_TREATMENTS_FILE_PREFIX}_{MethodStartTime:MM_dd_yyyy-HH-mm-ss}.{Standards.Instance.HistoryTreatmentsExtension}");
                File.WriteAllText(_filePath, METHOD_RUN_TREATMENTS_COLUMN_HEADERS + Environment.NewLine);
                _methodStartTemp = _instrumentStatus.CurrentWaterTemp;
                _methodStartLevel = _instrumentStatus.CurrentWaterLevel;
            }, _logger);
        }

        protected override void OnNibletBegin(INiblet niblet)
        {
            if (niblet is AFANiblet)
            {
                _afaStartTime = DateTime.Now;
                _afaStartTemp = _instrumentStatus.CurrentWaterTemp;
                _afaStartLevel = _instrumentStatus.CurrentWaterLevel;
            }
        }

        protected override void OnNibletEnd(INiblet niblet)
        {
            if (!(niblet is AFANiblet afa) || _filePath == null)
                return;

            ExceptionHandler.ExecuteAndLogException(() =>
            {
                var scan = afa as ScanNiblet;
                string location = scan != null ? CalculateScanPlateLocationText(scan) : CalculateTreatmentPlateLocationText();
                WriteRow(_afaStartTime, DateTime.Now, location, afa.DF.ToString(), afa.PIP.ToString(), afa.CPB.ToString(),
                    (afa as TreatmentNiblet)?.Duration.ToString() ?? "0", scan?.Speed.ToString() ?? "0",
                    _afaStartTemp, _afaStartLevel, scan != null ? "Scan Completed" : "Treatment Completed", string.Empty);
            }, _logger);
        }

        protected override void OnMethodEnd(MethodState methodState)
        {
            if (_filePath == null)
                return;

            ExceptionHandler.ExecuteAndLogException(() =>
            {
                WriteRow(MethodStartTime, MethodEndTime, string.Empty, "0", "0", "0", "0", "0",
                    _methodStartTemp, _methodStartLevel, "Method " + methodState.ToDescription(), _methodRunner.MethodErrorMessage);

                string copyPath = InstrumentConfiguration.User_LIMSFileCopyPath;
                if (!string.IsNullOrWhiteSpace(copyPath) && Directory.Exists(copyPath))
                {
                    File.Copy(_filePath, Path.Combine(copyPath, Method.Name + "_" + Path.GetFileName(_filePath)), true);
                }
                _filePath = null;
            }, _logger);
        }

        private void WriteRow(DateTime start, DateTime end, string location, string dutyFactor, string pip, string cpb, string duration, string speed,
            float startTemp, float startLevel, string status, string message)
        {
            string barcode = _instrumentStatus.ScannedBarcodes?.FirstOrDefault(b => b.Position == LatestMotionPosition)?.Barcode;
            string[] values =
            {
                start.ToString("o"), end.ToString("o"), _currentUserManager.CurrentUsername, string.Empty, barcode, location, Method.Name,
                Plate?.HolderName, (Plate?.HolderPartNumber ?? 0).ToString(), Plate?.ConsumableName, (Plate?.ConsumablePartNumber ?? 0).ToString(),
                _methodRunner.RFIDLotNumber, _methodRunner.RFIDSerialNumber, _methodRunner.RFIDLotNumber, dutyFactor, pip, cpb, duration, speed,
                startTemp.ToString("F2"), _instrumentStatus.CurrentWaterTemp.ToString("F2"),
                startLevel.ToString("F2"), _instrumentStatus.CurrentWaterLevel.ToString("F2"), status, message
            };
            lock (Lock)
            {
                File.AppendAllText(_filePath, string.Join(",", values.Select(v => (v ?? string.Empty).Replace(',', ';'))) + Environment.NewLine);
            }
        }
    }
}
