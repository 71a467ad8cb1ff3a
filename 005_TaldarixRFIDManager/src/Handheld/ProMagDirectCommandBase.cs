/*
 * Sends framed commands to a handheld reader over a serial port and classifies the reply. All
 * state is static and shared by every subclass and instance: the port, the cancellation token, the
 * transmit and receive buffers, the completion event and the last outcome. SendCommand resets that
 * state, gets bytes from the subclass through CreateCommandBytes, checks and opens the port and
 * writes. It then awaits WaitForResponse, which reads through the port with CheckOnBytesReceived
 * as callback, maps the reply with CalculateSendResult and closes the port. Calls must not
 * overlap, because a second SendCommand would overwrite the first one's buffers and event.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager.Handheld
{
    public abstract class ProMagDirectCommandBase
    {
        protected static readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// The flag is static, so constructing any instance sets it to true for all of them.
        /// </summary>
        public ProMagDirectCommandBase()
        {
            LogIfReplyToDifferentCommand = true;
        }

        public static ThreadsafePort Port
        {
            get => _port;
            set
            {
                // Assigning the same port again is a no-op and logs nothing.
                if (_port != value)
                {
                    if (value == null)
                    {
                        _logger.Info("Clearing ProMagDirectCommandBase SerialPort");
                    }
                    else
                    {
                        _logger.Info("Assigning ProMagDirectCommandBase SerialPort: " + value.PortName);
                    }

                    _port = value;
                }
            }
        }

        /// <summary>
        /// checks to see if the port still exists on the system (could have been disconnected), 
        /// is different than seeing if the port has been opened or closed. 
        /// </summary>
        /// <returns>false if the port has been disconnected</returns>
        internal bool PortStillExists()
        {
            // Compares against the system's current port names, case-insensitively, which detects
            // an unplugged device even while the stored port object still exists; with no port
            // assigned it reports false.
            if (_port == null)
                return false;

            // get the latest list of port names
            string[] portNameList = SerialPort.GetPortNames();

            foreach (string name in portNameList)
            {
                if (string.Compare(name, _port.PortName, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }

            return false; //if no ports match the handheld port name the port doesn't exist
        }

        protected static ThreadsafePort _port;
        protected static CancellationToken _cancellationToken;
        protected static byte[] _txBuffer = null;
        protected static byte[] _rxBuffer = null;
        /// <summary>
        /// Reset at the start of each SendCommand and set by Read only after a read completes;
        /// WaitForResponse waits on it.
        /// </summary>
        protected static ManualResetEvent _responseReceived = new ManualResetEvent(false);
        protected static HandheldSendOutcome _sendResult = HandheldSendOutcome.WaitingForResponse;
        protected static string _commandName = "Unknown command";
        protected static int _commandCategory = -1;
        protected static int _commandID = -1;
        /// <summary>
        /// One 1000-byte buffer reused by every Read. Only the first nreceived bytes are copied
        /// out, so bytes left over from a longer earlier reply never reach _rxBuffer.
        /// </summary>
        protected static byte[] _fullSizeBuffer = new byte[MAX_RESPONSE_SIZE]; 

        public virtual async Task<HandheldSendOutcome> SendCommand(CancellationToken token)
        {
            _logger.Info("SendCommand(" + _commandName + ")");

            // Clears the previous command's reply, event and outcome so that a stale reply from
            // the last call is not judged against this one.
            _cancellationToken = token;
            _responseReceived.Reset();
            _rxBuffer = null;
            _sendResult = HandheldSendOutcome.WaitingForResponse;

            try
            {
                // Built before the port checks, so an exception here ends in a catch below:
                // InvalidData for an RFID InvalidData exception, Failure for most others.
                _txBuffer = CreateCommandBytes();

                if (!PortStillExists())
                {
                    _logger.Warn($"Port { _port?.PortName } no longer detected in system; probably disconnected");
                    _sendResult = HandheldSendOutcome.NoComPort;
                    return _sendResult;
                }

                if (!_port.IsOpen)
                {
                    _port.Open();
                }

                // A failed write with the port still open falls through to the wait. With the port
                // closed the call reports Timeout at once.
                bool writeOK = Write();
                if (!writeOK && !_port.IsOpen)
                    return (_sendResult = HandheldSendOutcome.Timeout);

                // based on testing, always send back a response true even if no reply was sent
                bool responseReceived = await WaitForResponse();
                _sendResult = CalculateSendResult(responseReceived);
            }
            // IOException with HResult == -2146232800 is "I/O error occurred during the read operation"
            catch (System.IO.IOException ioex) when (ioex.HResult == -2146232800)
            {
                _logger.Warn("IOException while sending command to handheld", ioex);
                _sendResult = HandheldSendOutcome.NoComPort;
                return _sendResult;
            }
            catch (UnauthorizedAccessException uaex)
            {
                _logger.Warn("Handheld COM port no longer accessible", uaex);
                _sendResult = HandheldSendOutcome.NoComPort;
                return _sendResult;
            }
            catch (SonoLabRFIDException rex) when (rex.RFIDError == SonoLabRFIDException.RFIDErrorType.InvalidData)
            {
                // An RFID exception of kind InvalidData thrown anywhere in the send is reported as
                // InvalidData rather than Failure.
                _logger.Warn("Reply is invalid for the RFID handheld", rex);
                _sendResult = HandheldSendOutcome.InvalidData;
                return _sendResult;
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception while sending command to handheld", ex);
                _sendResult = HandheldSendOutcome.Failure;
                return _sendResult;
            }
            finally
            {
                // leaving it open will mean the command is not sent when retried
                if (_port != null && _port.IsOpen)
                {
                    // Runs on every return path, including the early NoComPort return, so each
                    // command opens and closes the port itself.
                    _port.Close();
                }
            }

            return _sendResult;
        }

        protected abstract byte[] CreateCommandBytes();

        /// <summary>
        /// XORs the big-endian length bytes at indices 1 and 2 and then the len bytes after them,
        /// skipping the start-of-frame byte at 0. The array needs at least 3+len bytes. Example: AE
        /// 00 02 00 01 gives len 2 and 0x00^0x02^0x00^0x01 = 0x03.
        /// </summary>
        protected byte CalculateChecksum(byte[] cmdBytes)
        {
            if (cmdBytes == null)
                throw new ArgumentNullException("cmdBytes");

            int len = cmdBytes[2] + 256 * cmdBytes[1];
            byte checksum = cmdBytes[1]; //this is the start of the loop
            checksum ^= (cmdBytes[2]); //This is assigning CRC with XOR checksum and cmdBytes[2]

            for (int i = 1; i <= len; i++)
            {
                checksum ^= cmdBytes[2 + i];
            }

            return checksum;
        }

        protected static bool LogIfReplyToDifferentCommand { get; set; }

        /// <summary>
        /// Returns false rather than throwing for a null port, a closed port, an empty buffer or a
        /// write exception; SendCommand reads false together with a closed port as Timeout.
        /// </summary>
        protected static bool Write()
        {
            if (_port == null)
            {
                _logger.Error("Write: ProMagDirectCommandBase._port is null.");
                return false;
            }
            if (!_port.IsOpen)
            {
                _logger.Error("Write: port " + _port.PortName + " not open.");
                return false;
            }
            if (_txBuffer == null || _txBuffer.Length == 0)
            {
                _logger.Error("Write: no bytes in _txBuffer.");
                return false;
            }

            _logger.Info("Sending to handheld (" + _commandName + "):\t" + _txBuffer.ByteArrayToHexString());

            try
            {
                // Drops bytes already waiting in the input buffer so leftovers from an earlier
                // exchange are not read as this command's reply.
                _port.DiscardInBuffer();
                _port.Write(_txBuffer, 0, _txBuffer.Length); 
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception during ProMagDirectCommandBase.Write", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks in this order: cancellation, then null input (still partial), then no
        /// start-of-frame anywhere (discard everything), then under three bytes (partial), then
        /// start-of-frame at index 0 (compare against the declared length). A start-of-frame found
        /// elsewhere gives InvalidReply.
        /// </summary>
        protected static ParseReplyResult CheckOnBytesReceived(byte[] rxBytes)
        {
            if (_cancellationToken.IsCancellationRequested)
            {
                _logger.Info("CheckOnBytesReceived: _cancellationToken.IsCancellationRequested");
                return ParseReplyResult.ReadCancelled;
            }
            if (rxBytes == null)
                return ParseReplyResult.ReplyPartiallyReceived;

            int firstSofPos = rxBytes.FirstIndexOf(START_OF_FRAME);

            if (firstSofPos == -1)
            {
                _logger.Warn($"CheckOnBytesReceived: Bytes received from handheld do not contain a START-OF-FRAME byte: {rxBytes.ByteArrayToHexString()}");
                return ParseReplyResult.DiscardAllBytesRead;
            }
            if (rxBytes.Length < NUM_PAYLOAD_OVERHEAD_BYTES)
                return ParseReplyResult.ReplyPartiallyReceived;
            else if (rxBytes[START_OF_FRAME_IX] == START_OF_FRAME)
            {
                // The expected total is the length field plus the three header bytes plus the LRC
                // byte. Example: AE 00 04 ... needs 4+3+1 = 8 bytes, so a 6-byte read is still
                // partial.
                int packetLengthExpected = (rxBytes[LENGTH_HIGH_IX] * 256 + rxBytes[LENGTH_LOW_IX]) + NUM_PAYLOAD_OVERHEAD_BYTES + 1/*LRC*/;
                _logger.Info($"CheckOnBytesReceived: {rxBytes.Length} bytes read, need at least {packetLengthExpected}: {rxBytes.ByteArrayToHexString()}");
                return rxBytes.Length < packetLengthExpected ? ParseReplyResult.ReplyPartiallyReceived : ParseReplyResult.WellFormedReply;
            }
            else
            {
                // Before this flag is set, a misaligned frame still returns InvalidReply but logs
                // nothing.
                if(InitialConnectionEstablished)
                {
                    if (firstSofPos == -1)
                    {
                        _logger.Warn($"CheckOnBytesReceived: Bytes received from handheld do not contain a START-OF-FRAME byte: {rxBytes.ByteArrayToHexString()}");
                    }
                    else
                    {
                        _logger.Warn($"CheckOnBytesReceived: START-OF-FRAME byte is not at beginning of reply received from handheld: {rxBytes.ByteArrayToHexString()}");
                    }
                }
               
                return ParseReplyResult.InvalidReply;
            }
        }

        /// <summary>
        /// With a null or closed port it returns an empty array without setting _responseReceived,
        /// so WaitForResponse then waits the full MAX_WAIT_FOR_RESPONSE and reports no response.
        /// </summary>
        protected static async Task<byte[]> Read()
        {
            byte[] readResult = new byte[0];

            if (_port == null)
            {
                _logger.Error("Read: ProMagDirectCommandBase._port is null.");
            }
            else if (!_port.IsOpen)
            {
                _logger.Warn("Read: port " + _port.PortName + " not open.");
            }
            else
            {
                try
                {
                    _logger.Info("ProMagDirectCommandBase.Read(" + _commandName + "): calling ReadAsyncWithTimeoutAndCancellation");

                    // Called an "async read" instead of "blocking read" in case someone is looking back at this in the future.
                    // Besides logging, the background task and ReadAsyncWithTimeoutAndCancellation are the *only* code that 
                    // touch the _port's input stream/ We don't do any other work in the foreground, and we serialize the command 
                    // invocations on the UI thread in the ViewModel, so multiple commands will *not* be running at the same time
                    // on the handheld and no need for synchronization is needed.

                    int nreceived = await _port.ReadAsyncWithTimeoutAndCancellation( _fullSizeBuffer, 
                                                                                     MAX_RESPONSE_SIZE, 
                                                                                     CheckOnBytesReceived, 
                                                                                     _cancellationToken);
                    _logger.Info($"ProMagDirectCommandBase.Read({_commandName}): bytesRead={nreceived}");

                    // A cancelled read returns an empty array but still signals the event below.
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        _logger.Info("Read from handheld aborted; command has been cancelled");
                    }
                    else
                    {
                        readResult = new byte[nreceived];
                        Array.Copy(_fullSizeBuffer, 0, readResult, 0, nreceived);
                        if (readResult.Length > 0)
                        {
                            _logger.Info("Received from handheld (" + _commandName + "):\t" + readResult.ByteArrayToHexString());
                        }
                        else
                        {
                            _logger.Info("No reply received from handheld (" + _commandName + ")");
                        }
                    }

                    // Signalled before returning, so the WaitOne that follows in WaitForResponse
                    // succeeds at once.
                    _responseReceived.Set();
                    return readResult;
                }
                catch (Exception ex)
                {
                    _logger.Error("Read: " + ex.Message, ex);
                    // Rethrown so that SendCommand's catch blocks map the exception to an outcome.
                    throw;
                }
            }

            return readResult;
        }

        protected async Task<bool> WaitForResponse()
        {
            try
            {
                _rxBuffer = await Read();
                // Read has already finished by this point, so this wait only lasts when Read
                // returned without setting the event; that happens for a null or closed port, and
                // WaitOne then gives false after 3000 ms.
                return _responseReceived.WaitOne(MAX_WAIT_FOR_RESPONSE);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gives log text for a reply's response flag; CalculateSendResult uses it only for
        /// failures it does not map to a specific outcome.
        /// </summary>
        protected static string ResponseFlagToStr(byte responseFlag)
        {
            switch (responseFlag)
            {
                case RESPONSE_SUCCESS:
                    return "Success";
                case RESPONSE_LRC_ERROR:
                    return "LRC checksum verification failure";
                case RESPONSE_COMMAND_ERROR:
                    return "Unknown command";
                case NO_RESPONSE_ERROR:
                    return "No card or no response";
                case FRAMING_ERROR:
                    return "Received frame error";
                case DESFIRE_ERROR:
                    return "Execute Desfire command error";
                case MIFAIR_AUTHENTICATE_ERROR:
                    return "Mifare authentication failure";
                case PAYWAVE_ERROR:
                    return "Paywave response error code";
                default:
                    return "Unrecognized response flag";
            }
        }

        /// <summary>
        /// Example: a length field of 0x0005 gives a PayloadLength of 2.
        /// </summary>
        protected int PayloadLength => ResponseLength - 3;

        // the whole reply is 4 more bytes than the value computed by ResponseLength()
        protected int TotalMessageLengthExpected => ResponseLength + NUM_PACKET_OVERHEAD_BYTES;

        /// <summary>
        /// Reads the big-endian length from reply bytes 1 and 2, so AE 01 02 gives 258. It returns
        /// 0 for a reply shorter than three bytes and needs _rxBuffer to be non-null.
        /// </summary>
        protected int ResponseLength
        {
            get
            {
                if (_rxBuffer.Length < NUM_PAYLOAD_OVERHEAD_BYTES)
                    return 0;
                int high = _rxBuffer[LENGTH_HIGH_IX];
                int low = _rxBuffer[LENGTH_LOW_IX];
                return high * 256 + low;
            }
        }

        /// <summary>
        /// Dumps the reply as hex, eight bytes per line, with the index on each line's first byte;
        /// a 10-byte reply gives the line "[00] 0xAE … 07" and then "[08] …". The dump always goes
        /// to Debug, while the null and empty cases go through Log.
        /// </summary>
        protected static void LogRxBufferContents(string whichCommand)
        {
            if (_rxBuffer == null)
            {
                Log("No RX buffer to log");
            }
            else if (_rxBuffer.Length == 0)
            {
                Log(whichCommand + ": empty RX buffer");
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine();
                sb.AppendLine("== " + whichCommand + " ==");

                for (int ix = 0; ix < _rxBuffer.Length; ix++)
                {
                    if ((ix % 8) == 0)
                    {
                        sb.Append($"[{ix:D2}] 0x{_rxBuffer[ix]:X2} ");
                    }
                    else if ((ix % 8) == 7)
                    {
                        sb.AppendLine($"{_rxBuffer[ix]:X2}");
                    }
                    else
                    {
                        sb.Append($"{_rxBuffer[ix]:X2} ");
                    }
                }
                _logger.Debug(sb.ToString());
            }
        }

        /// <summary>
        /// Checks in this order: no signal gives Timeout, an empty reply NoResponse, any length
        /// other than ResponseLength+4 PartialResult (longer replies included), and then the flag
        /// at index 5 picks Success, NoData, ChecksumFailure or Failure.
        /// </summary>
        protected HandheldSendOutcome CalculateSendResult(bool responseReceived)
        {
            try
            {
                if (responseReceived)
                {
                    if (_rxBuffer == null || _rxBuffer.Length == 0)
                    {
                        _sendResult = HandheldSendOutcome.NoResponse;
                    }
                    else if (_rxBuffer.Length != TotalMessageLengthExpected)
                    {
                        _sendResult = HandheldSendOutcome.PartialResult;
                        _logger.Warn($"{ _commandName }: only { _rxBuffer.Length } bytes received, expected { TotalMessageLengthExpected }");
                    }
                    else if (_rxBuffer[RESPONSE_IX] == RESPONSE_SUCCESS)
                    {
                        _sendResult = HandheldSendOutcome.Success;
                    }
                    else if (_rxBuffer[RESPONSE_IX] == NO_RESPONSE_ERROR)
                    {
                        _logger.Warn("Received NO_RESPONSE response from handheld");
                        _sendResult = HandheldSendOutcome.NoData;
                    }
                    else if (_rxBuffer[RESPONSE_IX] == RESPONSE_LRC_ERROR)
                    {
                        _sendResult = HandheldSendOutcome.ChecksumFailure;
                    }
                    else
                    {
                        _sendResult = HandheldSendOutcome.Failure;
                        Log(_commandName + ": command failed (" + ResponseFlagToStr(_rxBuffer[RESPONSE_IX]) + ")");
                    }
                }
                else
                {
                    _sendResult = HandheldSendOutcome.Timeout;
                }
            }
            catch (IndexOutOfRangeException iex)
            {
                // Example: AE 00 00 xx has length 4, which matches the expected 0+4, so reading
                // the flag at index 5 throws and the outcome becomes InvalidData.
                _logger.Warn("Exception thrown in CalculateSendResult", iex);
                _sendResult = HandheldSendOutcome.InvalidData;
            }

            return _sendResult;
        }

        /// <summary>
        /// Routes messages to Info or Debug according to LogAtInfoLevel.
        /// </summary>
        protected static void Log(string message)
        {
            if (LogAtInfoLevel)
            {
                _logger.Info(message);
            }
            else
            {
                _logger.Debug(message);
            }
        }

        public static bool LogAtInfoLevel { get; set; } = true;
        public static bool InitialConnectionEstablished { get; set; } = false;

        protected const int CMD_TIMEOUT = 2000;
        protected const int NUM_PACKET_OVERHEAD_BYTES = 4; //start of frame, 2 length bytes, and LRC

        // 3 from reply overhead: response, data length low byte and data length high byte for Get COM Port Type
        // since this is the one we use to check for ProMagDirect, we don't include it in the overhead calc:
        // Taldarix COM ports always return 3 for ProMag, 4 for ProMagDirect and 5 for WiFi Direct
        protected const int NUM_PAYLOAD_OVERHEAD_BYTES = 3; 

        protected const int MAX_WAIT_FOR_RESPONSE = 3000; // for how long from sending to wait on receipt before giving up
        /// <summary>
        /// Sizes the shared receive buffer and caps how many bytes one read may return.
        /// </summary>
        protected const int MAX_RESPONSE_SIZE = 1000;

        /// <summary>
        /// Request frame layout: start-of-frame, two length bytes, category, command, then data
        /// from index 5.
        /// </summary>
        protected const byte START_OF_FRAME = 0xAE;
        protected const int START_OF_FRAME_IX = 0;
        protected const int LENGTH_HIGH_IX = 1;
        protected const int LENGTH_LOW_IX = 2;
        protected const int CMD_CATEGORY_IX = 3;
        protected const int CMD_IX = 4;
        protected const int START_OF_TX_DATA = 5;

        /// <summary>
        /// In a reply, index 5 holds the response flag instead of request data, and reply data
        /// starts at 6.
        /// </summary>
        protected const int RESPONSE_IX = 5;
        protected const int START_OF_RX_DATA = 6;

        // General commands
        protected const int CMD_CATEGORY_GENERAL = 0x00;
        protected const int CMD_CATEGORY_ISO15693 = 0x03;
        protected const int GENERAL_CMD_SELECT_PROTOCOL = 0x00;
        protected const int GENERAL_CMD_GET_FIRMWARE_VERSION = 0x01;
        protected const int GENERAL_CMD_TOGGLE_AUTO_POLLING = 0x02;
        protected const int GENERAL_CMD_TOGGLE_LED_CONTROL = 0x03;
        protected const int GENERAL_CMD_TOGGLE_BUZZER_CONTROL = 0x04;
        protected const int GENERAL_CMD_GET_AUTO_POLLING_STATE = 0x06;
        protected const int GENERAL_CMD_INITIALIZE_BEEP = 0x07;
        protected const int GENERAL_CMD_GET_MACHINE_ID = 0x09;
        protected const int GENERAL_CMD_SET_BEEP_TIMES = 0x14;

        protected const byte ISO15693_CMD_GET_UID = 0x00;
        protected const byte ISO15693_CMD_READ_MULTIPLE_BLOCKS = 0x03;

        // response flags
        protected const byte RESPONSE_SUCCESS = 0x01; // command executed normally / card response received
        /// <summary>
        /// CalculateSendResult maps this flag to ChecksumFailure and NO_RESPONSE_ERROR to NoData;
        /// every other non-success flag becomes Failure.
        /// </summary>
        protected const byte RESPONSE_LRC_ERROR = 0x10;// LRC checksum verification failure
        protected const byte RESPONSE_COMMAND_ERROR = 0xFF;  // unknown command
        protected const byte NO_RESPONSE_ERROR = 0xE0;   // no card or no response
        protected const byte FRAMING_ERROR = 0xE1;     // received frame error
        protected const byte DESFIRE_ERROR = 0xDF;     // execute Desfire command error
        protected const byte MIFAIR_AUTHENTICATE_ERROR = 0xA1; // MIFAIR authenticate error
        protected const byte PAYWAVE_ERROR = 0xCE;

    }
}
