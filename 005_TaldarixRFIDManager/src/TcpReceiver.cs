/*
 * Wraps one TcpClient for talking to an RFID reader. Connect opens the link within
 * ConnectionTimeout and copies the send and read timeouts onto the socket. Send writes a command
 * and Read waits at most ReadTimeout for one reply, and each of them logs any failure before
 * rethrowing it. OnNetwork and IsConnected both report on link health, the first by looking the
 * socket up in the OS table of active TCP connections. Dispose calls Close, which drops the stream
 * and closes and releases the client, so Connect must come before Send or Read, and none of them
 * work after Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.RFIDManager
{
    /// <summary>
    /// RFID TCPReceiver to handle connection and communication with RFID Reader
  	/// </summary>
    public class TcpReceiver : IDisposable
    {
        #region Constants

        /// <summary>
        /// Socket exception error code returned when a timeout error occurs
        /// </summary>
        private const int SOCKETEXCEPTION_TIMEOUT_ERROR = 10064;

        /// <summary>
        /// Default Socket Timeout
        /// </summary>
        private const int DEFAULT_TIMEOUT = 2000;

        /// <summary>
        /// Default size of the receive buffer (in bytes)
        /// </summary>
        private const int DEFAULT_BUFFER_SIZE = 8192;

        #endregion

        #region Fields

        /// <summary>
        /// The network stream
        /// </summary>
        private NetworkStream _stream;

        /// <summary>
        /// The logger
        /// </summary>
        protected readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// The TCP client
        /// </summary>
        private TcpClient _tcpClient = new TcpClient();

        /// <summary>
        /// The buffer size (in bytes)
        /// For incremental garbage collection, objs > 85.0kB are considered a “large object” (See https://learn.microsoft.com/en-us/dotnet/standard/garbage-collection/large-object-heap)
        /// </summary>
        private int _bufferSize = DEFAULT_BUFFER_SIZE;

        /// <summary>
        /// Flag: Has Dispose already been called?
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// A read still outstanding after a timed-out Read, and the buffer it fills
        /// </summary>
        private Task<int> _pendingRead;
        private byte[] _pendingBuffer;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets TCP Connection Timeout in milliseconds
        /// </summary>
        public int ConnectionTimeout { get; set; } = 3000;

        /// <summary>
        /// Gets or sets TCP Read Timeout in milliseconds
        /// </summary>
        public int ReadTimeout { get; set; } = DEFAULT_TIMEOUT;

        /// <summary>
        /// Gets or sets TCP Send Timeout in milliseconds
        /// </summary>
        public int SendTimeout { get; set; } = DEFAULT_TIMEOUT;
      
        /// <summary>
        /// Gets or sets the starting buffer size (in bytes)
        /// </summary>
        public int MinBufferSize { get; set; } = DEFAULT_BUFFER_SIZE;

        /// <summary>
        /// Gets or sets the maximum buffer size (in bytes)
        /// </summary>
        public int MaxBufferSize { get; set; } = 15 * 1048576; // e.g. for incremental garbage collection, 15mb

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TcpReceiver"/> class.
        /// </summary>
        public TcpReceiver()
        {
            // The TcpClient is already created by its field initializer, so construction only logs
            // and opens no socket; nothing goes out on the network until Connect.
            _logger.Info($"Allocating RFID TcpReceiver for RFID");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes a TCP connection to a remote host on a specified port.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        /// <exception cref="System.Net.Sockets.SocketException"></exception>
        public void Connect(string host, int port)
        {
            // Wait returns false when ConnectionTimeout passes first, and that case becomes a
            // SocketException carrying the timeout code. A refused or failed connect instead
            // surfaces as the AggregateException thrown by Wait.
            if (!_tcpClient.ConnectAsync(host, port).Wait(ConnectionTimeout))
                throw new SocketException(SOCKETEXCEPTION_TIMEOUT_ERROR);

            // Timeouts are copied onto the socket only after the connect succeeds, so changing
            // SendTimeout or ReadTimeout later has no effect on the socket until the next Connect.
            // Read still uses the current ReadTimeout for its own wait on every call.
            _tcpClient.SendTimeout = SendTimeout;
            // Both socket buffers are always set to DEFAULT_BUFFER_SIZE (8192 bytes);
            // MinBufferSize and MaxBufferSize play no part here.
            _tcpClient.SendBufferSize = DEFAULT_BUFFER_SIZE;
            _tcpClient.ReceiveTimeout = ReadTimeout;
            _tcpClient.ReceiveBufferSize = DEFAULT_BUFFER_SIZE;

            // Send and Read both use this stream, and it stays null until a connect succeeds.
            _stream = _tcpClient.GetStream();          
        }

        #endregion

        #region IDisposable Implementation
        /// <summary>
        /// Internal Dispose method
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed cleanup runs only on the explicit Dispose path and only the first time; a
            // second Dispose finds _disposed set and does nothing.
            if (disposing)
            {
                if (!_disposed)
                {
                    // Dispose of managed resources.
                    Close();
                }
            }

            // The flag is set on both paths, so a call with disposing false marks the object
            // disposed without closing the client.
            _disposed = true;
        }

        /// <summary>
        /// This disposable object will implement IDispose:
        ///    <para>This allows for deterministic disposal of managed resources such as the
        ///    <see cref="System.Net.Sockets.TcpClient"/></para>
        /// </summary>       
        public void Dispose()
        {
            Dispose(true);
            // Close has already released the socket, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Shuts down the connection the TCP client
        /// </summary>
        private void Close()
        {          
            _logger.Info($"Closing RFID TcpReceiver");

            // The null check makes a repeated Close a no-op once the client has been released.
            if (_tcpClient != null)
            {
                _stream = null;
                // Closing the TcpClient also closes the NetworkStream it handed out, so clearing
                // _stream first is enough to drop that reference.
                _tcpClient.Close();
                _tcpClient = null;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Transmits data to the RFID.
        /// </summary>
        /// <param name="data">The data.</param>
        public void Send(byte[] data)
        {           
            // The stopwatch is read only in the final catch, to log how long the failed send took.
            var timer = new Stopwatch();
            timer.Restart();
                       
            try
            {
                _logger.Debug($"About to Write to _stream");

                // Before Connect, _stream is null, so the write throws, and that exception lands
                // in the final catch.
                _stream.Write(data, 0, data.Length);
                _stream.Flush();
                           
            }
            catch (SocketException e) when(e.SocketErrorCode == SocketError.ConnectionAborted)
            {
                _logger.Error($"Socket exception while performing write: device has aborted the connection", e);
                throw;
            }
            catch (SocketException e) when(e.SocketErrorCode != SocketError.ConnectionAborted)
            {
                _logger.Error($"Socket exception while performing write: {e.SocketErrorCode}", e);              
                throw;
            }
            catch (IOException e) when(e.HResult == -2146232800) // Socket closed forecibly
            {
                _logger.Error($"Remote host forcibly closed connection:{Environment.NewLine}{e}",e);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error($"TCPReceiver Send: failed to send command on stream after {timer.ElapsedMilliseconds} ms", e);
                throw;
            }
        }
        #endregion

        #region Read Functions

        /// <summary>
        /// Receives data from the RFID.
        /// </summary>
        /// <returns>byte Array containing data received</returns>
        public byte[] Read()
        {
            // Connected reflects the last socket operation, so a reader that has gone away may
            // still pass this check until a read fails.
            if (!_tcpClient.Connected)
                throw new InvalidOperationException("Trying to read from NULL or not-connected stream ");

            if (!_stream.CanRead)
                throw new SonoLabRFIDException("Unable to read from RFID stream", SonoLabRFIDException.RFIDErrorType.ReadFailure);

            // Start With the Default Size
            Byte[] data = new Byte[_bufferSize];           
          
            try
            {
                _logger.Debug($"About to ReadAsync from _stream...");

                {
                    // The wait is bounded with Task.Wait and ReadTimeout instead of relying on the
                    // socket's receive timeout.
                    // A read left outstanding by an earlier timeout is awaited again rather than
                    // starting a second read on the stream.
                    if (_pendingRead == null)
                    {
                        _pendingBuffer = data;
                        _pendingRead = _stream.ReadAsync(data, 0, data.Length);
                    }
                    data = _pendingBuffer;
                    Task<int> t = _pendingRead;
                
                    if (Task.WaitAny(new Task[] { t }, ReadTimeout) == 0)
                    {
                        _pendingRead = null;
                        _pendingBuffer = null;
                        // Number of bytes we have read from the stream
                        int numBytes = t.Result;

                        // A count of 0 means the remote end closed the connection, and the method
                        // then returns an empty array.
                        _logger.Debug($"... {numBytes} bytes returned.");

                        // Resize the data to what we actually read
                        Array.Resize(ref data, numBytes);
                    }
                    else
                        throw new TimeoutException($"Timeout while trying to read from RFID");
                }
            }
            catch (TimeoutException ex)
            {
                _logger.Error($"TCPReceiver Read: timeout while trying to read stream.\tTimeout period = {_tcpClient.ReceiveTimeout}", ex);
                throw;
            }
            catch (AggregateException ex) when (ex.InnerException is TimeoutException)
            {
                _logger.Error($"TCPReceiver Read (AggregateException): timeout while trying to read stream.\tTimeout period = {_tcpClient.ReceiveTimeout}", ex);
                throw ex.InnerException;
            }
            catch (SocketException x) when(x.SocketErrorCode == SocketError.ConnectionAborted)
            {
                _logger.Error($"Socket exception while performing read: RFID has aborted the connection", x);             
                throw;
            }
            catch (SocketException x) when(x.SocketErrorCode != SocketError.ConnectionAborted)
            {
                _logger.Error($"Socket exception while performing read: {x.SocketErrorCode}", x);            
                throw;
            }
            catch (IOException e) when(e.HResult == -2146232800) // Socket closed forecibly
            {
                _logger.Error($"Remote host forcibly closed connection:{Environment.NewLine}{e}",e);
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error($"TCPReceiver failed to read stream:{Environment.NewLine}{ex}", ex);
                throw;
            }          

            
            return data;
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether this RFID device is found on the network
        /// </summary>
        /// <value>
        ///   <c>true</c> if on network; otherwise, <c>false</c>.
        /// </value>
        public bool OnNetwork
        {
            get
            {
                var connected = false;

                // connected becomes true only if the lambda gets as far as reading
                // _tcpClient.Connected. Any exception, for example from a client already released
                // by Close, leaves the answer false.
                ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
                {
                    var properties = IPGlobalProperties.GetIPGlobalProperties();

                    // A connection is matched to this client only when both its local and remote
                    // endpoints are the same as this socket's.
                    var remoteConnections = properties.GetActiveTcpConnections().Where(x => x.LocalEndPoint.Equals(_tcpClient.Client.LocalEndPoint) && x.RemoteEndPoint.Equals(_tcpClient.Client.RemoteEndPoint)).ToArray();

                    if (remoteConnections.Length > 1)
                    {
                        _logger.Warn($"There are {remoteConnections.Length} connections to the RFID reader; there should be one, at most.");
                    }

                    if (remoteConnections != null && remoteConnections.Length > 0)
                    {
                        // When more than one connection matches, only the state of the first one
                        // decides the result.
                        TcpState remoteState = remoteConnections.First().State;

                        _logger.Info($"...connection found: state = {remoteState.ToString()}");

                        if (remoteState == TcpState.Established)
                        {
                            // Both checks must agree: the OS must show the connection as
                            // Established and the TcpClient itself must report Connected.
                            connected = _tcpClient.Connected;
                            if (connected == false)
                            {
                                _logger.Warn($"Although the first TCP connection's state is Established, the TcpClient is itself not Connected.");
                            }
                        }
                    }

                }, true);

                return connected;
            }
        }

        /// <summary>
        /// Gets whether we are connected to our RFID
        /// <remarks>Used to check if connected to the last known IP address</remarks>
        /// </summary>
        /// <returns>true for connected, false for not connected</returns>
        public bool IsConnected
        {
            get
            {
                try
                {
                    // Before Connect the socket has no endpoints, and after Close the client is
                    // null, so both cases return false without touching Connected.
                    if ((_tcpClient == null) || (_tcpClient.Client.LocalEndPoint == null) || (_tcpClient.Client.RemoteEndPoint == null))
                        return false;

                    return _tcpClient.Connected;
                }
                catch (Exception ex)
                {
                    // An exception while reading the socket's state is logged and reported as not
                    // connected, so this property never throws.
                    _logger.Error($"Not able to communicate with the socket", ex);

                    return false;
                }
            }
        }

        public event EventHandler RemoteDisconnect;
    }
}
