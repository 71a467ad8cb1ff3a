/*
 * Builds the eight-byte read-ID request. When the base class accepts a reply of the expected
 * length, it copies the ID bytes that follow the five-byte header into _replyPayload, and
 * ReplyPayloadToStr renders those bytes as Base64.
 */
using System;
using System.Collections.Generic;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager.ABx_Protocol
{
    public class AbxReadTagIDCommand : BaseAbxCommand, IAbxCommand 
    {
        public byte[]       MessagePacket               => _messagePacket;
        /// <summary>
        /// The size field value 3 counts the command byte plus the two timeout bytes between it and
        /// the terminator.
        /// </summary>
        private static readonly byte[] READ_ID_PACKET_SIZE = new byte[] {0x00, 0x03};
        private static readonly byte[] READ_ID_CMD = new byte[] {0x07};

        /// <summary>
        /// 007/028 Read Tag ID
        /// 
        /// Typical reply length = 8 bytes
        /// Error reply length = 7 bytes
        /// </summary>
        public AbxReadTagIDCommand()
        {
            SizeOfPayload = AbxProtocolUtils.TAG_ID_DATA_SIZE;
        }

        protected override IEnumerable<byte> ConstructMessagePacket()
        {
            foreach (byte b in PACKET_HEADER)  //2 bytes
                yield return b;
            foreach (byte b in READ_ID_PACKET_SIZE) //psd = protocol payload size = 2 bytes
                yield return b;
            foreach (byte b in READ_ID_CMD) // cmdCode = 1 byte
                yield return b;
            foreach (byte b in AbxProtocolUtils.TIMEOUT) // 2 bytes
                yield return b;
            foreach (byte b in CMD_TERMINATOR) // 1 bytes
                yield return b;
        }

        /// <summary>
        /// Reached from the base MessageReply setter only when the reply length is SizeOfPayload
        /// plus six, so on that path the source holds every byte the copy reads.
        /// </summary>
        protected override void ExtractPayloadFromReply(byte[] messageReply)
        {
            _replyPayload = new byte[SizeOfPayload];
            Array.Copy(messageReply, HEADER_SIZE, _replyPayload, 0, SizeOfPayload);
        }

        public override string ReplyPayloadToStr()
        {
            return Convert.ToBase64String(_replyPayload);
        }

        /// <summary>
        /// Always returns false
        /// </summary>
        /// <returns></returns>
        public override bool ReceivedValidReply()
        {
            return false;
        }
    }
}
