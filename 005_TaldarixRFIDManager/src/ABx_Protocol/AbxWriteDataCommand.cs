/*
 * Builds the ABx command that writes a tag's data block, with its checksum, to an RFID tag. The
 * constructor takes the tag and its ID and assembles: header, length 0x0057, command 0x06, start
 * address 0x0000, block size 0x0050 (80 bytes), the AbxProtocolUtils timeout, the checksummed data
 * and the terminator. No reply payload is expected, so SizeOfPayload is 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.RFIDManager.ABx_Protocol
{
    public class AbxWriteDataCommand: BaseAbxCommand, IAbxCommand
    {
        //Write to M-10 tags uses "WriteTag" command, block size 80, start address 0x000

        static byte[] WRITE_PACKET_SIZE = new byte[] { 0x00, 0x57 };
        static byte[] WRITE_BLOCK_SIZE = new byte[] { 0x00, 0x50 };
        static byte[] WRITE_START_ADDRESS = new byte[] { 0x00, 0x00 };
        static byte[] WRITE_CMD = new byte[] { 0x06 };

        public AbxWriteDataCommand(RFIDTagData tag, string tagID)
        {
            SizeOfPayload = 0;
            _messagePacket = ConstructMessagePacket(tag, tagID).ToArray();
        }

        /// <summary>
        /// This overload is static and depends only on its arguments. The constructor builds the
        /// packet completely through it, so MessagePacket is ready as soon as the object exists.
        /// </summary>
        private static IEnumerable<byte> ConstructMessagePacket(RFIDTagData tag, string tagID)
        {
            foreach (var item in PACKET_HEADER)
                yield return item;
            foreach (var item in WRITE_PACKET_SIZE)
                yield return item;
            foreach (var item in WRITE_CMD)
                yield return item;
            foreach (var item in WRITE_START_ADDRESS)
                yield return item;
            foreach (var item in WRITE_BLOCK_SIZE)
                yield return item;
            foreach (var item in AbxProtocolUtils.TIMEOUT)
                yield return item;
            foreach (var item in AbxProtocolUtils.PopulateTagChecksum(tag, tagID))
                yield return item;
            foreach (var item in CMD_TERMINATOR)
                yield return item;
        }

        protected override IEnumerable<byte> ConstructMessagePacket()
        {
            // the base constructor calls this before the tag is known; the constructor builds the packet from the tag
            return Enumerable.Empty<byte>();
        }
        protected override void ExtractPayloadFromReply(byte[] messageReply)
        {
            _replyPayload = new byte[SizeOfPayload];
            // With a zero size nothing is copied, yet a null reply or one shorter than HEADER_SIZE
            // still makes Array.Copy throw.
            Array.Copy(messageReply, HEADER_SIZE, _replyPayload, 0, SizeOfPayload);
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
