/*
 * Reads the handheld reader's firmware version and keeps it as text in Version. CreateCommandBytes
 * builds a six-byte general-category request. SendCommand has the base class send it and, only on
 * success, decodes the reply payload into Version. The Version setter logs every value it is
 * given. If the send fails or throws, Version keeps its old value, which is "Unknown version" for
 * a new instance.
 */
namespace Taldarix.RFIDManager.Handheld
{
  using System;
  using System.Reflection;
  using System.Text;
  using System.Threading;
  using System.Threading.Tasks;
  using Common;
  using Common.Interfaces;
  
  public class GetFirmwareVersionDirectCommand : ProMagDirectCommandBase
  {
    public GetFirmwareVersionDirectCommand() :
      base()
    {
      _commandName = "GetFirmwareVersionDirectCommand";
      _commandCategory = CMD_CATEGORY_GENERAL;
      _commandID = GENERAL_CMD_GET_FIRMWARE_VERSION;
    }

    protected override byte[] CreateCommandBytes()
    {
      byte[] buffer = new byte[NUMBER_OF_BYTES_TO_SEND];

      buffer[0] = START_OF_FRAME;
      buffer[1] = 0x00;
      buffer[2] = LENGTH_OF_PAYLOAD;
      buffer[3] = CMD_CATEGORY_GENERAL;
      buffer[4] = GENERAL_CMD_GET_FIRMWARE_VERSION;
      buffer[5] = CalculateChecksum(buffer);
      return buffer;
    }

    public override async Task<HandheldSendOutcome> SendCommand(CancellationToken token)
    {
      _logger.Debug("=== Retrieving handheld device firmware version");

      // send the packet down
      try
      {
        await base.SendCommand(token);

        if (_sendResult == HandheldSendOutcome.Success)
        {
          // extract the version from PayloadLength bytes starting at element 6
          Version = Encoding.UTF8.GetString(_rxBuffer, START_OF_RX_DATA, PayloadLength);
        }

        return _sendResult;
      }
      catch (Exception e)
      {
        _logger.Warn($"Exception sending {MethodBase.GetCurrentMethod()!.Name}", e);
        return HandheldSendOutcome.Failure;
      }
    }

    public string Version
    {
      get { return _version; }
      // The setter is private and logs at Info, so each successful read produces exactly one
      // firmware-version log line.
      private set
      {
        _version = value;
        _logger.Info($"Handheld device firmware version = {_version}");
      }
    }

    private const int NUMBER_OF_BYTES_TO_SEND = 6; // entire packet, including header checksum, etc.
    private const byte LENGTH_OF_PAYLOAD = 2; // from this packet; everything after length byte, including checksum!
    private string _version = "Unknown version";
  }
}
