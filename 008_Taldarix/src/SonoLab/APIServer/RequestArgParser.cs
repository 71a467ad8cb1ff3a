/*
 * Reads the single argument of Request as a boolean, a string or a set of holder positions. Each
 * method returns null on success with the value in its out parameter. On failure it returns an
 * error Reply from the ReplyHandler. Request must be set before any call.
 */
using System.Collections.Generic;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.SonoLab.APIServer
{
    public class RequestArgParser
    {
        private ReplyHandler _replyHandler;
        private ICurrentMethodManager _currentMethodManager;
        public Request Request { get; set; }

        public RequestArgParser(ReplyHandler replyHandler, ICurrentMethodManager currentMethodManager)
        {
            _replyHandler = replyHandler;
            _currentMethodManager = currentMethodManager;
        }

        public Reply TryParseBoolean(out bool arg)
        {
            if (Request.Args.Length != 1)
            {
                arg = false;
                return _replyHandler.CreateErrorReply(StatusCode.InvalidNumArgBoolean);
            }

            // bool.TryParse leaves arg false on failure and accepts "true" or "false" in any
            // letter case.
            if (!bool.TryParse(Request.Args[0], out arg))
            {
                return _replyHandler.CreateErrorReply(StatusCode.InvalidNumArgBoolean);
            }

            return null;
        }

        public Reply TryParseString(out string arg, bool mustBeNonEmpty = true)
        {
            if (Request.Args.Length != 1)
            {
                arg = null;
                return _replyHandler.CreateErrorReply(StatusCode.InvalidNumArgString);
            }

            arg = Request.Args[0];

            // Passing false for mustBeNonEmpty lets an empty or whitespace argument through.
            if (mustBeNonEmpty && string.IsNullOrWhiteSpace(arg))
            {
                return _replyHandler.CreateErrorReply(StatusCode.EmptyStringNotAllowed);
            }

            return null;
        }

        public Reply TryParseMethodPositions(out List<HolderPosition> positions)
        {
            if (Request.Args.Length != 1)
            {
                positions = null;
                // The wrong argument count here reuses the string error code.
                return _replyHandler.CreateErrorReply(StatusCode.InvalidNumArgString);
            }

            string positionsString = Request.Args[0];
            // The current method may be null, in which case only the syntax is checked. On failure
            // the positions list comes back empty.
            StatusCode statusCode = MethodPositionsParser.TryParseMethodPositions(positionsString, _currentMethodManager.CurrentMethod, out positions);
            if (statusCode != StatusCode.Ok)
            {
                return _replyHandler.CreateErrorReply(statusCode);
            }

            return null;
        }
    }
}
