/*
 * Builds the ABx command that asks the RFID controller for its configuration and turns the reply
 * into readable text. The constructor stores the controller type and assembles the packet once:
 * header, two-byte length 0x0002 (the command byte plus the controller-type byte), command 0x37,
 * controller type, terminator. When a reply arrives, ExtractPayloadFromReply copies the 19
 * configuration bytes after the header into _replyPayload and reads Protocol from them.
 * ReplyPayloadToStr then decodes those bytes field by field through the private ByteTo helpers,
 * but only when extraction left exactly 19 bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Taldarix.RFIDManager.ABx_Protocol
{
    public class AbxGetControllerConfigCommand: BaseAbxCommand, IAbxCommand
    {
        #region Reply Byte Indices

        /// <summary>
        /// Offsets into the 19-byte reply payload, counted after the header has been stripped; the
        /// highest, 18, is why SizeOfPayload is 19.
        /// </summary>
        public static int START_ADDRESS = 0;
        public static int BLOCK_SIZE = 2;
        public static int READ_DELAY = 4;
        public static int NODE_ID = 5;
        public static int PROTOCOL = 7;
        public static int TAG_TYPE = 8;
        public static int COMMUNICATIONS_MODE = 10;
        public static int OPTIONS1 = 11;
        public static int OPTIONS2 = 13;
        public static int CONTROLLER_TYPE = 14;
        public static int SW_VERSION_MAJOR = 15;
        public static int SW_VERSION_MINOR = 16;
        public static int SW_VERSION_CORRECTION = 17;
        public static int SW_VERSION_POINT = 18;

        #endregion

        // Sizes and commands as seen in FDX_M_Read_and_M_Write_Commands_and_Responses_forDevIn...1_.doc
        public static byte[] GET_CONTROLLER_CONFIG_PAYLOAD_SIZE = new byte[] { 0x00, 0x02 };
        public static byte[] GET_CONTROLLER_CONFIG_CMD = new byte[] { 0x37 };

        private byte _controllerType = 0; // default byte (0x00) returns information for only BIS M-xxx-03
        public AbxGetControllerConfigCommand(byte controllerType): base()
        {
            // Indices 0 to 18 must all fit, so a smaller size would make ParseSoftwareVersion
            // index past the end of the array.
            SizeOfPayload = 19; // only valid responses (pulled from the manual)
            _controllerType = controllerType;
            // The packet is built once here, so _controllerType has to be assigned first; nothing
            // later can change the bytes MessagePacket returns.
            _messagePacket = this.ConstructMessagePacket().ToArray();
        }

        protected override IEnumerable<byte> ConstructMessagePacket()
        {
            foreach (var item in PACKET_HEADER)
                yield return item;
            foreach (var item in GET_CONTROLLER_CONFIG_PAYLOAD_SIZE)
                yield return item;
            foreach (var item in GET_CONTROLLER_CONFIG_CMD)
                yield return item;
            yield return _controllerType;
            foreach (var item in CMD_TERMINATOR)
                yield return item;
        }
        protected override void ExtractPayloadFromReply(byte[] messageReply)
        {
            _replyPayload = new byte[SizeOfPayload];

            // Strictly greater: the reply must hold the header, all 19 payload bytes and at least
            // one more byte, or it is treated as the wrong length. With a header of h bytes, a
            // reply of h + 19 bytes is rejected and h + 20 is accepted.
            if (messageReply.Length > HEADER_SIZE + SizeOfPayload)
            {
                Array.Copy(messageReply, HEADER_SIZE, _replyPayload, 0, SizeOfPayload);

                Protocol = _replyPayload[PROTOCOL];
            }
            else
            {
              // Clearing the payload makes ReplyPayloadToStr print the no-reply line instead of
              // decoding the zero-filled array allocated above; Protocol keeps whatever value it
              // had before.
              _replyPayload = null;
              _messageResult = AbxMessageResult.ReplyHasUnexpectedLength;
            }
        }
        
        public byte[] MessagePacket
        {
            get => _messagePacket;
        }
        public byte Protocol { get; protected set; }
        public override string ReplyPayloadToStr()
        {
            StringBuilder sb = new StringBuilder("RFID Controller Configuration:\n");

            // Both checks matter: null covers a rejected or missing extraction, and the length
            // check guarantees that index 18 exists. Bytes 1, 3, 6, 9 and 12 are not printed.
            if (_replyPayload != null && _replyPayload.Length == SizeOfPayload)
            {
                sb.AppendLine($"\t{"Start Address (Continuous Mode)",-32}: {_replyPayload[START_ADDRESS]}");
                sb.AppendLine($"\t{"Block Size (Continuous Mode)",-32}: {_replyPayload[BLOCK_SIZE]}");
                sb.AppendLine($"\t{"Read Delay (Continuous Mode)",-32}: {_replyPayload[READ_DELAY]}");
                sb.AppendLine($"\t{"Node ID",-32}: {_replyPayload[NODE_ID]}");
                sb.AppendLine($"\t{"Protocol",-32}: {ByteToProtocol(_replyPayload[PROTOCOL])}");
                sb.AppendLine($"\t{"Tag Type",-32}: {ByteToTagType(_replyPayload[TAG_TYPE])}");
                sb.AppendLine($"\t{"Communications Mode",-32}: {ByteToCommunicationsMode(_replyPayload[COMMUNICATIONS_MODE])}");
                sb.AppendLine($"\t{"Options1",-32}: {ByteToOptions1(_replyPayload[OPTIONS1])}");
                sb.AppendLine($"\t{"Options2",-32}: {ByteToOptions2(_replyPayload[OPTIONS2])}");
                sb.AppendLine($"\t{"Controller Type",-32}: {BaseAbxCommand.ByteToControllerType(_replyPayload[CONTROLLER_TYPE])}");
                sb.AppendLine($"\t{"Software Version",-32}: {ParseSoftwareVersion(_replyPayload)}");
            }
            else
            {
                sb.AppendLine("\tNo reply received from controller");
            }

            return sb.ToString();
        }
        public override bool ReceivedValidReply()
        {
            return false;
        }
        /// <summary>
        /// Only 0x00 and 0x01 have names; any other protocol byte gets the fallback text.
        /// </summary>
        private string ByteToProtocol(byte value)
        {
            switch (value)
            {
                case 0x00:
                    return "ABx Fast without checksum";
                case 0x01:
                    return "ABx Fast with checksum";
            }

            return "Unexpected protocol configuration";
        }
        /// <summary>
        /// Only tag-type codes 1, 3, 5 and 6 are named; 0, 2, 4 and anything above 6 fall through
        /// to the fallback.
        /// </summary>
        private string ByteToTagType(byte value)
        {
            switch (value)
            {
                case 0x01:
                    return "BIS M-1__-03_";
                case 0x03:
                    return "BIS M-1__-07_";
                case 0x05:
                    return "BIS M-1__-10_";
                case 0x06:
                    return "BIS M-1__-12_";
            }

            return "Unexpected tag type";
        }
        private String ByteToCommunicationsMode(byte value)
        {
            Int32 bitMask;
            Int32 customBit;
            Int32 baudBit;
            StringBuilder sb = new StringBuilder();

            // Bits 7–6 choose the interface, bit 3 the XON/XOFF flag and bits 2–0 the baud rate;
            // bits 5–4 are ignored. Example: 0x49 gives bitMask 1 (RS232/USB), customBit 0x08
            // (enabled) and baudBit 1 (19200 baud).
            bitMask = (value & 0xC0) >> 6;
            customBit = value & 0x08;
            baudBit = value & 0x07;

            switch (bitMask)
            {
                case 0x00:
                    sb.Append("RS422".PadRight(10));
                    break;
                case 0x01:
                    sb.Append("RS232/USB".PadRight(10));
                    break;
                case 0x02:
                    sb.Append("RS485".PadRight(10));
                    break;
                case 0x03:
                    sb.Append("other".PadRight(10));
                    break;
                default:
                    sb.Append("???".PadRight(10));
                    break;
            }

            if ( customBit == 0 )
            {
                sb.Append("XON/XOFF disabled".PadRight(20));
            }
            else
            {
                sb.Append("XON/XOFF enabled".PadRight(20));
            }

            // Codes 5 to 7 have no rate and print "??? baud".
            switch (baudBit)
            {
                case 0x00:
                    sb.Append("9600 baud".PadRight(20));
                    break;
                case 0x01:
                    sb.Append("19200 baud".PadRight(20));
                    break;
                case 0x02:
                    sb.Append("38400 baud".PadRight(20));
                    break;
                case 0x03:
                    sb.Append("57600 baud".PadRight(20));
                    break;
                case 0x04:
                    sb.Append("115200 baud".PadRight(20));
                    break;
                default:
                    sb.Append("??? baud".PadRight(20));
                    break;
            }

            return sb.ToString();
        }
        private String ByteToOptions1(byte value)
        {
            Int32 bitMask;
            Int32 bitContRead;
            Int32 bitTagPresence;
            Int32 bitToggleRF;
            StringBuilder sb = new StringBuilder();

            // Bit 0 sets tag-ID byte order, and bits 5, 6 and 7 the continuous-read, tag-presence
            // and toggle-RF flags; bits 1–4 are not decoded. Example: 0x09 gives LSB first with
            // the other three flags off.
            bitMask = value & 0x01;
            bitContRead = value & 0x020;
            bitTagPresence = value & 0x040;
            bitToggleRF = value & 0x080;
            
            if ( bitMask  == 0 )
            {
                // Both byte-order texts are 19 characters, more than the width of 16; PadRight
                // never truncates, so they are appended whole and the next column shifts right.
                sb.Append("Tag IDs - MSB First".PadRight(16));
            } 
            else
            {
                sb.Append("Tag IDs - LSB First".PadRight(16));
            }

            if (bitContRead == 0)
            {
                sb.Append("not Continuous Read mode".PadRight(26));
            }
            else
            {
                sb.Append("Continuous Read mode".PadRight(26));
            }

            if (bitTagPresence == 0)
            {
                sb.Append("Tag Presence OFF".PadRight(16));
            }
            else
            {
                sb.Append("Tag Presence ON".PadRight(16));
            }

            if (bitToggleRF == 0)
            {
                sb.Append("not Toggle RF".PadRight(16));
            }
            else
            {
                sb.Append("Toggle RF".PadRight(16));
            }

            return sb.ToString();
        }
        private String ByteToOptions2(byte value)
        {
            Int32 bitMask;
            Int32 bitErrCodes;
            StringBuilder sb = new StringBuilder();

            // Bit 0 selects 4-byte Mifare tag IDs and bit 1 legacy error codes; 0x03 turns both
            // on, and the other bits are ignored.
            bitMask = value & 0x01;
            bitErrCodes = value & 0x02;

            if (bitMask == 0)
            {
                sb.Append("normal Tag IDs".PadRight(16));
            }
            else
            {
                sb.Append("4-byte Tag IDs (Mifare)".PadRight(16));
            }

            if (bitErrCodes == 0)
            {
                sb.Append("normal Error Codes".PadRight(20));
            }
            else
            {
                sb.Append("Legacy Error Codes".PadRight(20));
            }

            return sb.ToString();
        }
        private String ParseSoftwareVersion(byte[] readResponse)
        {
            return String.Format("{0:D2}.{1:D2}.{2:D2}.{3:D2}",
                readResponse[SW_VERSION_MAJOR], readResponse[SW_VERSION_MINOR],
                readResponse[SW_VERSION_CORRECTION], readResponse[SW_VERSION_POINT]);
        }
    }
}
