/*
 * Holds the logic shared by RFID communication classes, which supply the connection test and the
 * controller reset. CheckForValidControllerInfo makes sure the controller reports a valid serial
 * number, rereading it and then resetting the controller if needed, and throws if the number stays
 * invalid. ReadTagIDAndData combines the tag ID and the tag data into one IRFIDTag.
 * HandleScanTagExceptions turns an RFID exception into a ScanOutcome and records a matching system
 * failure.
 */
namespace Taldarix.RFIDManager
{
  using System;
  using System.Threading.Tasks;
  using Common;
  using Common.Exceptions;
  using Common.Interfaces;
  using Prism.Events;

  public abstract class RFIDCommBase
  {
    protected readonly ILogger _logger = LoggerManager.GetLogger();

    protected readonly IEventAggregator _eventAggregator;
    protected readonly IInstrumentStatus _instrumentStatus;
    protected readonly ISystemFailuresInfo _systemFailuresInfo;

    private const int TAG_ID_LENGTH = 8;

    public RFIDCommBase(IEventAggregator eventAggregator, IInstrumentStatus instrumentStatus, ISystemFailuresInfo systemFailuresInfo)
    {
      _eventAggregator = eventAggregator;
      _instrumentStatus = instrumentStatus;
      _systemFailuresInfo = systemFailuresInfo;
    }

    protected abstract Task TestConnection(string caller);

    /// <summary>
    /// The check has two stages. First the controller info is reread, with all-zero serial-number
    /// errors ignored. If the serial number is still invalid, the controller is reset and read once
    /// more. Only after both attempts fail does the method throw AllZerosSerialNumber.
    /// </summary>
    protected void CheckForValidControllerInfo(AbxProtocolBase abxProtocol)
    {
      // controller info is read when RFID scanner is opened, but just in case the controller missed something
      // during startup let's check the controller info again
      if (!abxProtocol.ScannerValidSerialNumber)
      {
        try
        {
          // Only AllZerosSerialNumber errors are swallowed here. Any other exception from
          // ReadControllerInfo leaves this method uncaught.
          abxProtocol.ReadControllerInfo();
        }
        catch (SonoLabRFIDException e) when (e.RFIDError == SonoLabRFIDException.RFIDErrorType.AllZerosSerialNumber)
        {
          // just ignore; we'll try to reset the scanner below
        }
      }

      // if reported serial number is not valid then something is wrong with RFID controller so try resetting it
      if (!abxProtocol.ScannerValidSerialNumber)
      {
        // A reset that reports failure ends the check at once with the invalid-state error,
        // without a final read. TryResetController may also throw on its own.
        if (!TryResetController())
          throw new SonoLabRFIDException("RFID Controller is in an invalid state", SonoLabRFIDException.RFIDErrorType.AllZerosSerialNumber, CommError.None);
        try
        {
          abxProtocol.ReadControllerInfo();
        }
        catch (SonoLabRFIDException e) when (e.RFIDError == SonoLabRFIDException.RFIDErrorType.AllZerosSerialNumber)
        {
          // just ignore and we'll throw in the code below
        }

        // The final check decides the outcome. A swallowed read error and a read that still
        // returns a blank number both end up here and throw.
        if (!abxProtocol.ScannerValidSerialNumber)
        {
          _logger.Info("RFID Controller still reports blank serial number after reset");
          throw new SonoLabRFIDException("RFID Controller reports blank serial number", SonoLabRFIDException.RFIDErrorType.AllZerosSerialNumber, CommError.None);
        }
      }
    }

    // convert tagID returned from inventory command into a string and then read tag data
    // NOTE: throws exceptions
    protected async Task<IRFIDTag> ReadTagIDAndData(AbxProtocolBase abxProtocol)
    {
      // The ID is read before the data. If either read throws, no partial tag is returned.
      string tagID = await abxProtocol.ReadTagIDAsync();
      RFIDTagData tag = await abxProtocol.ReadTagAsync();
      IRFIDTag rfidTag = new RFIDTag(tag);
      rfidTag.TagID = tagID;
      return rfidTag;
    }

    /// <summary>
    /// Every exception type maps to both a ScanOutcome and a failure code. For example, TagNotFound
    /// gives ScanOutcome.TagNotFound with RFID_ScanFailure. Types not listed fall to ScanFailure
    /// with RFID_NotConnected.
    /// </summary>
    protected ScanOutcome HandleScanTagExceptions(SonoLabRFIDException rfidEx)
    {
      // set the appropriate Scan Error and set up ScanOutcome 
      SystemFailureErrorCodes scanError;
      ScanOutcome scanOutcome;

      switch (rfidEx.RFIDError)
      {
        case SonoLabRFIDException.RFIDErrorType.TagNotFound:
          scanError = SystemFailureErrorCodes.RFID_ScanFailure;
          scanOutcome = ScanOutcome.TagNotFound;
          break;

        case SonoLabRFIDException.RFIDErrorType.AllZerosSerialNumber:
          scanError = SystemFailureErrorCodes.RFID_InvalidState;
          scanOutcome = ScanOutcome.InvalidState;
          break;

        case SonoLabRFIDException.RFIDErrorType.CantScanRadioOn:
          scanError = SystemFailureErrorCodes.RFID_InvalidState;
          scanOutcome = ScanOutcome.InvalidState;
          break;

        case SonoLabRFIDException.RFIDErrorType.WriteFailure:
          scanError = SystemFailureErrorCodes.RFID_DataInvalid;
          scanOutcome = ScanOutcome.ScanFailure;
          break;
        
        case SonoLabRFIDException.RFIDErrorType.NotConnected:
          scanOutcome = ScanOutcome.NotConnected;
          // A NotConnected error caused by a ConnectionError is recorded as a scan failure. Any
          // other cause is recorded as RFID_NotConnected. The outcome is NotConnected in both
          // cases.
          scanError = rfidEx.RFIDCommError == CommError.ConnectionError ?
                      SystemFailureErrorCodes.RFID_ScanFailure : SystemFailureErrorCodes.RFID_NotConnected;
          break;

        default:
          scanError = SystemFailureErrorCodes.RFID_NotConnected;
          scanOutcome = ScanOutcome.ScanFailure;
          break;
      }

      // The recorded text puts the exception message, the RFID error and the communication error
      // on separate lines, so the failure entry keeps all three.
      string msg = $"{rfidEx.Message}{Environment.NewLine}" + $"RFIDError: {rfidEx.RFIDError}{Environment.NewLine}" + $"RFIDCommError: {rfidEx.RFIDCommError}";
      // The failure is recorded for every exception passed in, so each call adds one entry to the
      // system failures info.
      _systemFailuresInfo.AddRFIDError(scanError, msg);
      return scanOutcome;
    }

    // throws exceptions
    public abstract bool TryResetController();

    protected void LogCurrentTag(IRFIDTag rfidTag)
    {
      // A tag with no TagID is not logged, so a tag built without an ID never produces a log line.
      if (rfidTag != null && (rfidTag.TagID != null))
        _logger.Info("RFID Tag found: Serial# =" + rfidTag.SerialNumber + ", Part# =" + rfidTag.PartNumber + ", Lot# =" + rfidTag.LotNumber + ", BuildDate =" + rfidTag.BuildDate.ToShortDateString());
    }
  }
}
