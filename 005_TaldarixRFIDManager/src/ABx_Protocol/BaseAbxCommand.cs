using System;
using System.Collections.Generic;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager.ABx_Protocol
{
    public abstract class BaseAbxCommand 
    {
        protected readonly ILogger _logger = LoggerManager.GetLogger();
          

        public static byte[] PACKET_HEADER = new byte[] { 0x02, 0x02 };

        public static int HEADER_SIZE = 5; //header + command echo + sizeOfMessage

        public static byte[] CMD_TERMINATOR = new byte[] { 0x03 };

        /// <summary>
        /// Used for cmd errors where reply[2] = 0
        /// These bytes are (usually) the only reply in the case the controller sent a reply 
        /// but there didn't appear to be a processor daughter card attached
        /// </summary>
        public static int ERROR_RESPONSE_SIZE = 7;
        public static int COMMAND_ECHO_SIZE = 1;
        public static int SIZE_FIELD_LENGTH = 2;

        //header + trailer + command echo. Still need to add expected size of read bytes                          
        public static int REPLY_OVERHEAD = HEADER_SIZE + CMD_TERMINATOR.Length;

        public static int MIN_REPLY_LENGTH = PACKET_HEADER.Length + CMD_TERMINATOR.Length + COMMAND_ECHO_SIZE;

        protected byte[] _messageReply = null;

        protected byte[] _replyPayload = null;

        protected AbxMessageResult _messageResult = AbxMessageResult.PendingReply;

        protected List<byte> _replyBytes = new List<byte>();
        
        protected int SizeOfPayload { get; set; } = 0;

        protected byte[] _messagePacket = null; 

        protected BaseAbxCommand()
        {
            _messagePacket = ConstructMessagePacket().ToArray(); 
        }

        protected virtual IEnumerable<byte> ConstructMessagePacket()
        {
            throw new InvalidOperationException("This message requires parameters. Invoke the message-specific version of ConstructMessagePacket.");
        }

        /// <summary>
        /// Size of the complete reply expected for this command: payload plus reply overhead
        /// </summary>
        /// <returns></returns>
        public virtual int GetSizeOfExpectedResponse()
        {
            return SizeOfPayload + REPLY_OVERHEAD;
        }

        protected abstract void ExtractPayloadFromReply(byte[] messageReply);
        public abstract string ReplyPayloadToStr();
        public abstract bool ReceivedValidReply();

        protected static string ByteToControllerType(byte value)
        {
            switch (value)
            {
                //0x01 is an unused value - left out intentionally
                case 0x02:
                    return "BIS M-62_";
                case 0x03:
                    return "BIS M-410_";
                case 0x04:
                    return "BIS M-411_";
                case 0x0B:
                    return "BIS M-U-62_";
                default:
                    return $"Unexpected controller type ({value})";
            }
        }

        public void AddReplyBytes(byte[] bytes)
        {
            _replyBytes.AddRange(bytes);

            if (_replyBytes.Count < MIN_REPLY_LENGTH) //not enough bytes to start looking for packet header
                return;

            // This code prevents an OutOfRange exception
            int i = 0;
            bool NotFoundPacketHeader=true;          
            do
            {
                if (_replyBytes[i] == PACKET_HEADER[0] && _replyBytes[i + 1] == PACKET_HEADER[1]) // both true marks packet header as found. Ends loop.
                    NotFoundPacketHeader = false;
                else  //packet header not found yet
                {
                    if (i < _replyBytes.Count - 2) // if this is true, there are more bytes to check
                        i++; // Next begins increasing i by one, Then the loop restarts and continues checking for the packet header
                    else // means that packet header wasn't found and there aren't any more bytes to check
                        return;
                }
            }
            while (NotFoundPacketHeader);

            // Assume the packet header has been found
            int packetHeaderIndex = i;

            //counting 2 bytes for the size, then go to the next byte that needs to be checked (0x03)
            int trailerIndex = packetHeaderIndex + PACKET_HEADER.Length + SIZE_FIELD_LENGTH + COMMAND_ECHO_SIZE + SizeOfPayload + CMD_TERMINATOR.Length - 1;

            if (trailerIndex < _replyBytes.Count && _replyBytes[trailerIndex] == CMD_TERMINATOR[0])
            {
                MessageResult = AbxMessageResult.ReplyReceived;
                if (packetHeaderIndex > 0)
                {
                    byte[] unexpectedBytes = new byte[packetHeaderIndex];
                    _replyBytes.CopyTo(0, unexpectedBytes, 0, packetHeaderIndex);
                    _logger.Warn( $"There are {packetHeaderIndex} unexpected bytes before RFID reply: {unexpectedBytes.ByteArrayToHexString()}");
                    _replyBytes.RemoveRange(0, packetHeaderIndex);
                }

                MessageReply = _replyBytes.ToArray();
            }
        }

        public AbxMessageResult MessageResult
        {
            get => _messageResult;
            set
            {
                _messageResult = value;
            }
        }

        public byte[] MessageReply
        {
            get => _messageReply;
            set
            {
                _messageReply = value;

                if (value != null && value.Length > 0)
                {
                    if (value.Length == ERROR_RESPONSE_SIZE)
                    {
                        _messageResult = AbxMessageResult.ReplyIsAbxError;
                    }
                    else if (value.Length == GetSizeOfExpectedResponse())
                    {
                        _messageResult = AbxMessageResult.Success;
                        ExtractPayloadFromReply(value);
                    }
                    else
                    {
                        //unexpected length include payload, trailer, header and command echo
                        _messageResult = AbxMessageResult.ReplyHasUnexpectedLength;
                        // Store the UNEXPECTED reply so calling code can see that too
                        _replyPayload = new byte[value.Length];
                        System.Array.Copy(value, _replyPayload, value.Length);

                    }
                }
                else //no device detected
                {
                    _messageResult = AbxMessageResult.ReplyHasUnexpectedLength;
                }
            }
        }

        public byte[] ReplyPayload => _replyPayload; 

        // ==================================================
        // Below Messages have to do with PACKET_FUNCTIONS
        // ==================================================

        protected static RFIDTagData ConvertByteArrayToTag(byte[] array)
        {
            return (RFIDTagData)PACKET_FUNCTIONS.ByteArrayToStructure(array, typeof(RFIDTagData));
        }

        protected static byte[] ConvertTagToByteArray(RFIDTagData tag)
        {
            return PACKET_FUNCTIONS.StructureToByteArray(tag);
        }

    }
}
