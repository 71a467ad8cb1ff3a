using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lib_MP_Communication;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager.Handheld
{
    /// <summary>
    /// Undefined command chars or messages from ProMag controller return OK status,3 char string: { 86, 65, 76 }
    /// Unknown RxData command type, 6 char string: { 7,   0,   3,   3,   4,   2 }
    /// </summary>
    public abstract class ProMagCommandBase
    {
        protected static readonly ILogger _logger = LoggerManager.GetLogger();
        protected static byte[] _rxBuffer = null;
        protected static ManualResetEvent _responseReceived = new ManualResetEvent(false);
        protected static SendResult _sendResult = SendResult.NotSent;
        protected static string _commandName = "Unknown command";
        protected static int _commandCategory = -1;
        protected static int _commandID = -1;
        public static bool LogAtInfoLevel { get; set; } = true;

        protected const int CMD_TIMEOUT = 2000;                     // 2 second timeout
        protected const int NUM_PACKET_OVERHEAD_BYTES = 4;
        protected const int NUM_PAYLOAD_OVERHEAD_BYTES = 3;
        protected const int MAX_WAIT_FOR_RESPONSE = 3000;

        protected const int START_OF_FRAME_IX = 0;
        protected const int LENGTH_HIGH_IX = 1;
        protected const int LENGTH_LOW_IX = 2;
        protected const int CMD_CATEGORY_IX = 3;                    // Command category
        protected const int CMD_IX = 4;                             // Cmd
        protected const int RESPONSE_IX = 5;                        // Response flag
        protected const int START_OF_PAYLOAD = 6;


        /*  ___________ Command Categories _________________________________ */
        protected const int CMD_CATEGORY_GENERAL = 0;                 // MP supported general command category
        protected const int CMD_CATEGORY_ISO15693 = 3;                // MP supported ISO15693 command category

        /*  ______________ General Commands _________________________________ */
        protected const int GENERAL_CMD_SELECT_PROTOCOL = 0;          // Select Communication Protocol - only ISO15693 supported
        protected const int GENERAL_CMD_GET_FIRMWARE_VERSION = 1;     // Get reader firmware version
        protected const int GENERAL_CMD_TOGGLE_AUTO_POLLING = 2;      // Set auto-polling mode, 0=> start polling, 1=>stop polling
        protected const int GENERAL_CMD_TOGGLE_LED_CONTROL = 3;       // Set LED control, 0=> existing behavior(not touching LED), 1=>LED goes on when card detected, LED goes off when card is not detected
        protected const int GENERAL_CMD_TOGGLE_BUZZER_CONTROL = 4;    // Set buzzer control, 0=> existing behavior, 1=>Buzzer sounds when card detected
        protected const int GENERAL_CMD_GET_AUTO_POLLING_STATE = 6;   // Get polling mode state, returned state, 0=> started auto-polling state, 1=>stopped auto-polling state
        protected const int GENERAL_CMD_INITIALIZE_BEEP = 7;          // Initialize beep, turn off poweroff beep
        protected const int GENERAL_CMD_GET_MACHINE_ID = 9;          // Get device machine id
        protected const int GENERAL_CMD_SET_BEEP_TIMES = 20;          // Set beep times


        /*  ___________ ISO15693 Card Commands _______________________________ */
        protected const int ISO15693_CMD_GET_UID = 0;
        protected const int ISO15693_CMD_READ_MULTIPLE_BLOCKS = 3;


        /*  ___________ Response Values _____________________________________ */
        protected const byte RESPONSE_SUCCESS = 0x01;
        protected const byte RESPONSE_LRC_ERROR = 0x10;
        protected const byte RESPONSE_COMMAND_ERROR = 0xFF;
        protected const byte NO_RESPONSE_ERROR = 0xE0;
        protected const byte FRAMING_ERROR = 0xE1;
        protected const byte DESFIRE_ERROR = 0xDF;
        protected const byte MIFAIR_AUTHENTICATE_ERROR = 0xA1;
        protected const byte PAYWAVE_ERROR = 0xCE;

        protected static cls_MP_SDK _sdk;

        public ProMagCommandBase()
        {
            LogIfReplyToDifferentCommand = true;
        }

        public static cls_MP_SDK SDK
        {
            get => _sdk;
            set
            {
                if (_sdk == value)
                    return;

                if (value == null)
                    _logger.Info("Clearing ProMagCommandBase SDK");

                if (_sdk != null)
                    _sdk.DataReceive -= HandleCommandResponse;

                _sdk = value;

                if (value != null)
                {
                    _logger.Info("Assigning ProMagCommandBase SDK");
                    _sdk.DataReceive += HandleCommandResponse;
                }
            }
        }

        public virtual Task<SendResult> SendCommand()
        {
            _responseReceived.Reset();
            _rxBuffer = null;
            _sendResult = SendResult.NotSent;

            return Task.FromResult(SendResult.NotSent);
        }


        /*
         * A log message is generated if a different command reply is received, often we are expecting this.
         * For example any command sent during the UI startup after the port is opened will get a reply for the
         * RFID / PORT test. So set this false for those cases.
         */
        protected static bool LogIfReplyToDifferentCommand { get; set; }


        protected static void HandleCommandResponse(object sender, EventArgs e)
        {
            if (_sdk == null)
                return;

            ExceptionHandler.ExecuteAndLogException(() =>
            {
                _logger.Debug(_commandName + ": RX data received");

                if (_sdk.RxData == null)
                {
                    _logger.Warn(_commandName + ": DataReceive invoked, but missing buffer.");
                    return;
                }

                if (_sdk.RxData.Length == 0)
                {
                    _logger.Warn(_commandName + ": DataReceive invoked, but no data in buffer.");
                    return;
                }

                // Assign local copy of command receiver buffer
                _rxBuffer = _sdk.RxData;
                LogRxBufferContents(_commandName ?? "");

                // Check if received message is a reply to our request
                if (_rxBuffer[CMD_CATEGORY_IX] == _commandCategory && _rxBuffer[CMD_IX] == _commandID)
                {
                    // Yes, we received the expected response message
                    _responseReceived.Set();
                }
                else
                {
                    // Reply is to another message type?!
                    // Could happen if commands are sent in rapid succession.
                    // We can just report an error and wait for the next RX.
                    if (LogIfReplyToDifferentCommand)
                    {
                        _logger.Warn(string.Format("{0}: RX buffer contains response to a different command (category={1}, command={2})",
                         _commandName, _rxBuffer[CMD_CATEGORY_IX], _rxBuffer[CMD_IX]));
                    }
                }
            }, _logger, null, LogAction.Error, false);
        }

        protected Task<bool> WaitForResponse()
        {
            return Task.FromResult(_responseReceived.WaitOne(MAX_WAIT_FOR_RESPONSE));
        }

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
        /// The length of the payload in the response.
        /// </summary>
        protected int PayloadLength
        {
            get
            {
                return ResponseLength - 3; //The response has the 00 00 LL where LL = response length... payload length is response length - 3
            }
        }

        protected int ResponseLength
        {
            get
            {
                int highByte = _rxBuffer[LENGTH_HIGH_IX];
                int lowByte = _rxBuffer[LENGTH_LOW_IX];
                int messageLength = (highByte * 256) + lowByte;
                return messageLength;
            }
        }

        protected int TotalMessageLengthExpected
        {
            get
            {
                return ResponseLength + 4; //The response has the 00 00 LL where LL = response length... full message length is response length + 4 bytes of overhead (4 bytes from front of message, LL)
            }
        }

        protected static void LogRxBufferContents(string whichCommand)
        {
            if (_rxBuffer == null)
            {
                Log("No RX buffer to log");
                return;
            }

            if (_rxBuffer.Length == 0)
            {
                Log(whichCommand + ": empty RX buffer");
                return;
            }

            StringBuilder rxBufSB = new StringBuilder();
            rxBufSB.AppendLine();
            rxBufSB.AppendLine("== " + whichCommand + " ==");
            for (int i = 0; i < _rxBuffer.Length; i++)
            {
                if (i % 8 == 0)
                {
                    rxBufSB.Append(string.Format("[{0:D2}] {1:X2} ", i, _rxBuffer[i]));
                }
                else if (i % 8 == 7)
                {
                    rxBufSB.AppendLine(string.Format("{0:X2}", _rxBuffer[i]));
                }
                else
                {
                    rxBufSB.Append(string.Format("{0:X2} ", _rxBuffer[i]));
                }
            }

            _logger.Debug(rxBufSB.ToString());
        }

        protected SendResult CalculateSendResult(bool responseReceived)
        {
            if (responseReceived)
            {
                if (_rxBuffer == null || _rxBuffer.Length == 0)
                {
                    _sendResult = SendResult.PortScanFailed;
                }
                else if (_rxBuffer.Length != TotalMessageLengthExpected) //1 byte header flag, 2 for total message length bytes, 1 byte for category, 1 byte for command ID, 1  byte for response flag, 1 footer flag
                {
                    _sendResult = SendResult.CorruptResponse;
                    _logger.Warn(string.Format("{0}: only {1} bytes received, expected {2}", _commandName, _rxBuffer.Length, (ResponseLength + 4)));
                }
                else if (_rxBuffer[RESPONSE_IX] == RESPONSE_SUCCESS)
                {
                    _sendResult = SendResult.Success;
                }
                else if (_rxBuffer[RESPONSE_IX] == RESPONSE_LRC_ERROR)
                {
                    _sendResult = SendResult.ChecksumFailed;
                }
                else
                {
                    _sendResult = SendResult.CommandFailed;
                    Log(_commandName + ": command failed (" + ResponseFlagToStr(_rxBuffer[RESPONSE_IX]) + ")");
                }
            }
            else
            {
                _sendResult = SendResult.Timeout;
            }

            return _sendResult;
        }

        protected static void Log(string message)
        {
            if (LogAtInfoLevel)
                _logger.Info(message);
            else
                _logger.Debug(message);
        }
    }
}
