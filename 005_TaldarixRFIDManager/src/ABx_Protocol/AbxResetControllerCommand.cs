/*
 * Builds the ABx reset-controller command: header, length 0x0001, the single command byte 0x35 and
 * the terminator. It carries no argument and expects no payload back, so SizeOfPayload is 0,
 * ExtractPayloadFromReply does nothing and ReplyPayloadToStr returns an empty string.
 */
using System;
using System.Collections.Generic;

namespace Taldarix.RFIDManager.ABx_Protocol
{
    public class AbxResetControllerCommand: BaseAbxCommand, IAbxCommand
    {
        /// <summary>
        /// The length counts only the command byte, since reset takes no argument.
        /// </summary>
        static byte[] RESET_CONTROLLER_SIZE = new byte[] { 0x00, 0x01 };
        static byte[] RESET_CMD = new byte[] { 0x35 };

        public AbxResetControllerCommand()
        {
            SizeOfPayload = 0;
        }
        protected override IEnumerable<byte> ConstructMessagePacket()
        {
            foreach (var item in PACKET_HEADER)
                yield return item;
            foreach (var item in RESET_CONTROLLER_SIZE)
                yield return item;
            foreach (var item in RESET_CMD)
                yield return item;
            foreach (var item in CMD_TERMINATOR)
                yield return item;
        }
        protected override void ExtractPayloadFromReply(byte[] messageReply)
        {
        }

        public byte[] MessagePacket
        {
            get => _messagePacket;
        }

        public override string ReplyPayloadToStr()
        {
            return String.Empty;
        }
        public override bool ReceivedValidReply()
        {
            return false;
        }
    }
}
