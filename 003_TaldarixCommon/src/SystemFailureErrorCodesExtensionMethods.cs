/*
 * Sorts system failure error codes into motion, move, dither and critical groups. IsMotionError
 * lists exactly the codes of IsMoveError and IsDitherError together, and those two share no codes.
 * IsCriticalError picks two of the move codes.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public static class SystemFailureErrorCodesExtensionMethods
    {
        public static bool IsMotionError(this SystemFailureErrorCodes systemFailureErrorCode)
        {
            // These codes are listed again rather than built from IsMoveError and IsDitherError,
            // so a code added to either of those must also be added here to keep the groups
            // matched.
            switch (systemFailureErrorCode)
            {
                case SystemFailureErrorCodes.Motion_StillMoving:
                case SystemFailureErrorCodes.Motion_MoveFault:
                case SystemFailureErrorCodes.Motion_MoveCompleteTimeout:
                case SystemFailureErrorCodes.Motion_DitherFault:
                case SystemFailureErrorCodes.Motion_DitherCompleteTimeout:
                case SystemFailureErrorCodes.Motion_DitherStartTimeout:
                case SystemFailureErrorCodes.Motion_AlreadyDithering:
                case SystemFailureErrorCodes.Motion_TargetBeyondSoftLimit:
                case SystemFailureErrorCodes.Motion_FailedToReachDestination:
                case SystemFailureErrorCodes.Motion_EncoderDifferencesIgnored:
                    return true;

                default:
                    return false;
            }
        }

        public static bool IsMoveError(this SystemFailureErrorCodes systemFailureErrorCode)
        {
            switch (systemFailureErrorCode)
            {
                case SystemFailureErrorCodes.Motion_StillMoving:
                case SystemFailureErrorCodes.Motion_MoveFault:
                case SystemFailureErrorCodes.Motion_MoveCompleteTimeout:
                case SystemFailureErrorCodes.Motion_TargetBeyondSoftLimit:
                case SystemFailureErrorCodes.Motion_FailedToReachDestination:
                case SystemFailureErrorCodes.Motion_EncoderDifferencesIgnored:
                    return true;

                default:
                    return false;
            }
        }

        public static bool IsDitherError(this SystemFailureErrorCodes systemFailureErrorCode)
        {
            switch (systemFailureErrorCode)
            {
                case SystemFailureErrorCodes.Motion_DitherFault:
                case SystemFailureErrorCodes.Motion_DitherCompleteTimeout:
                case SystemFailureErrorCodes.Motion_DitherStartTimeout:
                case SystemFailureErrorCodes.Motion_AlreadyDithering:
                    return true;

                default:
                    return false;
            }
        }


        public static bool IsCriticalError(this SystemFailureErrorCodes systemFailureErrorCode)
        {
            // Only a move fault and ignored encoder differences are critical. Timeouts, dither
            // faults and the other move errors are not.
            return systemFailureErrorCode == SystemFailureErrorCodes.Motion_MoveFault
                || systemFailureErrorCode == SystemFailureErrorCodes.Motion_EncoderDifferencesIgnored;
        }
    }
}
