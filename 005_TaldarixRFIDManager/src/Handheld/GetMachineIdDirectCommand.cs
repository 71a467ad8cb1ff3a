namespace Taldarix.RFIDManager.Handheld
{
  using System;
  using System.Text;
  using System.Reflection;
  using System.Threading;
  using System.Threading.Tasks;
  using Common;
  using Common.Interfaces;

  /// <summary>
  /// Reads the reader's machine ID and stores it as a "0x"-prefixed hex string in ID. SendCommand
  /// lets the base class send the frame from CreateCommandBytes, then formats the reply payload
  /// only if the send succeeded. Otherwise ID keeps "ID Unknown" or its last value.
  /// </summary>
  public class GetMachineIdDirectCommand : ProMagDirectCommandBase
  {
    public GetMachineIdDirectCommand() :
      base()
    {
      _commandName = "GetMachineIdDirectCommand";
      _commandCategory = CMD_CATEGORY_GENERAL;
      _commandID = GENERAL_CMD_GET_MACHINE_ID;
    }

    protected override byte[] CreateCommandBytes()
    {
      byte[] buffer = new byte[NUMBER_OF_BYTES_TO_SEND];

      buffer[0] = START_OF_FRAME;
      buffer[1] = 0x00;
      buffer[2] = LENGTH_OF_PAYLOAD;
      buffer[3] = CMD_CATEGORY_GENERAL;
      buffer[4] = GENERAL_CMD_GET_MACHINE_ID;
      buffer[5] = CalculateChecksum(buffer);
      return buffer;
    }

    public override async Task<HandheldSendOutcome> SendCommand(CancellationToken token)
    {
      _logger.Debug("=== Retrieving RFID handheld device machine ID");

      // send the packet down
      try
      {
        await base.SendCommand(token);

        if (_sendResult == HandheldSendOutcome.Success)
        {
          // Each payload byte becomes two uppercase hex digits in receive order. For example,
          // payload bytes 0x01 and 0xAB give "0x01AB". A zero-length payload gives just "0x".
          var sb = new StringBuilder("0x");
          for(var index = 0; index < PayloadLength; index++)
          {
            // The start index here is the literal 5 rather than START_OF_RX_DATA.
            sb.AppendFormat("{0:X2}", _rxBuffer[5 + index]);
          }

          ID = sb.ToString();
        }

        return _sendResult;
      }
      catch (Exception e)
      {
        _logger.Warn($"Exception sending {MethodBase.GetCurrentMethod()!.Name}", e);
        return HandheldSendOutcome.Failure;
      }
    }

    public string ID { get; private set; } = "ID Unknown";

    private const int NUMBER_OF_BYTES_TO_SEND = 7; // entire packet, including header checksum, etc.
    private const byte LENGTH_OF_PAYLOAD = 3; // from this packet; everything after length byte, including checksum!
  }
}
