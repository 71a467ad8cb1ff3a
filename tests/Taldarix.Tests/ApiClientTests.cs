using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Taldarix.SonoLab.APIClient;
using Taldarix.SonoLab.APIClient.Interfaces;
using Xunit;

namespace Taldarix.Tests
{
    public class ApiClientTests
    {
        // A listener on 127.0.0.1 that frames as the API server does (RequestResponse) and answers each request with replyFor
        private static List<Request> StartServer(Func<Request, string> replyFor)
        {
            var received = new List<Request>();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Commands.IPAddress = "127.0.0.1";
            Commands.Port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    listener.Stop();
                    var requestResponse = new RequestResponse(bufferSize: 65536);
                    while (requestResponse.ReceiveMessage(stream, 5000, out string requestString))
                    {
                        var request = JsonConvert.DeserializeObject<Request>(requestString);
                        lock (received) received.Add(request);
                        requestResponse.SendResponse(stream, replyFor(request), 5000);
                    }
                }
            });
            return received;
        }

        private static string MatchingReply(Request request) =>
            JsonConvert.SerializeObject(new Reply { RequestType = request.RequestType, RequestId = request.RequestID, RequestResult = true, StatusCode = StatusCode.Ok });

        [Fact]
        public void RequestReachesServerIntactAndReplyComesBackMatched()
        {
            var received = StartServer(MatchingReply);
            Commands.RetryLevel = RetryLevel.None;
            var commandsObject = new CommandsObject();
            var replies = new List<Reply>();
            commandsObject.AfterReply += (sender, e) => replies.Add(e.Reply);

            Reply loadReply = commandsObject.LoadMethod("Pulsing \u00e9 1");
            Reply pauseReply = commandsObject.PauseMethod();
            commandsObject.Disconnect();

            Assert.True(loadReply.RequestResult);
            Assert.Equal(StatusCode.Success, pauseReply.StatusCode);
            Assert.Equal(new[] { "LoadMethod", "PauseMethods", "Disconnect" }, received.ConvertAll(r => r.RequestType));
            Assert.Equal(new[] { "Pulsing \u00e9 1" }, received[0].Args);
            Assert.Equal(received[0].RequestID, loadReply.RequestId);
            Assert.Equal(3, replies.Count);
        }

        [Fact]
        public void ReplyForAnotherRequestIsRejected()
        {
            StartServer(request => MatchingReply(new Request(RequestType.GetDeviceStatus, null)));
            Commands.RetryLevel = RetryLevel.High;

            Assert.Throws<ReplyDoesntMatchRequestException>(() => Commands.GetDeviceStatus());
        }

        [Fact]
        public void ReplyOverTheSizeLimitIsRefused()
        {
            StartServer(request => JsonConvert.SerializeObject(new Reply { RequestType = request.RequestType, RequestId = request.RequestID, Message = new string('x', 12000) }));
            Commands.RetryLevel = RetryLevel.None;

            Assert.Null(Commands.GetMethodsList());
        }

        [Fact]
        public void BlockedMoveIsAFailureNotACompletion()
        {
            // the server reports a move that could not start (e.g. too little water) as MoveBlocked
            Assert.False(MoveResult.MoveBlocked.CompletedWithoutFailure());
            Assert.True(MoveResult.MoveBlocked.Failed());
        }
    }
}
