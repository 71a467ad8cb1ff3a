/*
 * Builds Reply objects for one request. Each reply copies the type and id of the Request property,
 * which the caller sets beforehand. It also marks success according to the status code's numeric
 * range and attaches the current device status. Motion errors first record a move result on the
 * motion controller.
 */
using System;
using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;
using MoveResult = Taldarix.Common.Interfaces.MoveResult;

namespace Taldarix.SonoLab.APIServer
{
    /// <summary>
    /// Helper class to create Replies.
    /// Use this class to create any reply that needs any detail about the state or status of the overall system.
    /// Create an instance of this class per individual request.
    /// </summary>
    public class ReplyHandler
    {
        private readonly IDeviceStatusManager _deviceStatusManager;
        private readonly IMotionController _motionController;
        /// <summary>
        /// May be left null. CreateReply then uses an undefined request type and an empty id.
        /// </summary>
        public Request Request { get; set; }
        private readonly ILogger _logger = LoggerManager.GetLogger();
        private static readonly string[] EMPTY_ARGS = new string[0];

        public ReplyHandler(IDeviceStatusManager deviceStatusManager, IMotionController motionController)
        {
            _deviceStatusManager = deviceStatusManager;
            _motionController = motionController;
        }

        public Reply CreateSuccessReply(params string[] args)
        {
            return CreateReply(Request, StatusCode.Ok, "Success", args);
        }

        public Reply CreateSuccessReplyWithMessage(string message, string[] args = null)
        {
            return CreateReply(Request, StatusCode.Ok, $"Success: {message}", args);
        }

        public Reply CreateErrorReply(StatusCode statusCode, string message = null, string[] args = null)
        {
            // Without a message, the status code's description becomes the text.
            message = message ?? statusCode.ToDescription();
            return CreateReply(Request, statusCode, message, args);
        }

        public Reply CreateMotionErrorReply(StatusCode statusCode, string message = null, string[] args = null, MoveResult moveResult = MoveResult.OtherMoveFailure)
        {
            // The move result is recorded before the reply is built, and it defaults to
            // OtherMoveFailure.
            _motionController.LastMoveResult = moveResult;
            return CreateErrorReply(statusCode, message, args);
        }

        public Reply LogAndCreateErrorReply(StatusCode statusCode, Exception ex)
        {
            var message = statusCode.ToDescription();
            _logger.Error(message, ex);

            // The log always gets the status description together with the exception. Only an
            // UnsupportedOperationException's own message is passed on in the reply.
            if (ex is UnsupportedOperationException)
            {
                return CreateErrorReply(statusCode, ex.Message);
            }
            else
            {
                return CreateErrorReply(statusCode, null);
            }
        }

        private Reply CreateReply(Request request, StatusCode statusCode, string message, string[] args)
        {
            if (request == null)
            {
                request = new Request(RequestType.Undefined, null);
                request.RequestID = "";
            }

            return new Reply
            {
                RequestType = request.RequestType,
                RequestId = request.RequestID,
                RequestResult = (int)statusCode >= 0 && (int)statusCode < 100,
                StatusCode = statusCode,
                Message = message,
                Args = args == null ? EMPTY_ARGS : args,
                DeviceStatus = _deviceStatusManager.GetDeviceStatus()
            };
        }
    }
}
