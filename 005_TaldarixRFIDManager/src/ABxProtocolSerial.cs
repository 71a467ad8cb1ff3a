using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.RFIDManager.ABx_Protocol;
using System;
using System.Linq;
using System.Threading.Tasks;
using static Taldarix.Common.ByteArrayExtensionMethods;

namespace Taldarix.RFIDManager
{
    public partial class ABxProtocolSerial : AbxProtocolBase, IAbxProtocolIO
    {
        #region fields
        private InstrumentComm _instrumentComm = new InstrumentComm();
        private bool _portInitialized = false;
        private bool _portOpen = false;
        private volatile bool _abortReplyRead = false;

        private const int NUM_TRANSMIT_RETRIES = 3;
        private const int WAIT_BETWEEN_XMIT_AND_READ = 1000;

        #endregion

        #region public methods

        /// <summary>
        /// Search the COM ports available on the system for one that will respond appropriately to an RFID controller
        /// (or read reply) request.
        /// </summary>
        /// <returns>Returns the port name if the controller is discovered on one of the ports, else an empty string</returns>
        public async Task<string> DiscoverConnectedScanner()
        {
            _logger.Info("DiscoverConnectedScanner:");

            /// - get available ports list
            string[] portList = PortManager.SystemPorts;
            if (portList.Length == 0)
                throw new NoSerialPortsDetectedException("No serial ports detected on system while trying to connect to RFID.\n\nCheck that RFID cables are connected, and RFID has power.");

            /// - try the port last used 
            string lastPortUsed = InstrumentConfiguration.RFID_Serial_Port;
            if (!string.IsNullOrEmpty(lastPortUsed))
            {
                if (await TryConnect(lastPortUsed, true))
                {
                    return lastPortUsed;
                }

                // no don't start over,  just connect to some other port
                // it's probably the last task still running we don't want to interrupt
                PortManager.PortInUse[lastPortUsed] = false;
            }

            _logger.Info($"Searching COM ports for RFID scanner...");
            foreach (string port in portList)
            {
                // no dups
                if (port == lastPortUsed)
                {
                    continue;
                }

                // try to connect
                if (await TryConnect(port, false))
                {
                    // Save this port when updating configuration file.
                    try
                    {
                        _logger.Info($"...DiscoverConnectedScanner() returning " + port);
                        InstrumentConfiguration.RFID_Serial_Port = port;
                        SaveLastPortUsed(port);
                        return port;
                    }
                    catch (Exception e)
                    {
                        _logger.Error($"Exception while updating RFID configuration:{Environment.NewLine}{e}", e);
                        return port;
                    }
                }
            }

            // no success:
            _logger.Info("...DiscoverConnectedScanner() failed to find RFID scanner");
            return string.Empty;
        }

        private void SaveLastPortUsed(string rfidPort)
        {
            try
            {
                var customConfigFile = CustomConfigFile.CreateCustomConfigFile(Standards.Instance.SonoLab10ConfigFile);
                if (customConfigFile == null)
                {
                    _logger.Error("Unable to open custom configuration file: " + Standards.Instance.SonoLab10ConfigFile);
                    return;
                }
                customConfigFile.UpdateSetting("RFID_Serial_Port", rfidPort);
            }
            catch (Exception e)
            {
                _logger.Error("Exception while trying to open custom configuration file: " + Standards.Instance.SonoLab10ConfigFile, e);
            }
        }

        protected override string ExecuteCommand(IAbxCommand cmd, string caller, string operation)
        {
            if (!_instrumentComm.Write(cmd.MessagePacket))
            {
                return string.Empty;
            }

            // wait to give scanner a chance to respond
            System.Threading.Thread.Sleep(WAIT_BETWEEN_XMIT_AND_READ);

            // read available data as one string
            try
            {
                _abortReplyRead = false;
                var t = ReadReplyAsync(cmd, operation);
                var success = t.Wait(TimeSpan.FromSeconds(2)); // wait for the reply to be read
                if (!success)
                {
                    _abortReplyRead = true;
                    t.Wait();
                    throw new TimeoutException($"No complete reply received during {operation}");
                }
            }
            catch (Exception ex) when (ex.IsExceptionOrAggregateExceptionOfType<TimeoutException>())
            {
                cmd.MessageResult = AbxMessageResult.ReplyTimeout;
                _logger.Error($"Timeout during {caller}:{Environment.NewLine}{ex}", ex);
            }
            catch (Exception e)
            {
                cmd.MessageResult = AbxMessageResult.OtherException;
                _logger.Error($"Exception in {caller}:{Environment.NewLine}{e}", e);
            }

            // Check the result
            switch (cmd.MessageResult)
            {
                case AbxMessageResult.Success:
                    {
                        break;
                    }
                default:
                    {
                        throw new SonoLabRFIDException($"Failed to {operation}")
                        {
                            RFIDCommError = CommError.ReceiveError,
                            RFIDError = SonoLabRFIDException.RFIDErrorType.NotConnected
                        };
                    }
            }
            return cmd.ReplyPayloadToStr();
        }

        /// <summary>
        /// Read reply until result indicates timeout or eof.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="operation"></param>
        /// <returns></returns>
        private Task<bool> ReadReplyAsync(IAbxCommand cmd, string operation)
        {
            return Task.Run(() =>
            {
                try
                {
                    byte[] replyBytes;
                    do
                    {
                        replyBytes = _instrumentComm.Read(100);
                        cmd.AddReplyBytes(replyBytes);
                    } while (cmd.MessageResult == AbxMessageResult.PendingReply && !_abortReplyRead);

                    return true;
                }
                catch (Exception ex) when (ex.IsExceptionOrAggregateExceptionOfType<TimeoutException>())
                {
                    cmd.MessageResult = AbxMessageResult.ReplyTimeout;
                    _logger.Error($"Timeout in {operation}:{Environment.NewLine}{ex}", ex);
                }
                catch (Exception e)
                {
                    cmd.MessageResult = AbxMessageResult.OtherException;
                    _logger.Error($"Exception in {operation}:{Environment.NewLine}{e}", e);
                    return false;
                }
                return false;
            });
        }


        #region IAbxProtocolIO

        /// <summary>
        /// Port is open?
        /// </summary>
        public bool PortIsOpen
        {
            get
            {
                if (!_portInitialized)
                {
                    return false;
                }
                else if (!_portOpen)
                {
                    return false;
                }
                else
                {
                    return _instrumentComm.Port.IsOpen;
                }
            }
        }

        /// <summary>
        /// The serial port name being used for RFID communication
        /// </summary>
        public string PortName
        {
            get
            {
                if (!_portInitialized)
                {
                    return string.Empty;
                }
                else if (!_portOpen)
                {
                    return string.Empty;
                }
                else
                {
                    return _instrumentComm.Port.PortName;
                }
            }
        }

        /// <summary>
        /// Close down the port and communication.
        /// </summary>
        public void Shutdown()
        {
            _portOpen = false;
            _portInitialized = false;
            _instrumentComm.ClosePort();
        }

        /// <summary>
        /// Reset the RFID controller so it is reinitialized, and any bad states due to power issues are cleared
        /// (such as a bad serial number of zero'es)
        /// </summary>
        /// <returns>True if successful, else False</returns>
        public override bool ResetController()
        {
            var cmd = new AbxResetControllerCommand();
            this.ExecuteCommand(cmd, "ResetController()", "reset RFID controller");
            return cmd.MessageResult == AbxMessageResult.Success;
        }

        /// <summary>
        /// Read tag data from the instrument comm
        /// </summary>
        /// <returns></returns>
        public override async Task<RFIDTagData> ReadTagAsync()
        {
            _logger.Info("ReadTagAsync(RFIDTag)");
            byte[] readResponse = null;
            var numRetries = NUM_TRANSMIT_RETRIES;
            var tag = new RFIDTagData();
            var readError = false;

            var readCmd = AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.READ_PACKET_SIZE,
                AbxProtocolUtils.READ_CMD, true, true).ToArray();

            do
            {
                // decrement retries
                numRetries--;

                // Send the read command
                _instrumentComm.Write(readCmd);
                // Wait briefly for response to finish
                System.Threading.Thread.Sleep(WAIT_BETWEEN_XMIT_AND_READ);

                try
                {
                    readError = false;
                    _logger.Info($"invoke ReadAsync({AbxProtocolUtils.READ_RESPONSE_SIZE})");
                    readResponse = await _instrumentComm.ReadAsync(
                        AbxProtocolUtils.READ_RESPONSE_SIZE, IsCompleteResponseForTagDataRead);

                    // Check for a complete well formed response
                    if (AbxProtocolUtils.IsResponseHeaderWellFormed(readResponse))
                    {
                        break;  // exit while(numRetries)
                    }

                    _logger.Warn("Response for tag from scanner has truncated header.");
                    _logger.Warn(readResponse.ByteArrayToHexString(true, readResponse.Length));
                }
                catch
                {
                    // don't break out to allow another retry
                    readError = true;
                }

                // ready for another retry
            } while (numRetries > 0);

            // Check for a failure response, or for a scanner read error and bail out
            if ((readResponse == null) || (readResponse.Length == AbxProtocolUtils.ERROR_RESPONSE_SIZE) || readError)
            {
                throw new SonoLabRFIDException("Failed to read tag ID")
                {
                    RFIDCommError = CommError.ReceiveError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.NotConnected
                };
            }

            // Error checks are done in the tag conversion (to catch bad checksums as well)

            // Format the bytes according to the protocol requirements.
            byte[] tagData = new byte[AbxProtocolUtils.TAG_DATA_SIZE];
            if (readResponse.Length >= (AbxProtocolUtils.HEADER_SIZE + AbxProtocolUtils.TAG_DATA_SIZE))
            {
                Array.Copy(readResponse, AbxProtocolUtils.HEADER_SIZE, tagData, 0, AbxProtocolUtils.TAG_DATA_SIZE);
            }
            else
            {
                // Something still went wrong
                _logger.Warn($"Unexpected response length in RFID read tag: {readResponse.Length} bytes\t{readResponse.ByteArrayToHexString(true, readResponse.Length)}");
            }

            // Convert and return
            tag = AbxProtocolUtils.ConvertByteArrayToTag(tagData);
            _logger.Info("...ReadTagAsync() read tag serial number " + tag.SerialNumber + ", part number " + tag.PartNumber);
            return tag;
        }

        /// <summary>
        /// Read tag ID from the instrument comm
        /// </summary>
        /// <returns></returns>
        public override async Task<string> ReadTagIDAsync()
        {
            _logger.Info($"ReadTagIDAsync()");
            bool exceptionWhileReading = false;
            byte[] readResponse = null;
            var numRetries = NUM_TRANSMIT_RETRIES;

            string tagID = string.Empty;

            var readCmd = AbxProtocolUtils.CreateCmdPacket(
                AbxProtocolUtils.READ_ID_PACKET_SIZE,
                AbxProtocolUtils.READ_ID_CMD, false, true).ToArray();

            do
            {
                // decrement retries
                numRetries--;

                // Send the read command
                _instrumentComm.Write(readCmd);
                System.Threading.Thread.Sleep(WAIT_BETWEEN_XMIT_AND_READ);

                try
                {
                    exceptionWhileReading = false;
                    readResponse = await _instrumentComm.ReadAsync(
                        AbxProtocolUtils.READ_ID_RESPONSE_SIZE, IsCompleteResponseForTagIdRead);
                }
                catch
                {
                    // don't break out here.  Let it retry.
                    exceptionWhileReading = true;
                    continue;
                }

                // Check for a complete well formed response
                if (AbxProtocolUtils.IsResponseHeaderWellFormed(readResponse))
                {
                    break;  // exit while(numRetries)
                }
                else if (readResponse.Length > 0)
                {
                    _logger.Warn($"Response for tagID from scanner has truncated header.");
                    _logger.Warn(readResponse.ByteArrayToHexString(true, readResponse.Length));
                }

                // Readd another retry
            } while (numRetries > 0);

            // Check for a scanner error response
            if (!exceptionWhileReading && AbxProtocolUtils.IsResponseScannerError(readResponse))
            {
                throw new SonoLabRFIDException("Failed to read tag ID: " + AbxProtocolUtils.AbxError(readResponse[AbxProtocolUtils.ERROR_CODE_BYTE]))
                {
                    RFIDCommError = CommError.ReplyError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.ReadFailure
                };
            }

            // Check for a timeout error or bad read response
            if (!exceptionWhileReading && readResponse.Length != AbxProtocolUtils.READ_ID_RESPONSE_SIZE)
            {
                throw new SonoLabRFIDException($"Timed out while trying to read RFID tag ID: {readResponse.Length} total bytes read.")
                {
                    RFIDCommError = CommError.Timeout,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.NotConnected
                };
            }

            // Check for a serial port error
            if (exceptionWhileReading)
            {
                throw new SonoLabRFIDException("Failed to read tag ID")
                {
                    RFIDCommError = CommError.ReceiveError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.NotConnected
                };
            }

            // Format the bytes according to the protocol requirements.
            byte[] result = new byte[AbxProtocolUtils.TAG_ID_DATA_SIZE];
            if (readResponse.Length >= (AbxProtocolUtils.HEADER_SIZE + AbxProtocolUtils.TAG_ID_DATA_SIZE))
            {
                Array.Copy(readResponse, AbxProtocolUtils.HEADER_SIZE, result, 0, AbxProtocolUtils.TAG_ID_DATA_SIZE);
            }
            else
            {
                // Something still went wrong
                _logger.Warn($"Unexpected response length in RFID read tag ID: {readResponse.Length} bytes\t{readResponse.ByteArrayToHexString(true, readResponse.Length)}");
            }

            // Return the Base64 encoded string
            tagID = Convert.ToBase64String(result);
            _logger.Info("...ReadTagIDAsync() read tag ID " + tagID);
            return tagID;
        }

        /// <summary>
        /// Write tag data to the instrument comm
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="tagID"></param>
        /// <returns></returns>
        public override async Task WriteTagAsync(RFIDTagData tag, string tagID)
        {
            _logger.Info($"WriteTagAsync({tag.SerialNumber}, {tagID}, {tag.PartNumber}, {tag.BuildDate}, {tag.Company})");
            var numRetries = NUM_TRANSMIT_RETRIES;

            // Prepare the tag as bytes
            byte[] tagData = AbxProtocolUtils.PopulateTagChecksum(tag, tagID);

            // Header
            byte[] writeCmd = AbxProtocolUtils.CreateCmdPacket(
                AbxProtocolUtils.WRITE_PACKET_SIZE,
                AbxProtocolUtils.WRITE_CMD,
                true,
                true,
                tagData).ToArray();

            byte[] writeResponse;
            do
            {
                numRetries--;
                _instrumentComm.Write(writeCmd);
                System.Threading.Thread.Sleep(WAIT_BETWEEN_XMIT_AND_READ);
                _logger?.Info("Bytes written and wait complete, now reading");

                writeResponse = await _instrumentComm.ReadAsync(AbxProtocolUtils.WRITE_RESPONSE_SIZE,
                    IsCompleteResponseForTagDataWrite);
                _logger.Info($"writeResponse={writeResponse.ByteArrayToHexString()}");
                if (writeResponse.Length == AbxProtocolUtils.ERROR_RESPONSE_SIZE)
                {
                    throw new SonoLabRFIDException("Failed to write tag Info")
                    {
                        RFIDCommError = CommError.ReceiveError,
                        RFIDError = SonoLabRFIDException.RFIDErrorType.WriteFailure
                    };
                }

                // Check for a complete reply
                if (AbxProtocolUtils.IsResponseHeaderWellFormed(writeResponse))
                {
                    break;  // exit while(numRetries)
                }
                // ready for another retry
            } while (numRetries > 0);

            if (!AbxProtocolUtils.IsResponseHeaderWellFormed(writeResponse))
            {
                throw new SonoLabRFIDException("Failed to write tag Info")
                {
                    RFIDCommError = CommError.ReceiveError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.WriteFailure
                };
            }
        }

        #endregion

        #endregion

    }
}
