/*
 * Sets how many times the handheld reader's buzzer beeps. The count is fixed in the constructor,
 * stored as a byte and sent as the single parameter of a seven-byte general-category frame.
 * SendCommand returns only the base send's outcome and turns exceptions into Failure.
 */
namespace Taldarix.RFIDManager.Handheld

{
  using System;
  using System.Reflection;
  using System.Threading;
  using System.Threading.Tasks;
  using Common;
  using Common.Interfaces;
  
  public class SetBuzzerControlDirectCommand : ProMagDirectCommandBase
  {

    public SetBuzzerControlDirectCommand(int numBeeps = 1) :
      base()
    {
      _commandName = "SetBuzzerControlDirectCommand";
      _commandCategory = CMD_CATEGORY_GENERAL;
      _commandID = GENERAL_CMD_SET_BEEP_TIMES;
      // Convert.ToByte throws OverflowException for values outside 0 to 255, such as -1 or 300.
      // That exception comes from the constructor, so SendCommand's catch never sees it.
      _numBeeps = Convert.ToByte(numBeeps);
    }

    protected override byte[] CreateCommandBytes()
    {
      byte[] buffer = new byte[NUMBER_OF_BYTES_TO_SEND];

      buffer[0] = START_OF_FRAME;
      buffer[1] = 0x00;
      buffer[2] = LENGTH_OF_PAYLOAD;
      buffer[3] = CMD_CATEGORY_GENERAL;
      buffer[4] = GENERAL_CMD_SET_BEEP_TIMES;
      // The beep count goes straight into the frame, so 0 is sent as a valid value.
      buffer[5] = _numBeeps;
      buffer[6] = CalculateChecksum(buffer);
      return buffer;
    }

    public override async Task<HandheldSendOutcome> SendCommand(CancellationToken token)
    {
      _logger.Debug("=== Setting handheld RFID buzzer control");

      // send the packet down
      try
      {
        await base.SendCommand(token);

        return _sendResult;
      }
      catch (Exception e)
      {
        _logger.Warn($"Exception sending {MethodBase.GetCurrentMethod()!.Name}", e);
        return HandheldSendOutcome.Failure;
      }
    }

    private const int NUMBER_OF_BYTES_TO_SEND = 7; // entire packet, including header checksum, etc.
    private const byte LENGTH_OF_PAYLOAD = 3; // from this packet; everything after length byte, including checksum!
    /// <summary>
    /// The constructor always overwrites this initializer, so the default that actually applies is
    /// the constructor parameter's default.
    /// </summary>
    private byte _numBeeps = 1; // default is 1
  }
}
