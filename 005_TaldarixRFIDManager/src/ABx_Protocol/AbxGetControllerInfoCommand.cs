/*
 * Requests and decodes a controller information block in the ABx protocol. The base constructor
 * calls ConstructMessagePacket before this constructor body runs, so the packet is built from
 * static fields only, and SizeOfPayload is set afterwards for the base class reply handling. When
 * the base MessageReply setter gets a reply whose length equals the payload plus six overhead
 * bytes, it calls ExtractPayloadFromReply. That method strips the five-byte header, keeps the
 * payload, and pulls out the controller type, the serial number and an AbxControllerInfo.
 * ReplyPayloadToStr formats the kept payload field by field using the offset table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager.ABx_Protocol
{
    public class AbxGetControllerInfoCommand : BaseAbxCommand, IAbxCommand
    {
        /// <summary>
        /// Returns the packet array built once in the base constructor, so every call hands out the
        /// same array.
        /// </summary>
        public byte[]       MessagePacket           => _messagePacket;
        /// <summary>
        /// Stays null until a reply of the expected length has been extracted; ControllerType and
        /// SerialNumber follow the same rule.
        /// </summary>
        public IAbxControllerInfo ControllerInfo    { get; private set; }
        public byte   ControllerType                { get; protected set; } = 0;
        public byte[]       SerialNumber            { get; protected set; } = null;

        /// <summary>
        /// Big-endian size field that counts the bytes between it and the terminator, here only the
        /// command byte, which gives the six-byte packet 02 02 00 01 38 03.
        /// </summary>
        public static byte[] GET_CONTROLLER_INFO_PAYLOAD_SIZE = new byte[] { 0x00, 0x01 };

        public static byte[] GET_CONTROLLER_INFO_CMD = new byte[] { 0x38 };


        /// <summary>
        /// These offsets index _replyPayload after the header is stripped, not the raw reply. A
        /// multi-byte field runs up to the next offset: the software CRC is bytes 6-7, the
        /// processor ID bytes 10-14 and the RFU bytes 15-17.
        /// </summary>
        public static int CONTROLLER_TYPE = 0;  ///< controller type offset
        public static int MAJOR_RELEASE = 1; ///< SW major release offset
        public static int MINOR_RELEASE = 2; ///< SW minor release offset
        public static int CORRECTION_RELEASE = 3; ///< SW correction release offset
        public static int POINT_RELEASE = 4; ///< SW point release offset
        public static int CRC_FIRST_BYTE = 6; ///< SW CRC offset
        public static int LOADER_VERSION = 8; ///< Loader Version offset
        public static int PROCESSOR_ID = 10; ///< Processor Identification offset
        public static int PROCESSOR_RFU = 15; ///< Processor RFU offset
        public static int PROCESSOR_SERIAL_NUMBER = 18; ///< Processor Serial Number offset
        public static int PROCESSOR_INTERNAL_INFO = 22; ///< Processor Internal Info offset
        public static int PROCESSOR_RsMaxP = 24; ///< Processor RsMaxP offset
        public static int PROCESSOR_INFO_CRC = 25; ///< Processor Info CRC offset

        public AbxGetControllerInfoCommand()
        { 
            // Set here because the base class reads it for the expected reply length (payload plus
            // six) and to find the terminator in AddReplyBytes.
            SizeOfPayload = AbxProtocolUtils.CONTROLLER_INFO_DATA_SIZE; 
        }

        protected override IEnumerable<byte> ConstructMessagePacket()
        {

            foreach (byte b in PACKET_HEADER)  //2 bytes
                yield return b;
            foreach (byte b in GET_CONTROLLER_INFO_PAYLOAD_SIZE) // 2 bytes
                yield return b;
            foreach (byte b in GET_CONTROLLER_INFO_CMD) // 1 byte
                yield return b;
            foreach (byte b in CMD_TERMINATOR) // 1 byte
                yield return b;
        }

        /// <summary>
        /// Implements interface IAbxCommand; always returns false
        /// </summary>
        /// <returns></returns>
        public override bool ReceivedValidReply()
        {
            return false;
        }

        /// <summary>
        /// Called from the base MessageReply setter only when the reply length equals SizeOfPayload
        /// plus six, so the check below passes on that path. Otherwise the payload stays
        /// zero-filled and ControllerInfo keeps its previous value.
        /// </summary>
        protected override void ExtractPayloadFromReply(byte[] messageReply)
        {
            _replyPayload = new byte[SizeOfPayload];
            // Strictly greater than header plus payload, so at least one byte, the terminator,
            // follows the payload: for an N-byte payload a reply of N+6 passes and N+5 does not.
            if ((messageReply.Length) > HEADER_SIZE + SizeOfPayload)
            {
                Array.Copy(messageReply, HEADER_SIZE, _replyPayload, 0, SizeOfPayload);
                ControllerType = _replyPayload[CONTROLLER_TYPE];
                var serialNumBuffer = new byte[AbxProtocolUtils.CONTROLLER_PROCESSOR_SERIAL_NUMBER_SIZE];
                Array.Copy(_replyPayload, PROCESSOR_SERIAL_NUMBER, serialNumBuffer, 0, AbxProtocolUtils.CONTROLLER_PROCESSOR_SERIAL_NUMBER_SIZE);
                SerialNumber = serialNumBuffer;

                ControllerInfo = new AbxControllerInfo(_replyPayload);
            }
            else
            {
                _messageResult = AbxMessageResult.ReplyHasUnexpectedLength;
            }
        }

        public override string ReplyPayloadToStr()
        {
            StringBuilder sb = new StringBuilder("RFID Controller Info:\n");
            if (_replyPayload != null && _replyPayload.Length == SizeOfPayload)
            {
                // The base ByteToControllerType supplies the text and prints the raw value for
                // codes it does not know.
                sb.AppendLine($"\t{"Controller Type",-24}: {ByteToControllerType(_replyPayload[CONTROLLER_TYPE])}");
                // The version bytes print as four dot-separated decimals, so bytes 1, 4, 0, 2 give
                // 1.4.0.2.
                sb.AppendLine($"\t{"Software Version",-24}: {_replyPayload[MAJOR_RELEASE]}.{_replyPayload[MINOR_RELEASE]}.{_replyPayload[CORRECTION_RELEASE]}.{_replyPayload[POINT_RELEASE]}");
                sb.AppendLine($"\t{"Software CRC",-24}: 0x{_replyPayload[CRC_FIRST_BYTE]:X}{_replyPayload[CRC_FIRST_BYTE + 1]:X}");
                sb.AppendLine($"\t{"Loader Version",-24}: 0x{_replyPayload[LOADER_VERSION]:X}{_replyPayload[LOADER_VERSION + 1]:X}");
                sb.AppendLine($"\t{"Processor ID",-24}: 0x{_replyPayload[PROCESSOR_ID]:X}{_replyPayload[PROCESSOR_ID + 1]:X}{_replyPayload[PROCESSOR_ID + 2]:X}{_replyPayload[PROCESSOR_ID + 3]:X}{_replyPayload[PROCESSOR_ID + 4]:X}");
                sb.AppendLine($"\t{"Processor RFU",-24}: 0x{_replyPayload[PROCESSOR_RFU]:X}{_replyPayload[PROCESSOR_RFU + 1]:X}{_replyPayload[PROCESSOR_RFU + 2]:X}");
                sb.AppendLine($"\t{"Processor Serial#",-24}: 0x{_replyPayload[PROCESSOR_SERIAL_NUMBER]:X}{_replyPayload[PROCESSOR_SERIAL_NUMBER + 1]:X}{_replyPayload[PROCESSOR_SERIAL_NUMBER + 2]:X}{_replyPayload[PROCESSOR_SERIAL_NUMBER + 3]:X}");
                sb.AppendLine($"\t{"Processor Internal",-24}: 0x{_replyPayload[PROCESSOR_INTERNAL_INFO]:X}{_replyPayload[PROCESSOR_INTERNAL_INFO + 1]:X}");
                sb.AppendLine($"\t{"Processor RsMaxP",-24}: 0x{_replyPayload[PROCESSOR_RsMaxP]:X}");
                sb.AppendLine($"\t{"Info CRC",-24}: 0x{_replyPayload[PROCESSOR_INFO_CRC]:X}");
            }
            else
            {
                // Reached when no payload was stored, or when the stored buffer is not exactly the
                // payload size.
                sb.AppendLine($"\tNo reply received from controller");
            }

            return sb.ToString();
        }
    }
}
