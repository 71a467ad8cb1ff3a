/*
 * Writes RFID tag scans to a comma-separated file in the method-run history folder, and the scan
 * source decides when. While the handheld reader is in use, the file is written once, when the
 * method first reaches Running. Otherwise every change to the scanned tags rewrites the file,
 * taking the plate from the current method, since no run may have set it. Both paths read the tags
 * from instrument status and format positions by the plate's RFID scan level.
 */
using System.Collections.Generic;
using System.IO;
using Prism.Events;
using Taldarix.Common;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.History
{
  public class RFIDScansFileWriter : BaseFileWriter, IRFIDScansFileWriter
  {
    public static string RFID_FILE_PREFIX = "RFID";
    public static string COLUMN_HEADERS = "Position, Serial Number, Lot Number, Build Date";
    private IHandheldRFIDManager _handheldRFIDManager;
    private object _lockObject = new object();
    private static readonly ILogger _logger = LoggerManager.GetLogger();

    public RFIDScansFileWriter(IEventAggregator eventAggregator, ICurrentMethodManager currentMethodManager,
      IMethodRunner methodRunner, IInstrumentStatus instrumentStatus, ICurrentUserManager currentUserManager, IHandheldRFIDManager handheldRFIDManager)
      : base(eventAggregator, currentMethodManager, methodRunner, instrumentStatus, currentUserManager)
    {
      _handheldRFIDManager = handheldRFIDManager;
    }

    private void OnScannedTagsChanged(List<IScannedTag> scannedTags)
    {
      ExceptionHandler.ExecuteAndLogException(() =>
      {
        // The plate is refreshed from the current method's holder on each change. With no method
        // or no holder the result is null and nothing is written.
        if (!_handheldRFIDManager.UsingHandheld) // Don't record handheld RFID scans except through MethodRunning below.
        {
          Plate = (Plate)_currentMethodManager?.CurrentMethod?.Holder;
          if (Plate == null) return;
          WriteRFIDTagFile();
        }
      }, _logger);
    }

    protected override void OnMethodRunning()
    {
      ExceptionHandler.ExecuteAndLogException(() =>
      {
        if (_handheldRFIDManager.UsingHandheld )
        {
          WriteRFIDTagFile();
        }
      }, _logger);
    }
    
    /// <summary>
    /// Adds the scanned-tags subscription on top of the base events; Disable removes both in the
    /// same way.
    /// </summary>
    public override void Enable()
    {
      base.Enable();
      _eventAggregator.GetEvent<StatusScannedTagsChanged>().Subscribe(OnScannedTagsChanged);
    }

    public override void Disable()
    {
      base.Disable();
      _eventAggregator.GetEvent<StatusScannedTagsChanged>().Unsubscribe(OnScannedTagsChanged);
    }

    private void WriteRFIDTagFile()
    {
      ExceptionHandler.ExecuteAndLogException(() =>
      {
        if (_instrumentStatus.ScannedTags != null && _instrumentStatus.ScannedTags.Count > 0)
        {
          WriteFile(_instrumentStatus.ScannedTags);
        }
      }, _logger);
    }

    private void WriteFile(List<IScannedTag> scannedTags)
    {
      // Also guards the handheld path, where Plate comes from the base class at method start.
      if (Plate == null) return;

      string filepath = CreateFilePath();
      // The same start time gives the same file name, so a later set of scans replaces the earlier
      // file.
      lock (_lockObject)
      {
        if (File.Exists(filepath))
        {
          File.Delete(filepath);
        }

        using (StreamWriter stream = File.CreateText(filepath))
        {
          stream.WriteLine(COLUMN_HEADERS);
          foreach (IScannedTag scannedTag in scannedTags)
          {
            string positionAsStr = Plate.RFIDScanLevel == RFIDScanLevel.Column ? scannedTag.Position.GetColumnNumber().ToString() : scannedTag.Position.ToString();
            // Entries without a tag are skipped, so their positions are left out of the file
            // rather than written blank.
            if (scannedTag.Tag != null)
            {
              stream.WriteLine(string.Format("{0}, {1}, {2}, {3}", positionAsStr, scannedTag.Tag.SerialNumber, scannedTag.Tag.LotNumber, scannedTag.Tag.BuildDate));
            }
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
      // The name is the prefix, then the run start time, then the configured RFID extension, in
      // the same pattern as the barcode file.
      return string.Format("{0}_{1:MM_dd_yyyy-HH-mm-ss}.{2}", RFID_FILE_PREFIX, _methodRunner.StartTime, Standards.Instance.RFIDScansExtension);
    }
  }
}
