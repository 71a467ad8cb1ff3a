/*
 * Writes the run's scanned barcodes to a comma-separated file in the method-run history folder
 * when a method first reaches Running. The base class calls OnMethodRunning once per run. This
 * override reads the barcode list from instrument status and formats each row by the plate's
 * barcode scan level. The file name comes from the run start time.
 */
using System.Collections.Generic;
using System.IO;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Events;

namespace Taldarix.SonoLab.History
{
  public class BarcodesFileWriter : BaseFileWriter, IBarcodesFileWriter
  {
    public static string BARCODES_FILE_PREFIX = "Barcodes";
    public static string COLUMN_HEADERS = "Position, Barcode";
    private object _lockObject = new object();

    private static readonly ILogger _logger = LoggerManager.GetLogger();

    public BarcodesFileWriter(IEventAggregator eventAggregator, ICurrentMethodManager currentMethodManager,
      IMethodRunner methodRunner, IInstrumentStatus instrumentStatus, ICurrentUserManager currentUserManager)
      : base(eventAggregator, currentMethodManager, methodRunner, instrumentStatus, currentUserManager)
    {
    }

    protected override void OnMethodRunning()
    {
      ExceptionHandler.ExecuteAndLogException(() =>
      {
        if (_instrumentStatus.ScannedBarcodes != null && _instrumentStatus.ScannedBarcodes.Count > 0)
        {
          WriteFile(_instrumentStatus.ScannedBarcodes);
        }
      }, _logger);
    }

    private void WriteFile(List<ScannedBarcode> scannedBarcodes)
    {
      // create a file
      string filepath = CreateFilePath();
      // The file name depends only on the run start time, so a file already written for the same
      // run is deleted and written again. The lock only serialises writes made through this
      // instance.
      lock (_lockObject)
      {
        if (File.Exists(filepath))
        {
          File.Delete(filepath);
        }

        using (StreamWriter stream = File.CreateText(filepath))
        {
          stream.WriteLine(COLUMN_HEADERS);
          foreach (ScannedBarcode scannedBarcode in scannedBarcodes)
          {
            // At column scan level only the column number is written; otherwise the full position
            // text is written. Plate is the one the base class captured when the method started.
            string positionAsStr = Plate.BarcodeScanLevel == BarcodeScanLevel.Column ? scannedBarcode.Position.GetColumnNumber().ToString() : scannedBarcode.Position.ToString();
            stream.WriteLine(positionAsStr + ", " + scannedBarcode.Barcode);
          }
        }
      }
    }

    private string CreateFilePath()
    {
      string methodRunFolderPath = HistoryFolderManager.CreateMethodRunFolder(_methodRunner, _currentMethodManager.CurrentMethod);
      return Path.Combine(methodRunFolderPath, CreateFilename());
    }

    private string CreateFilename()
    {
      // The name is the prefix, then the run start time as month_day_year-hour-minute-second, then
      // the configured extension. The 24-hour HH keeps afternoon runs apart from morning ones.
      return string.Format("{0}_{1:MM_dd_yyyy-HH-mm-ss}.{2}", BARCODES_FILE_PREFIX, _methodRunner.StartTime, Standards.Instance.BarcodesExtension);
    }
  }
}
