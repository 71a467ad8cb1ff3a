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

    protected void CheckForValidControllerInfo(AbxProtocolBase abxProtocol)
    {
      // controller info is read when RFID scanner is opened, but just in case the controller missed something
      // during startup let's check the controller info again
      if (!abxProtocol.ScannerValidSerialNumber)
      {
        try
        {
          abxProtocol.ReadControllerInfo();
        }
        catch (SonoLabRFIDException e) when (e.RFIDError == SonoLabRFIDException.RFIDErrorType.RFIDScanner)
        {
          // just ignore; we'll try to reset the scanner below
        }
      }

      // if reported serial number is not valid then something is wrong with RFID controller so try resetting it
      if (!abxProtocol.ScannerValidSerialNumber)
      {
        if (!TryResetController())
          throw new SonoLabRFIDException("RFID Controller is in an invalid state", SonoLabRFIDException.RFIDErrorType.RFIDScanner, CommError.NoError);
        try
        {
          abxProtocol.ReadControllerInfo();
        }
        catch (SonoLabRFIDException e) when (e.RFIDError == SonoLabRFIDException.RFIDErrorType.RFIDScanner)
        {
          // just ignore and we'll throw in the code below
        }

        if (!abxProtocol.ScannerValidSerialNumber)
        {
          _logger.Info("RFID Controller still reports blank serial number after reset");
          throw new SonoLabRFIDException("RFID Controller reports blank serial number", SonoLabRFIDException.RFIDErrorType.RFIDScanner, CommError.NoError);
        }
      }
    }

    // convert tagID returned from inventory command into a string and then read tag data
    // NOTE: throws exceptions
    protected async Task<IRFIDTag> ReadTagIDAndData(AbxProtocolBase abxProtocol)
    {
      string tagID = await abxProtocol.ReadTagIDAsync();
      RFIDTagData tag = await abxProtocol.ReadTagAsync();
      IRFIDTag rfidTag = new RFIDTag(tag);
      rfidTag.TagID = tagID;
      return rfidTag;
    }

    protected ScanOutcome HandleScanTagExceptions(SonoLabRFIDException rfidEx)
    {
      // set the appropriate Scan Error and set up ScanOutcome 
      SystemFailureErrorCodes scanError;
      ScanOutcome scanOutcome;

      switch (rfidEx.RFIDError)
      {
        case SonoLabRFIDException.RFIDErrorType.TagNotDetectedOrMovedTooSoon:
          scanError = SystemFailureErrorCodes.RFID_Scan_Failed;
          scanOutcome = ScanOutcome.TagNotDetected;
          break;

        case SonoLabRFIDException.RFIDErrorType.RFIDScanner:
          scanError = SystemFailureErrorCodes.RFID_Controller_Invalid_State;
          scanOutcome = ScanOutcome.ControllerInvalidState;
          break;

        case SonoLabRFIDException.RFIDErrorType.CantScanRadioOn:
          scanError = SystemFailureErrorCodes.RFID_Radio_Is_On;
          scanOutcome = ScanOutcome.RadioOn;
          break;

        case SonoLabRFIDException.RFIDErrorType.CantScanTagWrite:
          scanError = SystemFailureErrorCodes.Invalid_Tag_Write;
          scanOutcome = ScanOutcome.InvalidWriteVerification;
          break;
        
        case SonoLabRFIDException.RFIDErrorType.Communication:
          scanOutcome = ScanOutcome.CommunicationError;
          scanError = rfidEx.RFIDCommError == CommError.NotConnected ?
                      SystemFailureErrorCodes.RFID_Scan_Failed : SystemFailureErrorCodes.RFID_Communication_Error;
          break;

        default:
          scanError = SystemFailureErrorCodes.RFID_Communication_Error;
          scanOutcome = ScanOutcome.CommunicationError;
          break;
      }

      string msg = $"{rfidEx.Message}{Environment.NewLine}" + $"RFIDError: {rfidEx.RFIDError}{Environment.NewLine}" + $"RFIDCommError: {rfidEx.RFIDCommError}";
      _systemFailuresInfo.AddRFIDError(scanError, msg);
      return scanOutcome;
    }

    // throws exceptions
    public abstract bool TryResetController();

    protected void LogCurrentTag(IRFIDTag rfidTag)
    {
      if (rfidTag != null && (rfidTag.TagID != null))
        _logger.Info("RFID Tag found: Serial# =" + rfidTag.SerialNumber + ", Part# =" + rfidTag.PartNumber + ", Lot# =" + rfidTag.LotNumber + ", BuildDate =" + rfidTag.BuildDate.ToShortDateString());
    }
  }
}
