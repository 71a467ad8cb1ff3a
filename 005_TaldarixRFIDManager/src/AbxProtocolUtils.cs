using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System;

namespace Taldarix.RFIDManager
{
    public class AbxProtocolUtils
    {
        // Number of data bytes a tag contains
        public const int TAG_DATA_SIZE = 80;

        // Command error codes
        public const byte ERROR_FLAG = 0xFF;
        public const byte ERROR_FLAG_BYTE = 4;
        public const byte ERROR_CODE_BYTE = 5;

        // Fill tag operation failed
        public const byte ERR_FILL_TAG_FAILED = 4;
        // Read data command failed
        public const byte ERR_READ_DATA_FAILED = 5;
        // Write data command failed
        public const byte ERR_WRITE_DATA_FAILED = 6;
        // Read ID (search) command failed
        public const byte ERR_SEARCH_FAILED = 7;
        // Command contained a syntax error
        public const byte ERR_INVALID_SYNTAX = 33;
        // Invalid or unsupported tag type or RF command
        public const byte ERR_INVALID_TAG_TYPE = 35;
        // Log tag block operation failed
        public const byte ERR_LOCK_FAILED = 39;
        // Generic internal controller error / buffer overflow
        public const byte ERR_INTERNAL_CONTROLLER_ERROR_BUFFER_OVERFLOW = 48;
        // Invalid controller type when setting configuration
        public const byte ERR_INVALID_CONTROLLER_TYPE = 49;
        // Invalid tag programming address in command
        public const byte ERR_INVALID_ADDRESS = 50;
        // Cyclic redundancy check error
        public const byte ERR_CRC = 51;
        // Attempted to write new S/W with invalid version
        public const byte ERR_SW_VERSION = 52;
        // Hardware key pressed or jumper installed on startup
        public const byte ERR_HW_RESET = 53;
        // Controller configuration NOT written
        public const byte ERR_SET_CONFIG = 54;
        // Controller configuration NOT read
        public const byte ERR_GET_CONFIG = 55;

        // Number of data bytes a TAG ID contains
        public static int TAG_ID_DATA_SIZE = 8;
        // Number of data bytes a controller configuration contains
        public static int CONTROLLER_CONFIG_DATA_SIZE = 4;

        // Protocol overhead payload size for header and command terminator
        public static int HEADER_SIZE = 5;
        public static byte[] CMD_TERMINATOR = {0x03};
        public static int REPLY_OVERHEAD = HEADER_SIZE + CMD_TERMINATOR.Length;

        // Protocol overhead payload sizes for various reply types
        public static int WRITE_RESPONSE_SIZE = 6;
        public static int READ_RESPONSE_SIZE = 86;
        public static int READ_ID_RESPONSE_SIZE = 14;
        public static int READ_CONTROLLER_CONFIG_RESPONSE_SIZE = 25;
        public static int READ_CONTROLLER_INFO_RESPONSE_SIZE = 32;
        public static int RESET_CONTROLLER_RESPONSE_SIZE = 5;

        // Byte representations of custom commands
        public static byte[] PACKET_HEADER = {0x02, 0x02};
        public static byte[] START_ADDRESS = {0x00, 0x00};
        public static byte[] BLOCK_SIZE = {0x00, 0x50};
        public static byte[] TIMEOUT = {0x07, 0xD0};

        // ABX RFID Scanner packet size information (command)
        public static byte[] WRITE_PACKET_SIZE = {0x00, 0x57};
        public static byte[] READ_PACKET_SIZE = {0x00, 0x07};
        public static byte[] READ_ID_PACKET_SIZE = {0x00, 0x03};
        public static byte[] READ_CONTROLLER_CONFIG_PACKET_SIZE = {0x00, 0x02};
        public static byte[] READ_CONTROLLER_INFO_PACKET_SIZE = {0x00, 0x01};
        public static byte[] RESET_CONTROLLER_SIZE = {0x00, 0x01};

        // ABX RFID Scanner command representations
        public static byte[] READ_CMD = {0x05};
        public static byte[] WRITE_CMD = {0x06};
        public static byte[] READ_ID_CMD = {0x07};
        public static byte[] RESET_CONTROLLER_CMD = {0x35};
        public static byte[] READ_CONTROLLER_CONFIG_CMD = {0x37};
        public static byte[] READ_CONTROLLER_INFO_CMD = {0x38};

        // Number of data bytes in the controller info data.
        public static int CONTROLLER_INFO_DATA_SIZE = 26;

        // Byte indexes for information returned from the controller info command.
        public static int CONTROLLER_PROCESSOR_SERIAL_NUMBER_SIZE = 4;
        public static int CONTROLLER_INFO_CONTROLLER_TYPE = 0;
        public static int CONTROLLER_INFO_MAJOR_RELEASE = 1;
        public static int CONTROLLER_INFO_MINOR_RELEASE = 2;
        public static int CONTROLLER_INFO_CORRECTION_RELEASE = 3;
        public static int CONTROLLER_INFO_POINT_RELEASE = 4;
        public static int CONTROLLER_INFO_CRC_FIRST_BYTE = 6;
        public static int CONTROLLER_LOADER_VERSION = 8;
        public static int CONTROLLER_PROCESSOR_ID = 10;
        public static int CONTROLLER_PROCESSOR_RFU = 15;
        public static int CONTROLLER_PROCESSOR_SERIAL_NUMBER = 18;
        public static int CONTROLLER_PROCESSOR_INTERNAL_INFO = 22;
        public static int CONTROLLER_PROCESSOR_RsMaxP = 24;
        public static int CONTROLLER_PROCESSOR_INFO_CRC = 25;
        public static int CONFIG_DATA_SIZE = 19;
        public static int CONTROLLER_CONFIG_PROTOCOL = 7;

        // Bytes specifying the type of controllers.
        public static byte CONTROLLER_TYPE_BIS_M62 = 2;
        public static byte CONTROLLER_TYPE_BIS_M410 = 3;
        public static byte CONTROLLER_TYPE_BIS_M411 = 4;
        public static byte CONTROLLER_TYPE_BIS_Mu62 = 11;

        // Number of bytes in the E709 error response to command sent.
        public static int ERROR_RESPONSE_SIZE = 7;

        
        /// <summary>
        /// Packet = PACKET_HEADER | packetSize | cmd | [controllerType] | [START_ADDRESS | BLOCK_SIZE] | [TIMEOUT] | [cmdData] | terminator
        /// </summary>
        public static IEnumerable<byte> CreateCmdPacket(byte[] packetSize, byte[] cmd, bool readWriteCmd = true, bool timeout = true, byte[] cmdData = null, byte controllerType = 0)
        {
            foreach (var header in PACKET_HEADER)
                yield return header;

            foreach (var size in packetSize)
                yield return size;
            
            foreach (var c in cmd)
                yield return c;

            if (cmd == READ_CONTROLLER_CONFIG_CMD) 
                yield return controllerType;

            // On read/write operations, a start address and block length are specified
            if (readWriteCmd)
            {
                foreach (var address in START_ADDRESS)
                    yield return address;

                foreach (var size in BLOCK_SIZE)
                    yield return size;
            }

            // Most commands have a timeout specified
            if (timeout)
            {
                foreach (var t in TIMEOUT)
                    yield return t;
            }

            // Write tag command has data appended
            if (cmdData != null)
            {
                foreach (var d in cmdData)
                    yield return d;
            }

            foreach (var t in CMD_TERMINATOR)
                yield return t;
        }

        /// <summary>
        /// Generate a CRYPTO 256 hash from array data
        /// </summary>
        public static byte[] PopulateTagCryptoHash(byte[] tag, string tagID)
        {
            byte[] cryptoTag;
            byte[] tagIDByteArray = Convert.FromBase64String(tagID);
            byte[] fromTag  = (new List<byte>(tag)).GetRange(0, tag.Length - 32).ToArray();
            byte[] cryptoHash = AbxProtocolUtils.CreateCryptoHash(fromTag, tagIDByteArray);
            cryptoTag = fromTag.Concat(cryptoHash).ToArray();

            return cryptoTag;
        }

        /// <summary>
        /// Generate a CRYPTO 256 hash from tag struct
        /// </summary>
        public static byte[] PopulateTagChecksum(RFIDTagData tag, string tagID)
        {
            return PopulateTagCryptoHash(ConvertTagToByteArray(tag), tagID);
        }

        /// <summary>
        /// Creates a CRYPTO 256 hash
        /// </summary>
        public static byte[] CreateCryptoHash(byte[] tag, byte[] tagIDArray)
        {
            byte[] cryptoHash;
            byte[] tagWithTagIdArray = tag.Concat(tagIDArray).ToArray();
            cryptoHash = AbxProtocolUtils.CalculateHash256(tagWithTagIdArray);

            return cryptoHash;
        }

        /// <summary>
        /// Creates a CRYPTO 256 hash
        /// </summary>
        public static byte[] CreateCryptoHash(RFIDTagData tag, byte[] tagIDArray)
        {
            return CreateCryptoHash(ConvertTagToByteArray(tag), tagIDArray);
        }

        /// <summary>
        /// Serializes byte array to tag struct
        /// </summary>
        public static RFIDTagData ConvertByteArrayToTag(byte[] array)
        {
            return (RFIDTagData)PACKET_FUNCTIONS.ByteArrayToStructure(array, typeof(RFIDTagData));
        }

        /// <summary>
        /// Serializes tag struct to byte array
        /// </summary>
        public static byte[] ConvertTagToByteArray(RFIDTagData tag)
        {
            return PACKET_FUNCTIONS.StructureToByteArray(tag);
        }

        /// <summary>
        /// Returns a 256 hash from array data
        /// </summary>
        public static byte[] CalculateHash256(byte[] data)
        {
            byte[] hash;

            using (SHA256 sha = SHA256.Create())
                hash = sha.ComputeHash(data);

            return hash;
        }
        

        #region Packet Validation

        public static bool HasMiniumumResponseLengthBeenReceived(byte[] response)
        {
            if (response == null || response.Length < AbxProtocolUtils.PACKET_HEADER.Length)
            {
                return false;
            }
            return true;
        }

        public static bool IsResponseHeaderWellFormed(byte[] response)
        {
            if (response == null || response.Length < AbxProtocolUtils.PACKET_HEADER.Length)
            {
                return false;
            }
            if (response[0] != AbxProtocolUtils.PACKET_HEADER[0])
            {
                return false;
            }
            if (response[1] != AbxProtocolUtils.PACKET_HEADER[1])
            {
                return false;
            }
            return true;
        }

        public static bool IsResponseWellFormed(byte[] response)
        {
            // Validate the packet header
            if (!IsResponseHeaderWellFormed(response))
            {
                return false;
            }

            //Check end marker retrived is a 3
            int iendMarker = response.Length - 1;
            if (response[iendMarker] != AbxProtocolUtils.CMD_TERMINATOR[0])
            {
                return false;
            }

            return true;
        }

        public static int ScanForPacketHeader(byte[] response)
        {
            if (response == null || response.Length < AbxProtocolUtils.PACKET_HEADER.Length)
            {
                return -1;
            }

            for (int index = 0; index <= response.Length - 2; index++)
            {
                if (response[index] == AbxProtocolUtils.PACKET_HEADER[0] &&
                    response[index + 1] == AbxProtocolUtils.PACKET_HEADER[1])
                {
                    return index;
                }
            }

            return -1;
        }

        public static bool IsResponseScannerError(byte[] response)
        {
            if (null != response)
            {
                if (response.Length == AbxProtocolUtils.ERROR_RESPONSE_SIZE)
                {
                    if ((response[AbxProtocolUtils.ERROR_FLAG_BYTE] & AbxProtocolUtils.ERROR_FLAG) == AbxProtocolUtils.ERROR_FLAG)
                        return true;
                }
            }
            return false;
        }

        #endregion

        #region Device Error messages

        public static string AbxError(byte errorCode)
        {
            switch (errorCode)
            {
                case ERR_FILL_TAG_FAILED:
                    return "Fill operation failed";
                case ERR_READ_DATA_FAILED:
                    return "Read Data command failed";
                case ERR_WRITE_DATA_FAILED:
                    return "Write Data command failed";
                case ERR_SEARCH_FAILED:
                    return "Read Tag ID / Tag Search Command failed (Tag not found)";
                case ERR_INVALID_SYNTAX:
                    return "Command contained a syntax error";
                case ERR_INVALID_TAG_TYPE:
                    return "Invalid or Unsupported Tag Type or RF Command";
                case ERR_LOCK_FAILED:
                    return "Log Tag Block Operation Failed";
                case ERR_INTERNAL_CONTROLLER_ERROR_BUFFER_OVERFLOW:
                    return "Generic Internal Controller Error / Buffer Overflow";
                case ERR_INVALID_CONTROLLER_TYPE:
                    return "Invalid Controller Type when setting configuration";
                case ERR_INVALID_ADDRESS:
                    return "Invalid Tag Programming Address in command";
                case ERR_CRC:
                    return "Cyclic Redundancy Check Error";
                case ERR_SW_VERSION:
                    return "Invalid Software Version";
                case ERR_HW_RESET:
                    return "Invalid Hardware Reset";
                case ERR_SET_CONFIG:
                    return "Controller Configuration not Written";
                case ERR_GET_CONFIG:
                    return "Controller Configuration not Read";
                default:
                    return $"{errorCode:X2}";
            }
        }

        #endregion
    }
}
