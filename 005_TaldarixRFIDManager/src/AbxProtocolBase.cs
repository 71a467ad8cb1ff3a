using System;
using System.Threading.Tasks;
using Taldarix.RFIDManager.ABx_Protocol;
using Taldarix.Common;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;
using System.Linq;

namespace Taldarix.RFIDManager
{
    public abstract class AbxProtocolBase
    {
        protected readonly ILogger _logger = LoggerManager.GetLogger();

        protected byte _controllerType = 0;
        protected bool _scannerInfoRead = false; // always assume the worst; if true, and then error out
        protected int _numBadSerialNumbersEmulated = 0;

        /// <summary>
        /// Whether or not ControllerInfo.SerialNumber contains a valid serial number.
        /// (If not, we cannot authenticate cassettes.)
        /// </summary>
        public bool ScannerValidSerialNumber { get; set; } = false;

        public IAbxControllerInfo ControllerInfo { get; set; }

        public abstract bool ResetController();

        /// <summary>
        /// Executes the command and returns the payload as a string
        /// </summary>
        protected virtual string ExecuteCommand(IAbxCommand cmd, string caller, string operation)
        {
            return String.Empty;
        }

        /// <summary>
        /// Reads the tag data, and returns it to the caller as a hex safe string
        /// </summary>
        /// <returns>The tag Data encoded in a HexDataFormat string</returns>
        public string ReadTagData()
        {
            AbxReadTagDataCommand readTagDataCmd = new AbxReadTagDataCommand();
            return ExecuteCommand(readTagDataCmd, "ReadTagData()", "read RFID tag data");
        }

        /// <summary>
        /// Reads the tag ID, and returns it to the caller as a hex safe string
        /// </summary>
        public string ReadTagID()
        {
            AbxReadTagIDCommand tagIdCmd = new AbxReadTagIDCommand();
            return ExecuteCommand(tagIdCmd, "ReadTagID()", "read RFID tag ID");
        }

        /// <summary>
        /// Executes the information commands for a controller, and returns the controller information
        /// </summary>
        public IAbxControllerInfo ReadControllerInfo()
        {
            try
            {
                AbxGetControllerInfoCommand infoCmd = new AbxGetControllerInfoCommand();
                string response = ExecuteCommand(infoCmd, "ReadControllerInfo()", "read RFID controller info");
                ControllerInfo = infoCmd.ControllerInfo;
                _scannerInfoRead = infoCmd.MessageResult == AbxMessageResult.Success;

                if (_scannerInfoRead)
                {
                    _controllerType = infoCmd.ControllerType;
                    _logger.Info($"RFID controller reports type {_controllerType}");

                    ScannerValidSerialNumber = infoCmd.SerialNumber.Any(b => b != 0);

                    if (!ScannerValidSerialNumber)
                    {
                        _logger.Error("RFID Scanner controller reports invalid serial number (0x00000000)");
                    }
                    else if (_numBadSerialNumbersEmulated < InstrumentConfiguration.Taldarix_RFID_EmulatedBadSerialNumbers)
                    {
                        ++_numBadSerialNumbersEmulated;
                        _logger.Info($"Valid RFID Controller serial number, but emulating all-zeros failure: {_numBadSerialNumbersEmulated}");
                        ScannerValidSerialNumber = false;
                        throw new SonoLabRFIDException("Valid RFID Controller serial number, but emulating all-zeros failure",
                            SonoLabRFIDException.RFIDErrorType.AllZerosSerialNumber, CommError.None);
                    }
                }
                else
                {
                    ScannerValidSerialNumber = false;
                }


                if (infoCmd.MessageResult == AbxMessageResult.ReplyHasUnexpectedLength)
                    throw new SonoLabRFIDException(
                        $"Invalid number of bytes returned for RFID controller info: expected {infoCmd.GetSizeOfExpectedResponse()}, got {infoCmd.MessageReply.Length}.",
                        SonoLabRFIDException.RFIDErrorType.InvalidNumberOfBytes, CommError.None);
            }
            catch (Exception e) when (ExceptionHelpers.IsExceptionOrAggregateExceptionOfType<TimeoutException>(e))
            {
                ControllerInfo = null;
                ScannerValidSerialNumber = false;
                _logger.Error("ReadControllerInfo timed out");
            }

            return ControllerInfo;
        }

        /// <summary>
        /// Executes the read controller configuration command for a controller, and returns the results as a hex safe string
        /// </summary>
        public string ReadControllerConfiguration()
        {
            AbxGetControllerConfigCommand controllerConfigCmd = new AbxGetControllerConfigCommand(_controllerType);
            string response = ExecuteCommand(controllerConfigCmd, "ReadControllerConfiguration()", "read RFID controller configuration");
            if (controllerConfigCmd.MessageResult == AbxMessageResult.Success)
            {
                if (controllerConfigCmd.Protocol == 0)
                {
                    _logger.Info("RFID Controller using AbxFast without checksum");
                }
                else _logger.Info("RFID Controller using AbxFast with checksum");
            }
            return response;
        }

        /// <summary>
        /// Executes the write controller configuration command for a controller, and returns the results as a hex safe string
        /// </summary>
        public string WriteControllerConfiguration()
        {
            AbxSetControllerConfigCommand controllerConfigCmd = new AbxSetControllerConfigCommand(_controllerType);
            return ExecuteCommand(controllerConfigCmd, "SetControllerConfiguration()", "set RFID controller configuration");
        }

        /// <summary>
        /// We have experienced tag read responses that are missing 4-byte header, and only have 92 bytes in total.
        /// Those have been good responses, but we need to check and produce a clear warning in logs. This sort of 
        /// bug only surfaces occasionally and not reproducible on demand, and we would like to have clear evidence
        /// in logs next time it happens.
        /// </summary>
        private void WarnIfMalformedHeader(byte[] response)
        {
            if (!AbxProtocolUtils.IsResponseHeaderWellFormed(response))
            {
                _logger.Warn($"Expect "
                             + AbxProtocolUtils.PACKET_HEADER.ByteArrayToHexString()
                             + " at start of tag data read response, but get "
                             + response.ByteArrayToHexString());
            }
        }

        /// <summary>
        /// This is used as the continuation criteria for a task read
        /// </summary>
        protected bool IsCompleteResponseForTagDataRead(byte[] readResponse)
        {
            // have to get a response
            if(readResponse == null || readResponse.Length == 0) return false;

            // header must be present
            if( ! AbxProtocolUtils.HasMiniumumResponseLengthBeenReceived(readResponse) ) return false;
            WarnIfMalformedHeader(readResponse);

            // expected response length
            if(readResponse.Length == AbxProtocolUtils.READ_RESPONSE_SIZE) return true;

            // error response
            if(readResponse.Length == AbxProtocolUtils.ERROR_RESPONSE_SIZE) return true;

            // otherwise all not valid ...
            return false;
        }

        /// <summary>
        /// This is used as the continuation criteria for a task ID
        /// </summary>
        protected bool IsCompleteResponseForTagIdRead(byte[] readResponse)
        {
            // make sure header is present
            if(readResponse == null) return false;
            if (!AbxProtocolUtils.HasMiniumumResponseLengthBeenReceived(readResponse)) return false;

            WarnIfMalformedHeader(readResponse);

            // expected response length
            if (readResponse.Length == AbxProtocolUtils.READ_ID_RESPONSE_SIZE) return true;

            // error response
            if (readResponse.Length == AbxProtocolUtils.ERROR_RESPONSE_SIZE) return true;

            // otherwise all not valid ...
            return false;

        }

        /// <summary>
        /// This is used as the continuation criteria for a tag data write
        /// </summary>
        protected bool IsCompleteResponseForTagDataWrite(byte[] writeResponse)
        {
            // make sure header is present
            if(writeResponse == null) return false;
            if (!AbxProtocolUtils.HasMiniumumResponseLengthBeenReceived(writeResponse)) return false;

            WarnIfMalformedHeader(writeResponse);

            // expected response length
            if (writeResponse.Length == AbxProtocolUtils.WRITE_RESPONSE_SIZE) return true;

            // error response
            if (writeResponse.Length == AbxProtocolUtils.ERROR_RESPONSE_SIZE) return true;

            // otherwise all not valid ...
            return false;
        }

        /// <summary>
        /// Executes the Read on the MiniSeal. 
        /// </summary>
        public virtual Task<RFIDTagData> ReadTagAsync()
        {
            return Task.FromResult(new RFIDTagData()); ;
        }

        /// <summary>
        /// Executes the Read on the MiniSeal. 
        /// </summary>
        public virtual Task<string> ReadTagIDAsync()
        {
            return Task.FromResult(string.Empty);
        }

        public virtual Task WriteTagAsync(RFIDTagData tag, string tagID)
        {
            return Task.CompletedTask;
        }
    }
}
