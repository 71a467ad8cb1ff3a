/*
 * A single motion failure category rather than flags, with implicit values from None (0) to
 * WaitForMotionToCompleteTimeout (15). Unlike MotionError, one value holds one kind.
 */
namespace Taldarix.Common
{
    public enum MotionErrorType
    {
        None,
        FailedToConnect,
        CommandFailure,
        FailedToHome,
        HomeInProgress,
        FailedToLoadArray,
        FailedToLoadVariable,
        UserTerminated,
        TargetBeyondSoftLimit,
        InterlockFailure,
        EncoderDifferencesIgnored,
        MotionFault,
        LightCurtainBreach,
        DoorOrCoverOpened,
        WaitForMotionToStartTimeout,
        WaitForMotionToCompleteTimeout
    }
}
