/*
 * Builds a message that places the request's RequestType and RequestID beside the reply's. Both
 * arguments are dereferenced while the message is built, so neither may be null.
 */
using System;
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.SonoLab.APIClient
{
    public class ReplyDoesntMatchRequestException : Exception
    {
        public ReplyDoesntMatchRequestException(Request request, Reply reply)
            : base("Reply doesn't match request. " +
                  $"RequestType={request.RequestType}, RequestID={request.RequestID})  " +
                  $"Reply RequestType={reply.RequestType}, Reply RequestId={reply.RequestId})")
        {
        }
    }
}
