/*
 * Wraps a TCP text link to a 230 controller board. Commands go out as newline-terminated ASCII,
 * and SendReceiveCommand pairs each send with one read under a shared lock, then sorts the
 * tab-separated reply into typed SonoLabAcousticException errors. Connect must run before any
 * command; it builds a TcpReceiver, hooks its event and disconnect notifications, and sets
 * _connected. The retry predicate checks _connected, so SendReceiveCommandWithRetry stops retrying
 * once the link is known to be down. Unsolicited data from the receiver is decoded and raised
 * again as EventReceived, and a remote disconnect clears _connected and raises RemoteDisconnect,
 * then ConnectionLost.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.AcousticManager
{
    public sealed class Acoustic230Comm : IAcoustic230Comm
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// SendReceiveCommand and SendCommand both lock on this, so one thread's send and read
        /// cannot interleave with another thread's and take its reply.
        /// </summary>
        private object _lockObject = new object();

        private const int DEFAULT_TIMEOUT = 1000;

        private const int START_OF_REPLY = 8;
        /// <summary>
        /// Reply prefixes are matched with StartsWith on the whole reply. The one-letter codes
        /// below are compared with the reply's last tab-separated field.
        /// </summary>
        private const String MALFORMED_COMMAND_REPLY = "XXX";
        private const String ERROR_COMMAND_REPLY = "ERR";
        private const String BAD_GUIX = "x";
        private const String UNKNOWN_GUIX = "g";
        private const String VALUE_OUT_OF_RANGE = "r";
        private const String NO_PERMISSION = "p";
        private const String CFG_COMMAND = "CFG";

        private TcpReceiver _tcpReceiver;
        /// <summary>
        /// Set by Connect and IsConnectedToPort, cleared by ReleaseReceiver, Disconnect and a
        /// remote disconnect; the retry predicate reads it.
        /// </summary>
        private bool _connected = false;

        public event EventHandler<String> EventReceived;
        public event EventHandler RemoteDisconnect;
        public event EventHandler ConnectionLost;

        /// <summary>
        /// Highest underlying value in Acoustic230Commands. The Cast requires an int-based enum,
        /// and Max throws if the enum has no members.
        /// </summary>
        public int LargestGuix => Enum.GetValues(typeof(Acoustic230Commands)).Cast<int>().Max();

        private bool TestForMalformedCommandOrNoConnection(Exception exc)
        {
		    // Retries only while connected, and only for MalformedCommand or NotConnected. ERR
		    // replies (guix, range, permission, failure) and CommandMismatch fail at once; any
		    // other exception type is never retried.
		    bool testVal = exc != null && _connected && // only retry if there is an exception 
			    (exc is SonoLabAcousticException && 
			        ( (exc as SonoLabAcousticException).AcousticControllerException == AcousticExceptionType.MalformedCommand || 
			           (exc as SonoLabAcousticException).AcousticControllerException ==  AcousticExceptionType.NotConnected)
			    ); // apply the retry logic only for the following exceptions
            return testVal;
        }

        private String SendReceiveCommand(String cmd)
        {
            String response = String.Empty;
            String excMsg = String.Empty;
            String errorString = String.Empty;
            String returnVal = String.Empty;
            AcousticExceptionType instrumentAcousticExceptionType = AcousticExceptionType.None;

            try
            {
                String cmdWithNewLine = cmd + "\n";
                Byte[] messageBytes = Encoding.ASCII.GetBytes(cmdWithNewLine);
                Byte[] resultBytes = new Byte[0]; // default return value

                // Send and Read stay inside one lock so the bytes read belong to this command.
                // With no receiver, resultBytes stays empty and the check below reports
                // NotConnected.
                lock (_lockObject)
                { // blocks other threads from calling this until the code inside this lock statement has completed
                    if (_tcpReceiver != null)
                    {
                        _tcpReceiver.Send(messageBytes);
                        resultBytes = _tcpReceiver.Read();
                    }
                }
                if (resultBytes.Length == 0)
                {
                    excMsg = "SendReceiveCommand: Not connected to instrument.";
                    // This throw is inside the try, so the catch below wraps it once more as
                    // NotConnected with this exception as inner.
                    throw new SonoLabAcousticException(excMsg, AcousticExceptionType.NotConnected) { AcousticCommError = CommError.ConnectionError };
                }
                response = Encoding.ASCII.GetString(resultBytes);
                // For example, the reply "ERR\ta\tb\tr\n" splits on tabs into fields ending in
                // "r\n", which trims to "r" and maps to ValueOutOfRange in the switch.
                returnVal = ExtractValueFromResult(response);

                // These branches only record the message and type; the throw happens after the
                // try, so the outer catch does not turn them into NotConnected.
                if (response.StartsWith(MALFORMED_COMMAND_REPLY))
                {
                    instrumentAcousticExceptionType = AcousticExceptionType.MalformedCommand;
                    excMsg = "SendReceiveCommand: command " + cmd + " was malformed";
                }
                else if (response.StartsWith(ERROR_COMMAND_REPLY))
                {
                    switch (returnVal)
                    {
                        case Acoustic230Comm.BAD_GUIX:
                        case Acoustic230Comm.UNKNOWN_GUIX:
                            excMsg = "SendReceiveCommand: invalid guix in command " + cmd;
                            instrumentAcousticExceptionType = AcousticExceptionType.InvalidGuixInCommand;
                            break;
                        case Acoustic230Comm.VALUE_OUT_OF_RANGE:
                            excMsg = "SendReceiveCommand: out of range value in command " + cmd;
                            instrumentAcousticExceptionType = AcousticExceptionType.ValueOutOfRange;
                            break;
                        case Acoustic230Comm.NO_PERMISSION:
                            excMsg = "SendReceiveCommand: no permission to change parameter " + cmd;
                            instrumentAcousticExceptionType = AcousticExceptionType.NoPermission;
					        break;
						
						default:
                            excMsg = "SendReceiveCommand: Instrument cannot execute [" + cmd + "], responded with " + response;
                            instrumentAcousticExceptionType = AcousticExceptionType.CommandFailure;
                            break;
                    }
                }
                else
                {
                    // The third tab-separated field of both the command and the reply are
                    // compared. A string with fewer than three fields makes the index throw, and
                    // the catch reports that as NotConnected.
                    String sentParmID = ExtractParmIDFromResult(cmd);
                    String receivedParmID = ExtractParmIDFromResult(response);
                    // Commands starting with CFG skip the mismatch check entirely.
                    if (!cmd.StartsWith(CFG_COMMAND) && sentParmID != receivedParmID)
                    { // this if will only be triggered when there is a bug in the 230 control board. 
                        if (!String.IsNullOrEmpty(excMsg))
                        {
                            excMsg = "\n" + excMsg;
                        }
                        excMsg = excMsg + "SendReceiveCommand: Sent command [" + sentParmID + "] but Instrument responded to " + receivedParmID + " command. cmd: " + cmd + ", response: " + response;
                        instrumentAcousticExceptionType = AcousticExceptionType.CommandMismatch;
                    }
                }
            }
            catch (Exception e)
            {
                excMsg = "SendReceiveCommand: Not connected to instrument.";
                throw new SonoLabAcousticException(excMsg, e) {AcousticCommError = CommError.ConnectionError, AcousticControllerException = AcousticExceptionType.NotConnected};
            }
            if (!String.IsNullOrEmpty(excMsg))
            {
                // Every branch that sets a message also sets a type, so the CommandFailure
                // fallback applies only if the type is still None.
                throw new SonoLabAcousticException(excMsg) { AcousticControllerException = instrumentAcousticExceptionType== AcousticExceptionType.None?AcousticExceptionType.CommandFailure:instrumentAcousticExceptionType };
            }
		    return returnVal;
        }

        private String ExtractValueFromResult(String result)
        {
            // Last tab-separated field with trailing newlines removed; a reply with no tab returns
            // the whole trimmed reply.
            String returnResult = result.Split('\t').Last();

            return returnResult.TrimEnd('\n');
        }

        private String ExtractParmIDFromResult(String result)
        {
            String returnResult = result.Split('\t')[2];

            return returnResult.TrimEnd('\n');
        }
			

        private void HandleEventReceived(object sender, Byte[] e)
        {
            // Raw event bytes from the receiver are decoded as ASCII and passed on unchanged; no
            // tab parsing is applied.
            String returnResult = Encoding.ASCII.GetString(e);

            EventReceived?.Invoke(this, returnResult);
        }

        private void HandleRemoteDisconnect(object sender, EventArgs e)
        {
            _logger.Warn("HandleRemoteDisconnect: TcpReceiver signaled that remote connection disconnected");
            // Clearing _connected before raising the events makes any retry in progress stop at
            // its next predicate check.
            _connected = false;
            RemoteDisconnect?.Invoke(this, EventArgs.Empty);
            ConnectionLost?.Invoke(this, EventArgs.Empty);
        }

        //Methodes

        public bool IsConnectedToPort()
        {
            bool isConnected = false;
            if (_tcpReceiver != null)
            {
                isConnected = _tcpReceiver.IsConnected;
            }
            // Refreshes _connected from the live receiver state, which also re-enables or disables
            // retries.
            _connected = isConnected;
            return isConnected;
        }

        private void ReleaseReceiver()
        {
            if (_tcpReceiver != null)
            {
                // Handlers are detached first so the discarded receiver cannot raise events into
                // this instance.
                _tcpReceiver.EventReceived -= HandleEventReceived;
                _tcpReceiver.RemoteDisconnect -= HandleRemoteDisconnect;
                _tcpReceiver.StopListeningForEvents();
                _tcpReceiver.Close();
                _tcpReceiver = null;
            }
            _connected = false;
        }

        public void Connect(String server, int port, int timeout = DEFAULT_TIMEOUT, String connectionName = "No name connection")
        {
            // Drops any previous receiver, so calling Connect again never leaves two receivers
            // with handlers attached.
            ReleaseReceiver();
            _tcpReceiver = new TcpReceiver();
            _tcpReceiver.EventReceived += HandleEventReceived;
            _tcpReceiver.RemoteDisconnect += HandleRemoteDisconnect;
            // A timeout of 0 gives a 1000 ms connection timeout, but the send and read timeouts
            // below still receive 0 as passed.
            if (timeout == 0)
            {
                _tcpReceiver.ConnectionTimeout = DEFAULT_TIMEOUT;
            }
            else
            {
                _tcpReceiver.ConnectionTimeout = timeout;
            }
            _tcpReceiver.SendTimeout = timeout;
            _tcpReceiver.ReadTimeout = timeout;

            try
            {
                _tcpReceiver.Connect(server, port);
                _connected = true;
            }
            catch (AggregateException ae) when (ae.InnerException as SocketException != null)
            {
                ReleaseReceiver();
                throw ae.InnerException as SocketException;
            }
            catch
            {
                ReleaseReceiver();
                throw;
            }
            _logger.Info(connectionName + " connected to 230 controller board");
        }

        public void StartListeningForEvents(String callerName)
        {
            _logger.Info(callerName + " is starting to listen for events");
            // Requires a prior successful Connect, since _tcpReceiver is null otherwise.
            _tcpReceiver.StartListeningForEvents(callerName);
        }

        public void StopListeningForEvents(String callerName)
        {
            _logger.Info(callerName + " has stopped listening for events");
            _tcpReceiver.StopListeningForEvents();
        }

        public void Disconnect()
        {
            try
            {
                // Unlike ReleaseReceiver, this leaves the handlers attached and turns any failure
                // into a logged NotConnected exception.
                if (_tcpReceiver != null)
                {
                    _tcpReceiver.StopListeningForEvents();
                    _tcpReceiver.Close();
                    _tcpReceiver = null;
                }
                _connected = false;
            }
            catch (Exception e)
            {
                string excMsg = "Disconnect: Failed to disconnect from Instrument";
                _logger.Error(excMsg, e);
                throw new SonoLabAcousticException(excMsg) { AcousticCommError = CommError.ConnectionError, AcousticControllerException = AcousticExceptionType.NotConnected };
            }
        }

        public String SendReceiveCommandWithRetry(String cmd)
        {
            String response = String.Empty;
            // The retry count, delay and factor are passed straight to Retryer; response holds the
            // value from the last successful attempt, or stays empty if none succeeds.
            Retryer.DoWithRetries("SendReceiveCommand cmd=" + cmd,
                                     () => { response = SendReceiveCommand(cmd); },
                                     3, 100, 1.0,
                                     (ex) => { return TestForMalformedCommandOrNoConnection(ex); }, // predicate to apply the retry logic only for the following exceptions
                                     null);
            return response;
        }

        /// <summary>
        /// Sends without reading any reply. With no receiver it does nothing and raises no error;
        /// only a failing Send is wrapped as NotConnected.
        /// </summary>
        public void SendCommand(String cmd)
        {
            try
            {
                String cmdWithNewLine = cmd + "\n";
                Byte[] messageBytes = Encoding.ASCII.GetBytes(cmdWithNewLine);

                lock (_lockObject)
                { // blocks other threads from calling this until the code inside this lock statement has completed
                    if (_tcpReceiver != null)
                    {
                        _tcpReceiver.Send(messageBytes);
                    }
                }
            }
            catch (Exception e)
            {
                throw new SonoLabAcousticException("SendCommand: Not connected to instrument.", e) { AcousticCommError = CommError.ConnectionError, AcousticControllerException = AcousticExceptionType.NotConnected };
            }
        }
    }
}
