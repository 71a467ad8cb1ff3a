/*
 * Sends each API request as JSON over a single shared TCP connection and returns the deserialized
 * reply, or null after the allowed attempts fail. SendRequest raises the calling thread's
 * CommandsObject events around a locked SendAndReceive, which reuses or reopens the connection. It
 * retries according to RetryLevel and checks that the reply's id and type match the request. The
 * lock serializes all threads, so only one request is in flight at a time.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.SonoLab.APIClient
{
    /// <summary>
    /// Sends requests to the SonoLab API server over one TCP connection and returns the matching replies.
    /// Commands and CommandsObject forward every call here.
    /// </summary>
    public static class Command
    {
        /// <summary>
        /// Attempt count used when a request is allowed to retry; otherwise each request gets one
        /// attempt.
        /// </summary>
        private const int NUMBER_OF_ATTEMPTS = 3;
        /// <summary>
        /// Pause in milliseconds between attempts.
        /// </summary>
        private const int RETRY_WAIT = 500;

        /// <summary>
        /// Guards _client, _clientEndPoint and _requestResponse, which all threads share.
        /// </summary>
        private static readonly object _lock = new object();
        private static TcpClient _client;
        /// <summary>
        /// The IPAddress:Port text the open client was connected to, compared on each call to
        /// detect a changed target.
        /// </summary>
        private static string _clientEndPoint;
        private static RequestResponse _requestResponse;

        // The CommandsObject whose call is running on this thread; it raises BeforeRequest/AfterReply
        [ThreadStatic]
        internal static CommandsObject Caller;

        public static string IPAddress { get; set; }
        public static ushort Port { get; set; }
        /// <summary>
        /// High retries every request type, Low only a fixed read-mostly list, and any other level
        /// allows no retry.
        /// </summary>
        public static RetryLevel RetryLevel { get; set; } = RetryLevel.High;
        /// <summary>
        /// When false, the connection closes after each reply and the next request opens a new one.
        /// </summary>
        public static bool MultipleRequestsPerConnection { get; set; } = true;

        public static Reply BasicRequest(RequestType requestType)
        {
            return ParameterizedRequest(requestType, null);
        }

        public static Reply ParameterizedRequest(RequestType requestType, string[] args)
        {
            return SendRequest(new Request(requestType, args));
        }

        /// <summary>
        /// Sends the request and returns its reply, or null when the SonoLab could not be reached.
        /// Throws ReplyDoesntMatchRequestException when the reply belongs to another request.
        /// </summary>
        public static Reply SendRequest(Request request)
        {
            // Read once, so the same object receives both events even though Caller is per-thread.
            CommandsObject caller = Caller;
            caller?.OnBeforeRequest(new RequestEventArgs(request));

            Reply reply;
            // The lock spans every attempt, including the retry sleeps, so other threads wait
            // until this request finishes; the events are raised outside it.
            lock (_lock)
            {
                reply = SendAndReceive(request);
            }

            // A null reply means every attempt failed, so AfterReply is skipped.
            if (reply != null)
            {
                caller?.OnAfterReply(new ReplyEventArgs(request, reply));
            }
            return reply;
        }

        public static Reply WaitUntilMethodIsDone(Action waitFunction, bool returnIfPaused)
        {
            return WaitHelpers.WaitUntilMethodIsDone(waitFunction, returnIfPaused);
        }

        public static Reply WaitUntilWaterAdjustIsDone(Action waitFunction)
        {
            return WaitHelpers.WaitUntilWaterStateIsCirculatingOrOff(waitFunction);
        }

        public static Reply WaitUntilMoveIsDone(Action waitFunction)
        {
            return WaitHelpers.WaitUntilMoveIsDone(waitFunction);
        }

        private static Reply SendAndReceive(Request request)
        {
            int attempts = IsRetryAllowed(request.ParseRequestType()) ? NUMBER_OF_ATTEMPTS : 1;

            // The loop has no exit condition; it ends only by returning or throwing.
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    NetworkStream networkStream = GetConnection();
                    string replyString = _requestResponse.SendRequestAndReceiveResponse(networkStream, JsonConvert.SerializeObject(request));
                    // A null reply string is treated like a dropped connection and goes down the
                    // retry path.
                    Reply reply = replyString == null ? null : JsonConvert.DeserializeObject<Reply>(replyString);
                    if (reply == null)
                        throw new IOException("Connection closed before the reply was received");

                    // A mismatch is thrown and then rethrown by the catch below without retrying.
                    if (reply.RequestId != request.RequestID || reply.RequestType != request.RequestType)
                        throw new ReplyDoesntMatchRequestException(request, reply);

                    if (!MultipleRequestsPerConnection || request.ParseRequestType() == RequestType.Disconnect)
                    {
                        CloseConnection();
                    }
                    return reply;
                }
                catch (Exception ex)
                {
                    // The stream may hold a part of this reply: start the next request on a new connection
                    CloseConnection();

                    // These two types skip retry and go straight to the caller, after the
                    // connection has been closed.
                    if (ex is IIgnoreException || ex is ReplyDoesntMatchRequestException)
                        throw;

                    // Example: with RetryLevel.Low, GetMethodsList gets 3 attempts, but a request
                    // type not on the list gets 1, so its first failure returns null.
                    if (attempt >= attempts)
                    {
                        Logger.Error($"Command.SendRequest {request.RequestType} failed after {attempt} attempt(s) to {IPAddress}:{Port}", ex);
                        return null;
                    }

                    Logger.Warn($"Command.SendRequest {request.RequestType} failed, attempt {attempt}; retrying", ex);
                    Thread.Sleep(RETRY_WAIT);
                }
            }
        }

        // Retried requests keep their RequestID, so the server answers a repeat with its recent reply
        private static bool IsRetryAllowed(RequestType requestType)
        {
            switch (RetryLevel)
            {
                case RetryLevel.High:
                    return true;
                case RetryLevel.Low:
                    return requestType == RequestType.Connect ||
                        requestType == RequestType.GetDeviceStatus ||
                        requestType == RequestType.GetMethodsList ||
                        requestType == RequestType.GetDownholderIsOpen ||
                        requestType == RequestType.GetDownholderIsPlatePresent;
                default:
                    return false;
            }
        }

        private static NetworkStream GetConnection()
        {
            string endPoint = $"{IPAddress}:{Port}";
            // Reconnects when there is no client, it reports disconnected, or IPAddress or Port
            // has changed since it connected.
            if (_client == null || !_client.Connected || _clientEndPoint != endPoint)
            {
                CloseConnection();
                _client = new TcpClient();
                _client.Connect(IPAddress, Port);
                _clientEndPoint = endPoint;
                // A new RequestResponse for each new connection, so no state carries over from the
                // old stream.
                _requestResponse = new RequestResponse();
            }
            return _client.GetStream();
        }

        private static void CloseConnection()
        {
            // Leaves _requestResponse in place; GetConnection replaces it before the next use.
            _client?.Close();
            _client = null;
            _clientEndPoint = null;
        }
    }
}
