using System.Collections.Generic;
using System.Text;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager.ABx_Protocol
{
    public class AbxReadTagDataCommand : BaseAbxCommand, IAbxCommand
    {
        public byte[]       MessagePacket               => _messagePacket;

        private static readonly byte[] READ_PACKET_SIZE = new byte[] {0x00, 0x07};
        private static readonly byte[] READ_BLOCK_SIZE = new byte[] { 0x00, 0x50 };

        private static byte[] READ_CMD = new byte[]{0x05};

        /// <summary>
        /// 007/022 Read Tag Data
        /// 
        /// 1st command to run against a Casper controller during an experiment
        /// Typical reply length = 80 bytes
        /// Error reply length = 7 bytes
        /// </summary>
        public AbxReadTagDataCommand()
        {
            SizeOfPayload = AbxProtocolUtils.TAG_DATA_SIZE;
        }

        protected override IEnumerable<byte> ConstructMessagePacket()
        {
            foreach (byte b in PACKET_HEADER)  //2 bytes
                yield return b;
            //The below is the packetSize, not the size of payload we request
            //Total packet looks like the below
            // 1st two bits = Packet size
            // 3rd bit = Command code
            //4th and 5th = Start Address
            //6th and 7th = Block Size
            //8th and 9th = Timeout
            //1 for the packet size and 1 for the command code
            foreach (byte b in READ_PACKET_SIZE)  //2 bytes
                yield return b;
            foreach (byte b in READ_CMD) // 1 byte
                yield return b;

            foreach (byte b in AbxProtocolUtils.START_ADDRESS) // 2 bytes
                yield return b;
            foreach (byte b in READ_BLOCK_SIZE) // 2 bytes
                yield return b;
            foreach (byte b in AbxProtocolUtils.TIMEOUT) // 2 bytes
                yield return b;
            foreach (byte b in CMD_TERMINATOR) // 1 bytes
                yield return b;
        }

        protected override void ExtractPayloadFromReply(byte[] messageReply)
        {
            _replyPayload = new byte[AbxProtocolUtils.TAG_DATA_SIZE];
            int available = messageReply.Length - HEADER_SIZE;
            if (available > 0)
                System.Array.Copy(messageReply, HEADER_SIZE, _replyPayload, 0, System.Math.Min(available, AbxProtocolUtils.TAG_DATA_SIZE));
        }

        /// <summary>
        /// Always returns false
        /// </summary>
        /// <returns></returns>
        public override bool ReceivedValidReply()
        {
            return false;
        }

        public override string ReplyPayloadToStr()
        {
            RFIDTagData tag = ConvertByteArrayToTag(_replyPayload);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("RFID Tag Data:");
            sb.AppendLine($"\t{"Serial Number",-24}: {tag.SerialNumber}");
            sb.AppendLine($"\t{"Lot Number",-24}: {tag.LotNumber}");
            sb.AppendLine($"\t{"Part Number",-24}: {tag.PartNumber}");
            sb.AppendLine($"\t{"Lot Company",-24}: {tag.Company}");
            sb.AppendLine($"\t{"Build Date",-24}: {tag.BuildDate}");
            sb.AppendLine($"\t{"Crypto Hash",-24}: {tag.CryptoHash}");
            return sb.ToString();
        }
    }
}
