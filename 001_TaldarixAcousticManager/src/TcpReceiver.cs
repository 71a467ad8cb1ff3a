/*
 * Wraps one TcpClient connection to the instrument controller: Connect opens it within
 * ConnectionTimeout and keeps its stream, Send writes commands, and Read pulls a single reply
 * synchronously. StartListeningForEvents instead runs a background loop over the same stream,
 * raising EventReceived for each chunk and RemoteDisconnect when a read fails. All paths share
 * _stream and _tcpClient, so Connect must run first, and Close nulls both, which ends every later
 * use.
 */
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Taldarix.AcousticManager
{
    public class TcpReceiver : IDisposable
    {
        #region Private Members

        /// <summary>
        /// Error code given to the SocketException thrown when Connect does not finish within
        /// ConnectionTimeout.
        /// </summary>
        private const int SOCKETEXCEPTION_TIMEOUT_ERROR = 10064;
        private TcpClient _tcpClient = new TcpClient();
        private System.IO.Stream _stream;
        private Thread _eventListener;
        private bool _runEventListener;
        private string _callerName;

        #endregion Private Members

        #region Public Members

        /// Fired when a remote connection has terminated
        public event EventHandler RemoteDisconnect;

        /// Fired when a byte stream received from the server
        public event EventHandler<byte[]> EventReceived;

        public int ReadTimeout { get; set; }
        public int SendTimeout { get; set; }

        public int ConnectionTimeout { get; set; } = 3000;

        public int MinBufferSize { get; set; } = 8192;
        public int MaxBufferSize { get; set; } = 15728640;

        private int _bufferSize = 8192;
        /// <summary>
        /// The setter also pushes the size to the socket's receive buffer while a client exists;
        /// the listener sizes each new read array from this value.
        /// </summary>
        private int BufferSize
        {
            get => _bufferSize;
            set
            {
                _bufferSize = value;
                if (_tcpClient != null)
                    _tcpClient.ReceiveBufferSize = value;
            }
        }

        public bool IsReceiving { get; set; }

        public int SendBufferSize 
        {
            get
            {
                if (_tcpClient != null)
                {
                    return _tcpClient.SendBufferSize;
                }
                return 0;
            }
            set
            {
                if (_tcpClient != null)
                {
                    _tcpClient.SendBufferSize = value;
                }
            }
        }

        /// <summary>
        /// Requires both endpoints to be known and the operating system's active TCP table to list
        /// a matching pair in Established state before trusting TcpClient.Connected. connected
        /// starts false, so any early return or missing table row reports false.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool connected = false;
                if (_tcpClient != null && _tcpClient.Client != null)
                {
                    ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
                   {
                       EndPoint local = _tcpClient.Client?.LocalEndPoint;
                       if (local == null)
                       {
                           connected = false;
                           return;
                       }
                       EndPoint remote = _tcpClient.Client?.RemoteEndPoint;
                       if (remote == null)
                       {
                           connected = false;
                           return;
                       }
                       var properties = IPGlobalProperties.GetIPGlobalProperties();
                       var tcpConns = properties.GetActiveTcpConnections().Where(x => x.LocalEndPoint.Equals(local) && x.RemoteEndPoint.Equals(remote)).ToArray();
                       if (tcpConns != null && tcpConns.Length != 0)
                       {
                           TcpState stateOfConnection = tcpConns.First().State;
                           if (stateOfConnection == TcpState.Established)
                           {
                               connected = _tcpClient.Connected;
                           }
                           else
                           {
                               connected = false;
                           }
                       }
                   }, false);

                }
                else
                {
                    connected = false;
                }
                return connected;
            }
        }

        #endregion Public Members

        protected readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Call after Connect, because the loop reads _stream and runs only while IsConnected
        /// holds; the thread is a background thread, so it does not keep the process alive.
        /// </summary>
        public void StartListeningForEvents(string callerName)
        {
            _callerName = callerName;
            _eventListener = new Thread(ServerEventListenerAsync);
            _eventListener.Name = callerName;
            _eventListener.IsBackground = true;
            _runEventListener = true;
            _eventListener.Start();
        }

        /// <summary>
        /// Clears the run flag before joining, so a read that then fails is swallowed rather than
        /// reported as RemoteDisconnect.
        /// </summary>
        public void StopListeningForEvents()
        {
            _logger.Info("Stopping " + _callerName + " event listener thread");
            if (_eventListener != null)
            {
                _runEventListener = false;
                _eventListener.Join();
            }
        }

        /// <summary>
        /// A pending read is kept across passes: readTask is nulled only after a chunk is delivered, so
        /// a pass that gets no data re-awaits the same read instead of starting a second one.
        /// </summary>
        private async void ServerEventListenerAsync()
        {
            int bytesRead = 0;
            _logger.Info(_callerName + " event listener thread started");            
            Task<int> readTask = null;
            byte[] Buffer = null;

            while (IsConnected && _runEventListener)
            {
                try
                {
                    if (readTask == null)
                    {
                        Buffer = new byte[BufferSize];
                        readTask = _stream.ReadAsync(Buffer, 0, Buffer.Length);
                    }

                    if (ReadTimeout == 0)
                    {
                        bytesRead = await readTask;
                    }
                    else
                    {
                        // With a nonzero ReadTimeout the wait is bounded at twice that value, e.g.
                        // 500 ms gives 1000 ms.
                        bytesRead = await readTask.WaitForIntTask<int>(ReadTimeout * 2);
                    }

                    // A zero-byte read means the peer closed the stream; throwing routes it to the
                    // catch, which raises RemoteDisconnect.
                    if (bytesRead == 0)
                    {
                        throw new InvalidOperationException("Connection was disconnect by other size");
                    }
                    // int.MinValue is treated as no data: the loop continues without resetting
                    // readTask, rechecking IsConnected and the run flag first.
                    if (bytesRead == int.MinValue)
                    {
                        continue;
                    }
                    // Trims the array to the bytes received, e.g. 8192 allocated and 300 read
                    // gives listeners a 300-byte array.
                    Array.Resize(ref Buffer, bytesRead);
                    EventReceived(this, Buffer);
                    readTask = null;
                }
                catch (Exception ex)
                {
                    if (_runEventListener)
                    {
                        _logger.Warn("ServerEventListenerAsync: not connected anymore", ex);
                        RemoteDisconnect(this, EventArgs.Empty);
                        break;
                    }
                }
            }
            _logger.Info(_eventListener.Name + " event listener thread stopped");
        }

        /// <summary>
        /// Flushes after every write so each command leaves as one call; failures are logged and
        /// rethrown unchanged.
        /// </summary>
        public void Send(byte[] data)
        {
            try
            {
                _stream.Write(data, 0, data.Length);
                _stream.Flush();
            }
            catch (Exception e)
            {
                _logger.Error("TCPReceiver Send: failed to send command on stream", e);
                throw;
            }
        }

        /// <summary>
        /// Refuses to read while disconnected or while IsReceiving is set, keeping it apart from
        /// the listener; it blocks on .Result until data arrives, and a read failure surfaces as an
        /// AggregateException.
        /// </summary>
        public byte[] Read()
        {
            byte[] Buffer = new byte[_bufferSize];
            int bytesRead = 0; ;

            if (!IsConnected || IsReceiving) throw new InvalidOperationException();

            try
            {
                bytesRead = _stream.ReadAsync(Buffer, 0, Buffer.Length).Result;
                Array.Resize(ref Buffer, bytesRead);
            }
            catch (Exception e)
            {
                _logger.Error("TCPReceiver Read: failed to read stream", e);
                throw;
            }

            return Buffer;
        }

        /// <summary>
        /// Wait returns false on timeout, giving the timeout SocketException; a connect that fails
        /// outright surfaces from Wait as an AggregateException. Only SendTimeout is applied to the
        /// socket; ReadTimeout is used by the listener alone.
        /// </summary>
        public void Connect(string host, int port)
        {
            if (!_tcpClient.ConnectAsync(host, port).Wait(ConnectionTimeout))
            {
                throw new SocketException(SOCKETEXCEPTION_TIMEOUT_ERROR);
            }
            _tcpClient.SendTimeout = SendTimeout;
            _stream = _tcpClient.GetStream();            
        }
        
        /// <summary>
        /// Nulling _tcpClient makes a second Close a no-op, IsConnected false and SendBufferSize 0.
        /// </summary>
        public void Close()
        {
            _logger.Info("Closing Acoustic230Comm TcpReceiver");
            if (_tcpClient != null)
            {
                _stream = null;
                _tcpClient.Close();
                _tcpClient = null;

            }
        }

        /// <summary>
        /// Does nothing unless cancellation was requested; otherwise it closes, runs the optional
        /// callback, then throws OperationCanceledException.
        /// </summary>
        private void CloseIfCanceled(CancellationToken token, Action onClosed = null)
        {
            if (token.IsCancellationRequested)
            {
                Close();
                onClosed?.Invoke();
                token.ThrowIfCancellationRequested();
            }
        }

         #region IDisposable Support

        private bool _disposed = false;

        /// <summary>
        /// Close runs at most once and only on the disposing path; _disposed is set either way.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!_disposed)
                {
                    Close();
                }
            }
            _disposed = true;

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);        
        }
        #endregion
    }
}
