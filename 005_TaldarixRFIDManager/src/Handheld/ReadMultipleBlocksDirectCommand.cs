/*
 * Reads a run of data blocks from a tag, starting at block zero, and converts the payload into an
 * RFIDTagData structure. The block count comes from the constructor and defaults to 20.
 * CreateCommandBytes puts it into an eight-byte ISO-15693 request. SendCommand sends through the
 * base class, copies PayloadLength bytes out of _rxBuffer on success, and converts them into
 * TagData. On failure it logs and leaves TagData untouched.
 */
namespace Taldarix.RFIDManager.Handheld
{
  using System;
  using System.Reflection;
  using System.Threading;
  using System.Threading.Tasks;
  using Common;
  using Common.Interfaces;

  public class ReadMultipleBlocksDirectCommand : ProMagDirectCommandBase
  {
    public ReadMultipleBlocksDirectCommand(uint numBlocksToRead = NUM_BLOCKS_IN_TALDARIX_TAG) :
      base()
    {
      _numBlocksToRead = numBlocksToRead;
      _commandName = "ReadMultipleBlocksDirectCommand";
      _commandCategory = CMD_CATEGORY_ISO15693; // ISO-15693 category
      _commandID = ISO15693_CMD_READ_MULTIPLE_BLOCKS;
      LogAtInfoLevel = false;
    }

    protected override byte[] CreateCommandBytes()
    {
      byte[] buffer = new byte[NUMBER_OF_BYTES_TO_SEND];

      buffer[0] = START_OF_FRAME;
      buffer[1] = 0x00;
      buffer[2] = LENGTH_OF_PAYLOAD;
      buffer[3] = CMD_CATEGORY_ISO15693;
      buffer[4] = ISO15693_CMD_READ_MULTIPLE_BLOCKS;
      buffer[5] = START_AT_BLOCK_ZERO;
      // The cast keeps only the low byte of the uint. In the default unchecked context, a count of
      // 300 is sent as 44, so counts above 255 do not reach the reader intact.
      buffer[6] = (byte)_numBlocksToRead;
      buffer[7] = CalculateChecksum(buffer);
      return buffer;
    }

    public override async Task<HandheldSendOutcome> SendCommand(CancellationToken token)
    {
      _logger.Debug("=== Reading tag data on handheld RFID");

      // send the packet down
      try
      {
        await base.SendCommand(token);

        if (_sendResult == HandheldSendOutcome.Success)
        {
          // The payload is copied into its own array so the structure conversion sees only tag
          // data, starting at index zero.
          var tagDataBytes = new byte[PayloadLength];
          for(var index = 0; index < PayloadLength; index++)
          {
            tagDataBytes[index] = _rxBuffer[START_OF_RX_DATA + index];
          }

          // The conversion is given exactly PayloadLength bytes. If fewer blocks are read than the
          // struct layout expects, the result depends on how ByteArrayToStructure handles a short
          // array.
          TagData = (RFIDTagData)PACKET_FUNCTIONS.ByteArrayToStructure(tagDataBytes, typeof(RFIDTagData)); 
        }
        else
        {
          // Only this path logs a failure here. Exceptions are logged separately in the catch
          // below.
          _logger.Info("Read tag data on handheld RFID failed");
        }

        return _sendResult;
      }
      catch (Exception e)
      {
        _logger.Warn($"Exception sending {MethodBase.GetCurrentMethod()!.Name}", e);
        return HandheldSendOutcome.Failure;
      }
    }

    public RFIDTagData TagData
    {
      get { return _tagData; }
      set
      {
        _tagData = value;
      }
    }

    private const int NUM_BLOCKS_IN_TALDARIX_TAG = 20;
    private const int NUMBER_OF_BYTES_TO_SEND = 8; // entire packet, including header checksum, etc.
    private const byte LENGTH_OF_PAYLOAD = 4; // from this packet; everything after length byte, including checksum!
    private const byte START_AT_BLOCK_ZERO = 0;
    private RFIDTagData _tagData;
    private readonly uint _numBlocksToRead;
  }
}
