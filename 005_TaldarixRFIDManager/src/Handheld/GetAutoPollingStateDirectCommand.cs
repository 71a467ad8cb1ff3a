/*
 * Asks the handheld reader for its auto-polling state and stores the answer in State.
 * CreateCommandBytes builds a fixed six-byte frame, and the base SendCommand sends it and fills
 * _sendResult and _rxBuffer. State is read from the reply only after a successful send. A failed
 * or throwing send leaves State unchanged, which is Unknown for a new instance.
 */
namespace Taldarix.RFIDManager.Handheld

{
  using System;
  using System.Reflection;
  using System.Threading;
  using System.Threading.Tasks;
  using Common;
  using Common.Interfaces;

  public class GetAutoPollingStateDirectCommand : ProMagDirectCommandBase
  {
    public GetAutoPollingStateDirectCommand() :
      base()
    {
      _commandName = "GetAutoPollingStateDirectCommand";
      _commandCategory = CMD_CATEGORY_GENERAL;
      _commandID = GENERAL_CMD_GET_AUTO_POLLING_STATE;
    }

    protected override byte[] CreateCommandBytes()
    {
      byte[] buffer = new byte[6];
      buffer[0] = START_OF_FRAME;
      buffer[1] = 0x00;
      buffer[2] = LENGTH_OF_PAYLOAD;
      buffer[3] = CMD_CATEGORY_GENERAL;
      buffer[4] = GENERAL_CMD_GET_AUTO_POLLING_STATE;
      // The checksum is written last because it is computed from the buffer after the frame bytes
      // before it have been filled in.
      buffer[5] = CalculateChecksum(buffer);
      return buffer;
    }

    public override async Task<HandheldSendOutcome> SendCommand(CancellationToken token)
    {

      // send the packet down
      try
      {
        await base.SendCommand(token);

        if (_sendResult == HandheldSendOutcome.Success)
        {
          // the state is the first data byte: 0 => auto-polling started, 1 => stopped
          State = (AutoPollingState)_rxBuffer[START_OF_RX_DATA];
        }

        return _sendResult;
      }
      catch (Exception e)
      {
        // Any exception from the base send is logged and turned into Failure, so callers always
        // get an outcome rather than an exception.
        _logger.Warn($"Exception sending {MethodBase.GetCurrentMethod()!.Name}", e);
        return HandheldSendOutcome.Failure;
      }
    }

    public AutoPollingState State { get; set; } = AutoPollingState.Unknown;

    private const byte LENGTH_OF_PAYLOAD = 2; // from this packet; everything after length byte, including checksum!
  }
}
