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
    }
}
