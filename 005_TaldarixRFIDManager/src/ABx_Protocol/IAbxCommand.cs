using System;

namespace Taldarix.RFIDManager.ABx_Protocol
{
    public enum AbxMessageResult
    {
        PendingReply = -1,
        Success = 0,
        ReplyReceived = 1,
        ReplyIsAbxError = 2,
        ReplyTimeout = 3,
        ReplyHasUnexpectedLength = 4,
        OtherException = 5
    }

    public interface IAbxCommand
    {
        /// <summary>
        /// Message sent as command over serial port. Encoded with ASCII-ABx code.
        /// </summary>
        byte[] MessagePacket { get; } 
        /// <summary>
        /// Reply received from message. Encoded with ASCII-ABx code
        /// </summary>
        byte[] MessageReply { get; set; } // reply from the controller
                                          /// <summary>
                                          /// Reply received from message, stripped of header and checksum. Encoded with ASCII-ABx code
                                          /// </summary>
        byte[] ReplyPayload { get; }

        /// <summary>
        /// Bytes to read from reply.  In ASCII-ABx code.
        /// </summary>
        /// <returns></returns>
        Int32 GetSizeOfExpectedResponse();
        /// <summary>
        /// Interprets ReplyPayload to string
        /// </summary>
        /// <returns></returns>
        string ReplyPayloadToStr();

        AbxMessageResult MessageResult { get; set; }
        void AddReplyBytes(byte[] bytes);
        bool ReceivedValidReply();
    }
}
