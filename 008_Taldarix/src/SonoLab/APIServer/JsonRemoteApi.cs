using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Helpers;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient;
using Taldarix.SonoLab.APIClient.Interfaces;
using Newtonsoft.Json;
using Unity;


namespace Taldarix.SonoLab.APIServer
{
    /// <summary>
    /// Handles TCP/IP requests for the Instrument Control API. Sends Reply messages.
    /// </summary>
    public class JsonRemoteApi: IRemoteApi
    {

        #region Fields

        private const int LONG_RUNNING_REQUEST = 10000; // 10 secs
        private const int NUMBER_OF_SEND_RESPONSE_ATTEMPTS = 3;
        private const int SEND_RESPONSE_RETRY_WAIT = 500;
        private const int SEND_RESPONSE_TIMEOUT = 5000;

        private IInstrumentStatus _instrumentStatus;
        private IUnityContainer _container;
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private TcpListener _listener;
        private int _connectionCount;
        private bool _isRunning;
        private bool _isConnected;
        private object _lockObject = new object();

        #endregion Fields


        #region Properties
        
        /// <summary>
        /// The TCP/IP address to listen for Remote API connections.
        /// </summary>
        public IPAddress IpAddress { get; set; }


        /// <summary>
        /// The TCP/IP port to listen for Remote API connections.
        /// </summary>
        public ushort Port { get; set; }


        /// <summary>
        /// The running status of the TCP/IP listener.
        /// </summary>
        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                if (bool.Equals(_isRunning, value))
                    return;

                _isRunning = value;
                _instrumentStatus.RemoteApiIsRunning = value;
            }
        }


        /// <summary>
        /// The connection status of the TCP/IP listener.
        /// </summary>
        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                if (bool.Equals(_isConnected, value))
                    return;

                _isConnected = value;
                _instrumentStatus.RemoteApiIsConnected  = value;
            }
        }
        #endregion Properties


        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="instrumentStatus"></param>
        /// <param name="container"></param>
        public JsonRemoteApi(IInstrumentStatus instrumentStatus, IUnityContainer container)
        {
            _instrumentStatus = instrumentStatus;
            _container = container;
        }


        private void RequestResponse_LogEventHandler(string text)
        {
            _logger.Info(text);
        }

        /// <summary>
        /// Returns the IP address on which the API server should listen
        /// </summary>
        /// <returns></returns>
        public string DiscoverRemoteAPI_IPAddress()
        {
            List<string> localIPs = NetworkHelpers.GetAdaptersIp();
            string ipString = InstrumentConfiguration.API_IPAddress;

            IPAddress configuredIPAddress = null;
            bool configIpIsValid = ipString != null && IPAddress.TryParse(ipString, out configuredIPAddress);
            bool configIpExists = configIpIsValid && localIPs.Any(x => x == configuredIPAddress.ToString());

            if (configIpExists)
            {
                ipString = configuredIPAddress.ToString(); // to support "localhost" - evaluate to 127.0.0.1
                _logger.Info($"RemoteAPI using IP address from Instrument Configuration: {ipString}");
            }

            else
            {
                // Log a message about why the IP from Instrument Configuration couldn't be used 
                if (!configIpIsValid)
                {
                    var ipsText = ipString ?? "<null>";
                    _logger.Info($"Could not parse IP Address string: {ipsText}");
                }

                else if (!configIpExists)
                {
                    _logger.Info($"IP Address not found: {ipString}");
                }

                // Use the first IP address found on local machine
                ipString = localIPs.First();
                _logger.Info($"RemoteAPI using first IP address found: {ipString}");
            }

            return ipString;
        }


        /// <summary>
        /// Define event handlers, discover IP address to serve on, and start the API server
        /// </summary>
        public void Start()
        {
            if (IsRunning) return;

            _logger.Info("Starting RemoteAPI");

            ushort port = InstrumentConfiguration.API_Port;
            string ip = DiscoverRemoteAPI_IPAddress();

            Start(ip, port);
        }


        /// <summary>
        /// Start the API server on given ip and port
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="portNumber"></param>
        public void Start(string ipAddress, ushort portNumber)
        {
            _logger.Info($"Starting RemoteAPI using IP: {ipAddress}, Port: {portNumber}");

            IpAddress = IPAddress.Parse(ipAddress);
            Port      = portNumber;
            IsRunning = ListenForTcpClients();

            _instrumentStatus.RemoteApiIPAddress  = IsRunning ? IpAddress.ToString() : "";
            _instrumentStatus.RemoteApiPortNumber = IsRunning ? Port : (ushort) 0;
        }


        /// <summary>
        /// Stop the API server
        /// </summary>
        public void Stop()
        {
            ExceptionHandler.ExecuteAndLogException(() =>
            {
                lock (_lockObject)
                {
                    _logger.Info("Stopping RemoteAPI");
                    IsRunning = false;

                    // This cuts short the incoming client connection and causes the client to throw an exception
                    // With current design, we need to cut the client loose when server is forcefully shut down
                    TcpListener listener = _listener;
                    _listener = null;
                    listener?.Stop();
                }
            }, _logger, null, LogAction.Error, false);
        }

        // -----------------------------  Server code for handling incoming connections -------------------------

        public bool ListenForTcpClients()
        {            
            _logger.Debug("Enter ListenForTcpClients");
            
            try
            {
                lock(_lockObject)
                {
                    IPEndPoint ipEndPoint = new IPEndPoint(IpAddress, Port);
                    _listener = new TcpListener(ipEndPoint);
                    _listener.Start();

                    _logger.Debug("HandleRequests: Started Listening");

                    WaitForClients();
                    _logger.Debug("Exit ListenForTcpClients");
                    return true;
                }
            }
            catch (Exception ex) 
            {
                if (ex is SocketException && InstrumentConfiguration.User_EmulationMode)
                {
                    _logger.Error("ListenForTcpClients: An API server is already listening for clients. Error:" + ex.Message);
                }
                else if (IsRunning)
                {                    
                    _logger.Error("Exit ListenForTcpClients: HandleRequests: Error", ex);
                }
                else
                {
                    _logger.Info("Exit ListenForTcpClients", ex);
                }

                return false;
            }
        }


        private void WaitForClients()
        {
            lock(_lockObject)
            {
                // BeginAcceptTcpClient (aka HandleClientConnected) is an async listener that lives on even after client request
                // Cleaned up at the end of HandleClienConnected
                _listener?.BeginAcceptTcpClient(HandleClientConnected, null);
            }
        }


        private void HandleClientConnected(IAsyncResult asyncResult)
        {
            try
            {
                TcpClient clientSocket;

                lock (_lockObject)
                {
                    clientSocket = _listener?.EndAcceptTcpClient(asyncResult);
                }

                if (clientSocket != null)
                {
                   // Hand over to new thread to process request
                   System.Threading.Tasks.Task.Run(() => HandleRequests(clientSocket));
                }
            }
            catch (ObjectDisposedException)
            {
                // Stop service may cut off listener before we get to call EndAcceptTcpClient
            }
            catch (Exception ex)
            {
                _logger.Error("Exception in HandleClientConnected", ex);
            }

            if (IsRunning)
            {
                WaitForClients();
            }
        }


        private void HandleRequests(TcpClient connection)
        {
            IRequestHandler instrumentRequestHandler;
            ulong numberOfRequests                          = 0;
            bool connectionCountIncreased                   = false;
            bool connectionCountDecreased                   = false;
            string clientRemoteEndpoint                     = connection.Client.RemoteEndPoint.ToString();
            var requestResponse                             = new RequestResponse(bufferSize: 10240);     
            var stopWatch                                   = new Stopwatch();
            string shutdownReason                           = "Normal shutdown";
            var sendMessageAttempts                         = 0;


            try
            {
                Thread.CurrentThread.Name            = $"API Server ({Thread.CurrentThread.ManagedThreadId})";
                instrumentRequestHandler             = _container.Resolve<IRequestHandler>();

                // Main loop of server. Handles client's requests as long as API server is running
                while (true)
                {
                    using (NetworkStream networkStream = connection.GetStream())
                    {
                        _logger.Debug($"HandleRequests: Connection opened (from: {clientRemoteEndpoint})");                      


                        while (IsRunning)
                        {
                            // Wait (possibly forever) to receive a request from a client
                            string requestString = null;
                            bool receiveMessageSucceeded;

                            try
                            {
                                receiveMessageSucceeded = requestResponse.ReceiveMessage(networkStream, -1, out requestString);
                                sendMessageAttempts = 0;
                            }
                            catch (Exception ex) when (sendMessageAttempts < NUMBER_OF_SEND_RESPONSE_ATTEMPTS)
                            {
                                sendMessageAttempts += 1;
                                _logger.Warn($"Exception during ReceiveRequest. attemptNumber={sendMessageAttempts}", ex);
                                Thread.Sleep(50);
                                continue;
                            }

                            if (!receiveMessageSucceeded)
                            {
                                shutdownReason = "Connection closed by client";
                                break; //connection closed or timed out
                            }

                            if (string.IsNullOrEmpty(requestString))
                            {
                                shutdownReason = "Request string is null or empty";
                                break;
                            }

                            // Deserialize request and convert to RequestType
                            Request request              = DeserializeRequestJson(requestString);
                            RequestType requestType      = request.ParseRequestType();

                            if (!requestType.Equals(RequestType.GetDeviceStatus) || InstrumentConfiguration.API_LogGetDeviceStatus)
                            {
                                _logger.Info($"Request JSON={requestString}, Length={requestString.Length}, Client={clientRemoteEndpoint}");
                            }

                            stopWatch.Restart();

                            // Look up the request among recently-handled replies.
                            Reply reply = RecentReplies.GetRecentReply(request.RequestID);
                            string replyString;

                            if (reply == null)
                            {
                                // Message for handling. Serialize the reply
                                reply             = instrumentRequestHandler.HandleRequest(request);
                                replyString       = SerializeReply(reply);

                                stopWatch.Stop();
                                RecentReplies.AddRecentReply(reply);

                                // Give warning on long-running requests
                                if (stopWatch.ElapsedMilliseconds > LONG_RUNNING_REQUEST)
                                {
                                    _logger.Warn($"Long-running request: Elapsed={stopWatch.Elapsed}, request string={requestString}");
                                }

                                // Count client connections per isConnected status
                                if (requestType.Equals(RequestType.Connect))
                                {
                                    UpdateConnectionCount(true);
                                    connectionCountIncreased   = true;
                                    connectionCountDecreased   = false;
                                }

                                else if (requestType.Equals(RequestType.Disconnect))
                                {
                                    UpdateConnectionCount(false);
                                    connectionCountIncreased   = false;
                                    connectionCountDecreased   = true;
                                    numberOfRequests           = 0;
                                }

                                // A "request" is any message from a connected client. Capture that here. Mostly to identify connections that are abnormally terminated.
                                if (connectionCountIncreased)
                                {
                                    numberOfRequests++;
                                }

                                if (!requestType.Equals(RequestType.GetDeviceStatus) || InstrumentConfiguration.API_LogGetDeviceStatus)
                                {
                                    _logger.Info($"Reply Elapsed={stopWatch.Elapsed}, Length={replyString.Length}, Client={clientRemoteEndpoint}, JSON={replyString}");
                                }
                            }

                            else
                            {
                                // Message was handled recently. Return a prior response.
                                replyString = SerializeReply(reply);
                                stopWatch.Stop();
                                _logger.Warn($"Returning recent reply, request string={requestString}, reply string={replyString}");
                            }

                            SendReply(requestResponse, networkStream, replyString);
                    
                            if (!IsRunning)
                            {
                                // Exit client request loop
                                break;
                            }

                        }

                        // Exit client connection (not server request loop)
                        break;
                    }
                }

                _logger.Debug($"Exit HandleRequests: Shutting down - {shutdownReason} (client: {clientRemoteEndpoint})");
            }

            catch (Exception ex) 
            {
                _logger.Error($"Exit HandleRequests: Exception while handling requests (client: {clientRemoteEndpoint})", ex);
            }

            // Check if we need to remove a connection due to abnormal termination
            finally
            {
                if (numberOfRequests > 0 && !connectionCountDecreased)
                {
                    UpdateConnectionCount(false);
                }
            }
        }


        private void SendReply(RequestResponse requestResponse, NetworkStream networkStream, string msg)
        {
            var sendResponseStopwatch   = new Stopwatch();
            int attemptNumber           = 1;

            while (attemptNumber <= NUMBER_OF_SEND_RESPONSE_ATTEMPTS)
            {
                try
                {
                    if (attemptNumber > 1)
                    {
                        _logger.Warn($"SendReply retrying attempt={attemptNumber}");
                    }

                    sendResponseStopwatch.Restart();
                    requestResponse.SendResponse(networkStream, msg, SEND_RESPONSE_TIMEOUT);
                    _logger.Debug($"Reply Sent Elapsed={sendResponseStopwatch.Elapsed}, Length={msg.Length}, JSON={msg}");
                    break;
                }
                
                catch (IOException)
                {
                    if (attemptNumber == NUMBER_OF_SEND_RESPONSE_ATTEMPTS) 
                        throw;

                    System.Threading.Thread.Sleep(SEND_RESPONSE_RETRY_WAIT);
                }
                attemptNumber++;
            }
        }


        /// <summary>
        /// Thread-safe update of connection count
        /// </summary>
        /// <param name="increase">direction of the total connection count change</param>
        private void UpdateConnectionCount(bool increase)
        {
            lock (_lockObject)
            {
                _connectionCount += increase ? 1 : -1;
                _connectionCount = Math.Max(0, _connectionCount); // Protect against server being restarted when a client is connected
                IsConnected      = _connectionCount > 0;
            }
        }


        private Request DeserializeRequestJson(string jsonText)
        {
            try
            {
                return JsonConvert.DeserializeObject<Request>(jsonText);
            }
            
            catch (Exception ex)
            {
                string message = "Invalid JSON in Request: " + jsonText;
                _logger.Error(message, ex);
                throw new SonoLabException(message, ex);
            }
        }


        /// <summary>
        /// Build a reply message
        /// </summary>
        /// <param name="reply"></param>
        /// <returns></returns>
        private string SerializeReply(Reply reply)
        {
            return JsonConvert.SerializeObject(reply);
        }
    }

}
