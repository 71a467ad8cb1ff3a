namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Questions about Common's MethodState (the API's MethodState has its own in Taldarix.SonoLab.APIClient.Interfaces).
    /// </summary>
    public static class MethodStateExtensionMethods
    {
        public static bool IsStopped(this MethodState methodState)
        {
            return methodState == MethodState.Completed ||
                   methodState == MethodState.Failed ||
                   methodState == MethodState.Aborted ||
                   methodState == MethodState.Cancelled;
        }

        public static bool IsntExecuting(this MethodState methodState)
        {
            return methodState == MethodState.Idle || IsStopped(methodState);
        }

        public static bool IsExecuting(this MethodState methodState)
        {
            return !IsntExecuting(methodState) || methodState == MethodState.Unknown;
        }

        public static bool IsPaused(this MethodState methodState)
        {
            return methodState == MethodState.Paused;
        }

        public static bool CanBePaused(this MethodState methodState)
        {
            return
                methodState == MethodState.Starting ||
                methodState == MethodState.Running ||
                methodState == MethodState.WaitingForWaterDegas ||
                methodState == MethodState.WaitingForWaterLevel ||
                methodState == MethodState.WaitingForWaterTemperature ||
                methodState == MethodState.Paused ||
                methodState == MethodState.PauseRequested;
        }

        public static bool CanResume(this MethodState methodState)
        {
            return methodState == MethodState.Paused;
        }

        public static bool CanBeAborted(this MethodState methodState)
        {
            return
                methodState == MethodState.Starting ||
                methodState == MethodState.Running ||
                methodState == MethodState.WaitingForPeriodicFill ||
                methodState == MethodState.WaitingForWaterDegas ||
                methodState == MethodState.WaitingForWaterLevel ||
                methodState == MethodState.WaitingForWaterStabilization ||
                methodState == MethodState.WaitingForWaterTemperature ||
                methodState == MethodState.Paused;
        }

        public static bool IsWaiting(this MethodState methodState)
        {
            return
                methodState == MethodState.WaitingForManualFill ||
                methodState == MethodState.WaitingForMethodSelection ||
                methodState == MethodState.WaitingForPeriodicFill ||
                methodState == MethodState.WaitingForWaterDegas ||
                methodState == MethodState.WaitingForWaterLevel ||
                methodState == MethodState.WaitingForWaterStabilization ||
                methodState == MethodState.WaitingForWaterTemperature;
        }
    }
}
