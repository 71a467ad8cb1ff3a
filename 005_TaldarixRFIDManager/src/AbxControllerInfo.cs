/*
 * Decodes the fixed-layout reply to the controller-information command into one display string per
 * field, and formats those strings for logs. The byte-array constructor reads known offsets out of
 * the payload. The parameterless constructor fills in placeholder values for an emulated
 * controller. Any field that is not parsed keeps its default "?".
 */
using System;
using System.Text;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// This object contains information about the software embedded in the RFID controller
    /// </summary>
    public class AbxControllerInfo : IAbxControllerInfo
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Smallest payload the parser accepts. The highest offset read is 25, so anything shorter
        /// is rejected before any indexing.
        /// </summary>
        private const int ABX_CONTROLLER_INFO_REPLY_LENGTH = 26;

        public string ControllerType { get; private set; } = "?";

        public string SoftwareVersion { get; private set; } = "?";

        public string SoftwareCRC { get; private set; } = "?";

        public string LoaderVersion { get; private set; } = "?";

        public string ProcessorID { get; private set; } = "?";

        public string ProcessorRFU { get; private set; } = "?";

        public string ProcessorSerialNumber { get; private set; } = "?";

        public string ProcessorInternalInformation { get; private set; } = "?";

        public string ProcessorRsMaxP { get; private set; } = "?";

        public string ProcessorInformationCRC { get; private set; } = "?";

        /// <summary>
        /// Used when no physical controller is present; only the type and serial number differ from
        /// the "?" defaults.
        /// </summary>
        public AbxControllerInfo()
        {
            ControllerType = "Emulated RFID Controller";
            ProcessorSerialNumber = "0x0000";
        }

        public AbxControllerInfo(byte[] responsePayload)
        {
            // A short payload is only logged, not thrown, so the caller gets an object whose
            // fields all read "?".
            if (responsePayload.Length < ABX_CONTROLLER_INFO_REPLY_LENGTH) 
            {
                _logger.Warn(string.Format("Not enough bytes for controller information reply; only {0} supplied",
                    responsePayload.Length));
            }
            else
            {
                // If a step throws, fields assigned before it keep their parsed values and the
                // rest stay "?".
                try
                {
                    // Byte 0 is the type code and bytes 1 to 4 hold the version; byte 5 is not
                    // read.
                    ControllerType = ByteToControllerType(responsePayload[0]);
                    SoftwareVersion = ParseSoftwareVersion(responsePayload);
                    // Both two-byte values are read in the host's byte order and printed as signed
                    // decimal. On a little-endian host, bytes 0x34 0x12 at offset 6 give "4660".
                    SoftwareCRC = BitConverter.ToInt16(responsePayload, 6).ToString();
                    LoaderVersion = BitConverter.ToInt16(responsePayload, 8).ToString();
                    // The remaining fields copy each byte as two uppercase hex digits, in payload
                    // order, behind a single "0x"; bytes 0x01 0xAB give "0x01AB".
                    ProcessorID = $"0x{responsePayload[10]:X2}{responsePayload[11]:X2}{responsePayload[12]:X2}{responsePayload[13]:X2}{responsePayload[14]:X2}";
                    ProcessorRFU = $"0x{responsePayload[15]:X2}{responsePayload[16]:X2}{responsePayload[17]:X2}";
                    ProcessorSerialNumber = $"0x{responsePayload[18]:X2}{responsePayload[19]:X2}{responsePayload[20]:X2}{responsePayload[21]:X2}";
                    ProcessorInternalInformation = $"0x{responsePayload[22]:X2}{responsePayload[23]:X2}";
                    ProcessorRsMaxP = $"0x{responsePayload[24]:X2}";
                    ProcessorInformationCRC = $"0x{responsePayload[25]:X2}";
                }
                catch (Exception e)
                {
                    _logger.Warn($"Exception while parsing response to ABx controller configuration request:{Environment.NewLine}{e}");
                }
            }
        }

        /// <summary>
        /// Builds one tab-indented line per property, with labels left-aligned in 24 columns.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sBuild = new StringBuilder();
            sBuild.AppendLine($"\t{"Controller Type",-24}: {ControllerType}");
            sBuild.AppendLine($"\t{"Software Version",-24}: {SoftwareVersion}");
            sBuild.AppendLine($"\t{"Software CRC",-24}: 0x{SoftwareCRC}");
            sBuild.AppendLine($"\t{"Loader Version",-24}: 0x{LoaderVersion}");
            sBuild.AppendLine($"\t{"Processor ID",-24}: 0x{ProcessorID}");
            sBuild.AppendLine($"\t{"Processor RFU",-24}: 0x{ProcessorRFU}");
            sBuild.AppendLine($"\t{"Processor Serial#",-24}: 0x{ProcessorSerialNumber}");
            sBuild.AppendLine($"\t{"Processor Internal",-24}: 0x{ProcessorInternalInformation}");
            sBuild.AppendLine($"\t{"Processor RsMaxP",-24}: 0x{ProcessorRsMaxP}");
            sBuild.AppendLine($"\t{"Info CRC",-24}: 0x{ProcessorInformationCRC}");
            return sBuild.ToString();
        }

        /// <summary>
        /// Maps the recognised type codes 2, 3, 4 and 11 to model labels; any other byte yields
        /// fallback text rather than an error.
        /// </summary>
        private string ByteToControllerType(byte value)
        {
            switch (value) 
            {
                case 2: return "BIS M-62_";
                case 3: return "BIS M-410_";
                case 4: return "BIS M-411_";
                case 11: return "BIS M-U-62_";
                default: return "Unexpected controller type";
            }
        }

        private string ParseSoftwareVersion(byte[] responsePayload)
        {
            return $"{responsePayload[1]:D2}.{responsePayload[2]:D2}.{responsePayload[3]:D2}.{responsePayload[4]:D2}";
        }

    }
}
