/*
 * Turns the handheld reader's power-up beep on or off. The constructor stores the choice,
 * CreateCommandBytes encodes it as the parameter byte of a seven-byte general-category frame, and
 * SendCommand relays the base send's outcome. Exceptions during the send are logged and returned
 * as Failure.
 */
namespace Taldarix.RFIDManager.Handheld
{
  using System;
  using System.Reflection;
  using System.Threading;
  using System.Threading.Tasks;
  using Common;
  using Common.Interfaces;

  public class TogglePowerUpSoundDirectCommand : ProMagDirectCommandBase
  {
    public TogglePowerUpSoundDirectCommand(bool doBeep = true) :
      base()
    {
      _commandName = "TogglePowerUpSoundDirectCommand";
      _commandCategory = CMD_CATEGORY_GENERAL;
      _commandID = GENERAL_CMD_INITIALIZE_BEEP;
      _beep = doBeep;
    }

    protected override byte[] CreateCommandBytes()
    {
      byte[] buffer = new byte[NUMBER_OF_BYTES_TO_SEND];

      buffer[0] = START_OF_FRAME;
      buffer[1] = 0x00;
      buffer[2] = LENGTH_OF_PAYLOAD;
      buffer[3] = CMD_CATEGORY_GENERAL;
      buffer[4] = GENERAL_CMD_INITIALIZE_BEEP;
      // As with auto-polling, the encoding is inverted: true (beep on) sends 0x00 and false sends
      // 0x01.
      buffer[5] = _beep ? ENABLE_POWERUP_SOUND : DISABLE_POWERUP_SOUND;
      buffer[6] = CalculateChecksum(buffer);
      return buffer;
    }

    public override async Task<HandheldSendOutcome> SendCommand(CancellationToken token)
    {
      _logger.Debug("=== Toggling power-up sound on handheld RFID");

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
    private const byte ENABLE_POWERUP_SOUND = 0x00;
    private const byte DISABLE_POWERUP_SOUND = 0x01;
    private const byte LENGTH_OF_PAYLOAD = 3; // from this packet; everything after length byte, including checksum!
    /// <summary>
    /// The constructor always overwrites this from doBeep, whose default is also true.
    /// </summary>
    private bool _beep = true; // default is on
  }
}
