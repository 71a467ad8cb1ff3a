/*
 * Runs the ABx controller protocol over a TCP link held in a single InstrumentCommTcp field, which
 * connects, resets and every command share. Connect can first replace that field with a fresh
 * instance, then attempts a connection bounded by a timeout and records whether the host is down.
 * Each exchange writes a request, sleeps a fixed second, and then reads the reply. The base
 * class's generic commands and the reset use a blocking read. Tag reads and writes use ReadAsync
 * together with one of the base class's completion predicates. Failures surface as
 * SonoLabRFIDException, carrying a comm error kind and an RFID error kind.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Taldarix.RFIDManager.ABx_Protocol;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using System.Threading;
using System.Linq;

namespace Taldarix.RFIDManager
{
    public class AbxProtocolTcp : AbxProtocolBase, IAbxProtocolIO, IDisposable
    {
        private InstrumentCommTcp _tcpComm = new InstrumentCommTcp();

        private bool _commDisposed = false;

        /// <summary>
        /// Set only by Connect: true when the last attempt returned false or timed out, and cleared
        /// by a successful attempt.
        /// </summary>
        private bool _hostIsDown = false;

        private const bool DROP_EXISTING_CONNECTION = true;
        private const int WAIT_FOR_CONNECTION = 1000;
        /// <summary>
        /// Milliseconds the blocking tag-data read waits for ReadAsync before reporting a timeout.
        /// </summary>
        private const int WAIT_FOR_RESPONSE = 2000;
        /// <summary>
        /// Milliseconds slept after every write before reading. Every exchange therefore takes at
        /// least one second, and the calling thread is blocked for that time.
        /// </summary>
        private const int WAIT_BETWEEN_XMIT_AND_READ = 1000;

        public AbxProtocolTcp() : base()
        { }

        protected virtual void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls harmless, so the socket wrapper is disposed
            // at most once.
            if (_commDisposed) return;

            if (disposing)
            {
                _tcpComm.Dispose();
            }

            _commDisposed = true;
        }

        /// <summary>
        /// Isn't used by Destructor
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Connection exceptions are logged and turned into false, so callers see a failed attempt
        /// rather than an exception.
        /// </summary>
        private async Task<bool> TryConnect()
        {
            try
            {
                return await _tcpComm.Connect();
            }
            catch (Exception ex)
            {
                _logger.Warn(ex);
                return false;
            }
        }

        private async Task<bool> ConnectWithoutReadback()
        {
            // Bounds the attempt to WAIT_FOR_CONNECTION; Connect treats a TimeoutException from
            // this wait as the host being down.
            return await TryConnect().TimeoutAfter( WAIT_FOR_CONNECTION);
        }

        /// <summary>
        /// Connects to the Bit Converter at RFID_IP_Address:RFID_IP_Port, first dropping any existing connection if asked
        /// </summary>
        public async Task<bool> Connect(bool dropExistingConnectionFirst)
        {
            if (dropExistingConnectionFirst)
                DropExistingConnection();

            try
            {
                // Both a false result and a timeout mark the host down, and the return value is
                // simply the inverse of that flag.
                _hostIsDown = !await ConnectWithoutReadback();
            }
            catch (TimeoutException)
            {
                _hostIsDown = true;
            }
            return !_hostIsDown;
        }

        private void DropExistingConnection()
        {
            _logger.Info("Dropping existing connection to RFID");
            try
            {
                // After this block, _tcpComm is a new, unconnected instance, so a later Connect
                // starts from a clean object. Errors while tearing down the old one are logged and
                // swallowed.
                if (_tcpComm != null)
                {
                    _tcpComm.Disconnect();
                    _tcpComm.Dispose();
                    _tcpComm = new InstrumentCommTcp();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString(), e);
            }
        }

        public bool IsConnected => _tcpComm.IsConnected;

        public bool HostIsDown => _hostIsDown;

        public void ResetBitConverterBox()
        {
            _tcpComm.ResetBitConverterBox();
        }

        /// <summary>
        /// Used by the base class's generic commands (tag data, tag ID, controller info and
        /// configuration). The reply bytes are stored on the command, and a successful command's
        /// payload is returned as the command's own string form.
        /// </summary>
        protected override string ExecuteCommand(IAbxCommand cmd, string caller, string operation)
        {
            _tcpComm.Write(cmd.MessagePacket);

            Thread.Sleep(WAIT_BETWEEN_XMIT_AND_READ);
            try
            {
                cmd.MessageReply = _tcpComm.Read();
            }
            catch (Exception e)
            {
                // A read failure is recorded on the command, so the switch below turns it into an
                // exception instead of returning a payload.
                cmd.MessageResult = AbxMessageResult.OtherException;
                _logger.Error($"Exception in {caller}:{Environment.NewLine}{e}", e);
            }

            // Any result other than Success throws a ReceiveError/ReadFailure exception whose
            // message names the operation and the result.
            switch (cmd.MessageResult)
            {
                case AbxMessageResult.Success:
                    return cmd.ReplyPayloadToStr();

                default:
                    throw new SonoLabRFIDException($"Failed to {operation}: {cmd.MessageResult}")
                    {
                        RFIDCommError = CommError.ReceiveError,
                        RFIDError = SonoLabRFIDException.RFIDErrorType.ReadFailure
                    };
            }
        }

        public override bool ResetController()
        {
            AbxResetControllerCommand resetCmd = new AbxResetControllerCommand();

            _tcpComm.Write(resetCmd.MessagePacket);
            Thread.Sleep(WAIT_BETWEEN_XMIT_AND_READ);
            try
            {
                resetCmd.MessageReply = _tcpComm.Read();
            }
            catch (Exception e)
            {
                _logger.Error($"Exception in ResetController():{Environment.NewLine}{e}", e);
            }

            // An exception in the read above is only logged. Whether this returns or throws
            // depends on the result the command holds afterwards.
            switch (resetCmd.MessageResult)
            {
                case AbxMessageResult.Success:
                    // The reset counts as acknowledged only if the reply has at least five bytes
                    // and byte 4 echoes the first byte of the reset command.
                    return (resetCmd.MessageReply.Length >= 5) 
                        && (resetCmd.MessageReply[4] == AbxProtocolUtils.RESET_CONTROLLER_CMD[0]);

                default:
                    throw new SonoLabRFIDException("Failed to read reset controller")
                    {
                        RFIDCommError = CommError.ReceiveError,
                        RFIDError = SonoLabRFIDException.RFIDErrorType.ReadFailure
                    };
            }
        }

        /// <summary>
        /// Executes the Read on the MiniSeal. 
        /// </summary>
        public override async Task<RFIDTagData> ReadTagAsync()
        {
            bool readError = false;
            bool timeoutError = false; 

            byte[] readResponse = null;
            // Builds a read packet with read/write addressing and a timeout flag, then sends it as
            // a flat array.
            byte[] readCmd = AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.READ_PACKET_SIZE, AbxProtocolUtils.READ_CMD, readWriteCmd: true, timeout: true).ToArray();

            try
            {
                _tcpComm.Write(readCmd);
                Thread.Sleep(WAIT_BETWEEN_XMIT_AND_READ);
                // ReadAsync keeps collecting bytes until the base class's predicate accepts the
                // buffer, which happens at exactly the normal read length or the error length.
                Task<byte[]> readTask = _tcpComm.ReadAsync(0, IsCompleteResponseForTagDataRead);

                // Waits at most WAIT_FOR_RESPONSE ms. Exceptions from the task arrive wrapped in
                // AggregateException, and the catches below handle them.
                if (readTask.Wait(WAIT_FOR_RESPONSE))
                {
                    readResponse = readTask.Result;
                }
                else
                {
                    throw new SonoLabRFIDException("Timed out while trying to read RFID tag.")
                    {
                        RFIDCommError = CommError.Timeout,
                        RFIDError = SonoLabRFIDException.RFIDErrorType.ReadFailure
                    };
                }

                // A bad header is only logged here; the length checks below decide whether the
                // reply is usable.
                if (! AbxProtocolUtils.IsResponseHeaderWellFormed(readResponse))
                {
                    if (readResponse.Length == 0)
                    {
                        _logger.Warn("No bytes received from from RFID scanner.");
                    }
                    else
                    {
                        _logger.Warn("Response from RFID scanner has truncated header.");
                        _logger.Warn(readResponse.ByteArrayToHexString());
                    }
                }
            }
            catch (SonoLabRFIDException)
            {
                throw;
            }
            catch (AggregateException ae) when (ae.InnerException is SonoLabRFIDException)
            {
                throw ae.InnerException;
            }
            catch (System.TimeoutException)
            {
                _logger.Error("Timed out while trying to read RFID tag.");
                timeoutError = true;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error while trying to read RFID tag:{Environment.NewLine}{ex}", ex);
                readError = true;
            }

            if (readError)
            {
                throw new SonoLabRFIDException("Failed to read tag ID")
                {
                    RFIDCommError = CommError.ReceiveError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.ReadFailure
                };
            }

            if (timeoutError)
            {
                throw new SonoLabRFIDException("Timed out while trying to read tag ID")
                {
                    RFIDCommError = CommError.Timeout,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.ReadFailure
                };
            }

            // Checked before the length rules, so a reply of exactly the error length is reported
            // with its scanner error code instead of going through the size checks below.
            if (readResponse.Length == AbxProtocolUtils.ERROR_RESPONSE_SIZE)
            {
                throw new SonoLabRFIDException("Abx protocol error while reading tag ID: " + AbxProtocolUtils.AbxError(readResponse[AbxProtocolUtils.ERROR_CODE_BYTE]))
                {
                    RFIDCommError = CommError.ReceiveError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.ReadFailure
                };
            }

            RFIDTagData tag = new RFIDTagData();

            byte[] result = new byte[AbxProtocolUtils.TAG_DATA_SIZE];

            // An empty reply throws, whereas a nonempty reply with a malformed header can still be
            // parsed below.
            if (readResponse.Length == 0)
            {
                // We are disconnecting, or have disconnected and have not reconnected yet
                _logger.Info("This is where we would drop the existing connection and try to reconnect");
                throw new SonoLabRFIDException("Failed to read tag ID: no bytes received from RFID scanner")
                {
                    RFIDCommError = CommError.ReceiveError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.ReadFailure
                };
            }
            else if (readResponse.Length > AbxProtocolUtils.HEADER_SIZE + AbxProtocolUtils.TAG_DATA_SIZE)
            {
                // Length must strictly exceed HEADER_SIZE + TAG_DATA_SIZE; only TAG_DATA_SIZE
                // bytes right after the header are copied, and any bytes past them are ignored.
                Array.Copy(readResponse, AbxProtocolUtils.HEADER_SIZE, result, 0, AbxProtocolUtils.TAG_DATA_SIZE);

                tag = AbxProtocolUtils.ConvertByteArrayToTag(result);

                // Conversion failure is logged with the raw bytes; the method then returns the
                // null tag rather than throwing.
                if (tag == null) // then the conversion of bytes did not work; bail out
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in result)
                    {
                        sb.AppendFormat("0x{0:X4} ", b);
                    }

                    _logger.InfoFormat("Tag read = {0}", sb.ToString().Trim());
                    _logger.Error("Unable to convert bytes received from RFID scanner as a tag!");
                }
            }
            else // not enough bytes at all for tag, so bail out
            {
                // The expected count adds 1 because the branch above requires strictly more than
                // header plus tag bytes.
                string msg =
                    $"Insufficient bytes returned for tag data: expected {AbxProtocolUtils.HEADER_SIZE + AbxProtocolUtils.TAG_DATA_SIZE + 1}, received {readResponse.Length}";
                _logger.Warn(msg);
                throw new SonoLabRFIDException($"Failed to read tag ID:{Environment.NewLine}{msg}")
                {
                    RFIDCommError = CommError.ReceiveError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.ReadFailure
                };
            }

            return tag;
        }

        public override async Task<string> ReadTagIDAsync()
        {
            // Unlike the data read, this packet has no read/write addressing, and the wait below
            // has no timeout of its own.
            byte[] readCmd = AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.READ_ID_PACKET_SIZE, AbxProtocolUtils.READ_ID_CMD, readWriteCmd: false, timeout: true).ToArray();

            _tcpComm.Write(readCmd);
            Thread.Sleep(WAIT_BETWEEN_XMIT_AND_READ);
            byte[] readResponse = await _tcpComm.ReadAsync(0, IsCompleteResponseForTagIdRead);

            // Scanner error replies are checked first and reported as ReplyError, before the
            // exact-length check below.
            if (AbxProtocolUtils.IsResponseScannerError(readResponse))
            {
                throw new SonoLabRFIDException("Abx protocol error while reading tag ID: " + AbxProtocolUtils.AbxError(readResponse[AbxProtocolUtils.ERROR_CODE_BYTE]))
                {
                    RFIDCommError = CommError.ReplyError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.ReadFailure
                };
            }

            // Only the exact ID reply length is accepted; a reply of any other length, even a
            // longer one, throws InvalidNumberOfBytes.
            if (readResponse.Length != AbxProtocolUtils.READ_ID_RESPONSE_SIZE)
            {
                throw new SonoLabRFIDException($"Insufficient bytes returned for tag ID: expected {AbxProtocolUtils.READ_ID_RESPONSE_SIZE}, received {readResponse.Length}")
                {
                    RFIDCommError = CommError.ReceiveError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.InvalidNumberOfBytes
                };
            }

            // Returns the ID bytes that follow the header as Base64, not hex; for example, bytes
            // 0x01 0x02 0x03 become "AQID".
            return Convert.ToBase64String(readResponse, AbxProtocolUtils.HEADER_SIZE, AbxProtocolUtils.TAG_ID_DATA_SIZE);
        }

        public override async Task WriteTagAsync(RFIDTagData tag, string tagID)
        {
            // The tag and its ID are combined, with a checksum, into the data block that goes into
            // the write packet.
            byte[] tagData =
                AbxProtocolUtils.PopulateTagChecksum(tag, tagID);

            // readWriteCmd: true adds the start address and block size of the tag data
            byte[] writeCmd =
                AbxProtocolUtils.CreateCmdPacket(AbxProtocolUtils.WRITE_PACKET_SIZE,
                    AbxProtocolUtils.WRITE_CMD,
                    readWriteCmd: true,
                    timeout: true,
                    cmdData: tagData).ToArray();

            _tcpComm.Write(writeCmd);
            Thread.Sleep(WAIT_BETWEEN_XMIT_AND_READ);
            // The write predicate completes only at the normal write length or the error length.
            byte[] writeResponse = await _tcpComm.ReadAsync(0, IsCompleteResponseForTagDataWrite);
            // Only an error-length reply fails the write; the normal-length reply returns with no
            // further check.
            if (writeResponse.Length == AbxProtocolUtils.ERROR_RESPONSE_SIZE)
            {
                throw new SonoLabRFIDException("Failed to write tag Info")
                {
                    RFIDCommError = CommError.ReceiveError,
                    RFIDError = SonoLabRFIDException.RFIDErrorType.WriteFailure
                };
            }
        }
    }
}
