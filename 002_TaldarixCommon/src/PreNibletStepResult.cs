/*
 * Outcome of one pre-step, with implicit values from Success (0) to RetryingHoming (13). It is not
 * a flags enum, so one value names exactly one outcome.
 */
namespace Taldarix.Common
{
    public enum PreNibletStepResult
    {
        Success,
        NotApplicable,
        LightCurtainBreached,
        DoorOrCoverOpened,
        MethodPausedAndResumedAfterBreachOrOpen,
        ManualFillPerformed,
        WaterTooLowToMoveToFirstPosition,
        AutoFillFailed,
        RetryingAutoFill,
        CriticalError,
        RetryingWaterLevel,
        RetryingDegas,
        RetryingTemperature,
        RetryingHoming,
    }
}
