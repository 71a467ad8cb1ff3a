/*
 * Builds the ABx set-configuration command, which writes a fixed 19-byte configuration block to
 * the controller, and checks the controller's answer. The constructor assembles the packet once:
 * header, length 0x0014, command 0x36, the block, terminator. A reply counts as valid when it is
 * exactly six bytes long and its fifth byte echoes 0x36. ReplyPayloadToStr shows the whole raw
 * reply as hex.
 */
using Taldarix.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.RFIDManager.ABx_Protocol
{
    public class AbxSetControllerConfigCommand: BaseAbxCommand, IAbxCommand
    {
        // Sizes and commands as seen in FDX_M_Read_and_M_Write_Commands_and_Responses_forDevIn...1_.doc
        public static byte[] SET_CONTROLLER_CONFIG_PAYLOAD_SIZE = new byte[] { 0x00, 0x14 };
        public static byte[] SET_CONTROLLER_CONFIG_CMD = new byte[] { 0x36 };
        /// <summary>
        /// 0x14 = 20 = the command byte plus these 19 bytes, so changing this block's length
        /// requires changing SET_CONTROLLER_CONFIG_PAYLOAD_SIZE to match.
        /// </summary>
        public static byte[] SET_CONTROLLER_CONFIG_PAYLOAD = new byte[] {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x78, // tags
            0x00, 0x00, 0x00, // reserved
            0x03, // tagType
            0x03, // communicationsMode
            0x09, // options1
            0x03, // options2
            0x00  // controllerType (0x00 for M-1xx-03)
        };

        private byte _controllerType = 3;
        public AbxSetControllerConfigCommand(byte controllerType) : base()
        {
            SizeOfPayload = 0;
            _controllerType = controllerType;
            _messagePacket = this.ConstructMessagePacket().ToArray();
        }
        protected override IEnumerable<byte> ConstructMessagePacket()
        {
            foreach (var item in PACKET_HEADER)
                yield return item;
            foreach (var item in SET_CONTROLLER_CONFIG_PAYLOAD_SIZE)
                yield return item;
            foreach (var item in SET_CONTROLLER_CONFIG_CMD)
                yield return item;
            foreach (var item in SET_CONTROLLER_CONFIG_PAYLOAD)
                yield return item;
            foreach (var item in CMD_TERMINATOR)
                yield return item;
        }
        protected override void ExtractPayloadFromReply(byte[] messageReply)
        {
            _replyPayload = new byte[SizeOfPayload];
            // With SizeOfPayload 0 nothing is copied, but Array.Copy still throws if the reply is
            // null or shorter than HEADER_SIZE.
            Array.Copy(messageReply, HEADER_SIZE, _replyPayload, 0, SizeOfPayload);
        }

        public byte[] MessagePacket
        {
            get => _messagePacket;
        }
        public byte Protocol { get; protected set; }
        public override string ReplyPayloadToStr()
        {
            return MessageReply.ByteArrayToHexString(true, -1);
        }
        public override bool ReceivedValidReply()
        {
            return ( 
                (null != MessageReply) && 
                (6 == MessageReply.Length) &&
                (0x36 == MessageReply[4]) );
        }
    }
}
