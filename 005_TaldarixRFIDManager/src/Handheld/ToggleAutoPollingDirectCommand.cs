/*
 * Switches the handheld reader's auto-polling on or off. The constructor stores the requested
 * setting. CreateCommandBytes maps it to a parameter byte inside a seven-byte general-category
 * frame. SendCommand logs the direction and relays the base send's outcome, turning exceptions
 * into Failure.
 */
namespace Taldarix.RFIDManager.Handheld
{
  using System;
  using System.Reflection;
  using System.Threading;
  using System.Threading.Tasks;
  using Common;
  using Common.Interfaces;

  public class ToggleAutoPollingDirectCommand : ProMagDirectCommandBase
  {
    public ToggleAutoPollingDirectCommand(bool doPoll = false) :
      base()
    {
      _commandName = "ToggleAutoPollingDirectCommand";
      _commandCategory = CMD_CATEGORY_GENERAL;
      _commandID = GENERAL_CMD_TOGGLE_AUTO_POLLING;
      _autoPoll = doPoll;
    }

    protected override byte[] CreateCommandBytes()
    {
      byte[] buffer = new byte[NUMBER_OF_BYTES_TO_SEND];

      buffer[0] = START_OF_FRAME;
      buffer[1] = 0x00;
      buffer[2] = LENGTH_OF_PAYLOAD;
      buffer[3] = CMD_CATEGORY_GENERAL;
      buffer[4] = GENERAL_CMD_TOGGLE_AUTO_POLLING;
      // The encoding is inverted: true sends 0x00 and false sends 0x01. This matches the state
      // read by GetAutoPollingStateDirectCommand, where 0 means polling started and 1 means
      // stopped.
      buffer[5] = _autoPoll ? ENABLE_AUTO_POLLING : DISABLE_AUTO_POLLING;
      buffer[6] = CalculateChecksum(buffer);
      return buffer;
    }

    public override async Task<HandheldSendOutcome> SendCommand(CancellationToken token)
    {
      // The log shows the requested direction, not a state confirmed by the reader.
      string poll = _autoPoll ? "ON" : "OFF";
      _logger.Debug($"=== Toggling handheld RFID auto-polling {poll}");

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
    private const byte ENABLE_AUTO_POLLING = 0x00;
    private const byte DISABLE_AUTO_POLLING = 0x01;
    private const byte LENGTH_OF_PAYLOAD = 3; // from this packet; everything after length byte, including checksum!
    /// <summary>
    /// The constructor always replaces this value with its doPoll argument.
    /// </summary>
    private bool _autoPoll = false; // default is off
  }
}
