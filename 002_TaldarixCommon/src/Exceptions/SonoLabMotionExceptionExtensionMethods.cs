using System.Text.RegularExpressions;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Exceptions;

namespace Taldarix.Common.Exceptions
{
    public static class SonoLabMotionExceptionExtensionMethods
    {
        public static bool RetryDesired(this SonoLabMotionException smEx, ILogger logger)
        {
            if (smEx.MotionCommError == CommError.NotConnected)
            {
                LogReasonForCancelledRetry(logger, "Retry cancelled, because motion controller no longer connected.");
                return false;
            }

            if (smEx.MotionControllerError == MotionErrorType.TargetBeyondSoftLimit)
            {
                LogReasonForCancelledRetry(logger, "Retry cancelled, because target is beyond soft limits.");
                return false;
            }

            bool badMotionComms = (smEx.MotionCommError == CommError.SendError ||
                                   smEx.MotionCommError == CommError.ReceiveError);
            if (badMotionComms)
            {
                LogReasonForCancelledRetry(logger, "Retry cancelled: SendError or ReceiveError.");
            }

            // This is DA100-specific logic: If we send a command to the instrument that does not have the correct arguments it will report internal -110X error.
            // -1101 - motor param error
            // -1102 - system param error
            // -1103 - write param error
            // -1104 - missing param error
            // -1105 - access not allowed
            // The "X" in the internal error will be a digit in range 1 through 5.
            // It means our communication code is attempting to send a command the instrument can't properly handle (and that's a different problem). 
            // There is no legitimate reason for the retry code to attempt sending that same command - we know it will not succeed.
            bool internalCommsError = false;
            MatchCollection m = Regex.Matches(smEx.Message, @"Error: -110\d internal error");
            if (m.Count > 0)
            {
                internalCommsError = true;
                LogReasonForCancelledRetry(logger, "Retry cancelled: connection to motion controller lost.");
            }

            return !(badMotionComms || internalCommsError);
        }

        private static void LogReasonForCancelledRetry(ILogger logger, string message)
        {
            if (logger != null)
            {
                logger.Info(message);
            }
        }

    }
}
