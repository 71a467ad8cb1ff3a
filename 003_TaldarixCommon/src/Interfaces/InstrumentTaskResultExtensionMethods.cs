namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Questions about the result and status of an acoustic controller task (treatment, water level).
    /// </summary>
    public static class InstrumentTaskResultExtensionMethods
    {
        public static bool IsActive(this InstrumentTaskResult result)
        {
            return result == InstrumentTaskResult.Started || result == InstrumentTaskResult.Active;
        }

        public static bool IsTreatmentRunning(this InstrumentTaskResult result)
        {
            return result.IsActive();
        }

        public static bool IsTreatmentDone(this InstrumentTaskResult result)
        {
            return result == InstrumentTaskResult.Success ||
                   result == InstrumentTaskResult.Ended ||
                   result == InstrumentTaskResult.Abort ||
                   result == InstrumentTaskResult.PreConditionsError ||
                   result == InstrumentTaskResult.OpError;
        }

        public static bool WasSuccessfull(this InstrumentTaskResult result)
        {
            return result == InstrumentTaskResult.Success || result == InstrumentTaskResult.Ended;
        }

        public static bool IsPreConditionsErr(this InstrumentTaskResult result)
        {
            return result == InstrumentTaskResult.PreConditionsError;
        }

        public static bool IsOpError(this InstrumentTaskResult result)
        {
            return result == InstrumentTaskResult.OpError;
        }

        public static bool IsIdle(this InstrumentTaskStatus status)
        {
            return status == InstrumentTaskStatus.Idle;
        }
    }
}
