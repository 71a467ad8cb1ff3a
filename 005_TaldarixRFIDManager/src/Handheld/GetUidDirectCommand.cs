/*
 * Reads the UID of the ISO-15693 tag in front of the handheld reader and stores it as a base64
 * string in UID. CreateCommandBytes builds a six-byte ISO-15693-category request, and the base
 * SendCommand exchanges it with the reader. On success, the payload bytes are reversed,
 * base64-encoded and logged, and the UID setter logs the value again. On failure or exception, UID
 * keeps "UID not read" or its previous value.
 */
namespace Taldarix.RFIDManager.Handheld
{
  using System;
  using System.Reflection;
  using System.Threading;
  using System.Threading.Tasks;
  using Common;
  using Common.Interfaces;

  public class GetUidDirectCommand : ProMagDirectCommandBase
  {
    public GetUidDirectCommand() :
      base()
    {
      _commandName = "GetUidDirectCommand";
      _commandCategory = CMD_CATEGORY_ISO15693; // ISO-15693 category
      _commandID = ISO15693_CMD_GET_UID;
      LogAtInfoLevel = false;
    }

    protected override byte[] CreateCommandBytes()
    {
      byte[] buffer = new byte[NUMBER_OF_BYTES_TO_SEND];

      buffer[0] = START_OF_FRAME;
      buffer[1] = 0x00;
      buffer[2] = LENGTH_OF_PAYLOAD;
      buffer[3] = CMD_CATEGORY_ISO15693;
      buffer[4] = ISO15693_CMD_GET_UID;
      buffer[5] = CalculateChecksum(buffer);
      return buffer;
    }

    public override async Task<HandheldSendOutcome> SendCommand(CancellationToken token)
    {
      Log("=== Reading UID on handheld RFID");

      // send the packet down
      try
      {
        await base.SendCommand(token);

        if (_sendResult == HandheldSendOutcome.Success)
        {
          // tag ID starts at the 6th byte and goes for PayloadLength bytes
          var unprefixed = new byte[PayloadLength];
          // The copy reverses the byte order. With PayloadLength 8, unprefixed[0] takes
          // _rxBuffer[START_OF_RX_DATA + 7] and unprefixed[7] takes _rxBuffer[START_OF_RX_DATA].
          // The base64 text therefore encodes the reversed order, and any code that compares UIDs
          // must use the same ordering.
          for (var index = 0; index < PayloadLength; index++)
          {
            unprefixed[index] = _rxBuffer[START_OF_RX_DATA + PayloadLength - index - 1];
          }

          // add a little more info to log
          var unprefixedString = Convert.ToBase64String(unprefixed);
          UID = unprefixedString;
          // This logs the whole receive buffer as hex, not only the payload, which helps when
          // matching the base64 value against the raw reply.
          _logger.Info($"Read tag ID with handheld successfully: {_rxBuffer.ByteArrayToHexString(true, -1)}");
          _logger.Info($"TagID as base64 looks like {unprefixedString}");
        }

        return _sendResult;
      }
      catch (Exception e)
      {
        _logger.Warn($"Exception sending {MethodBase.GetCurrentMethod()!.Name}", e);
        return HandheldSendOutcome.Failure;
      }
    }

    public string UID
    {
      get { return _uid; }
      private set
      {
        _uid = value;
        _logger.Info($"Handheld device UID = {_uid}");
      }
    }
    private const int NUMBER_OF_BYTES_TO_SEND = 6; // entire packet, including header checksum, etc.
    private const byte LENGTH_OF_PAYLOAD = 2; // from this packet; everything after length byte, including checksum!
    /// <summary>
    /// This value stays in place until a successful read, so callers can tell that no UID has been
    /// read yet.
    /// </summary>
    private string _uid = "UID not read";
  }
}
