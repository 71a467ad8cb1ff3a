// Helper methods to make MethodState checks easier to read
namespace Taldarix.SonoLab.APIClient
{
    public static class MethodStateExtensionMethods
    {
        /// <summary>
        /// Only the four end states count; Idle and Unknown both return false here.
        /// </summary>
        public static bool IsStopped(this MethodState methodState)
        {
            return methodState == MethodState.Completed ||
                methodState == MethodState.Failed ||
                methodState == MethodState.Aborted ||
                methodState == MethodState.Cancelled;
        }

        /// <summary>
        /// Adds Idle to the stopped states, giving five not-executing states; the aliases IDLE and
        /// READY count too because they equal Idle.
        /// </summary>
        public static bool IsntExecuting(this MethodState methodState)
        {
            return methodState == MethodState.Idle || methodState.IsStopped();
        }

        /// <summary>
        /// Every state outside IsntExecuting's five is executing, so Paused, the Requested states,
        /// all Waiting states and Unknown return true; WaitUntilMethodIsDone keeps polling while
        /// this holds.
        /// </summary>
        public static bool IsExecuting(this MethodState methodState)
        {
            return !methodState.IsntExecuting() || methodState == MethodState.Unknown;
        }

        public static bool IsPaused(this MethodState methodState)
        {
            return methodState == MethodState.Paused;
        }

        /// <summary>
        /// Accepts Paused and PauseRequested as well as the active states, so this is also true
        /// once a pause is requested or in effect. WaitingForPeriodicFill and
        /// WaitingForWaterStabilization return false.
        /// </summary>
        public static bool CanBePaused(this MethodState methodState)
        {
            return methodState == MethodState.Starting ||
                methodState == MethodState.Running ||
                methodState == MethodState.WaitingForWaterDegas ||
                methodState == MethodState.WaitingForWaterLevel ||
                methodState == MethodState.WaitingForWaterTemperature ||
                methodState == MethodState.Paused ||
                methodState == MethodState.PauseRequested;
        }

        /// <summary>
        /// Differs from CanBePaused: it adds WaitingForPeriodicFill and
        /// WaitingForWaterStabilization but drops PauseRequested, so a method whose pause is only
        /// requested fails this test.
        /// </summary>
        public static bool CanBeAborted(this MethodState methodState)
        {
            return methodState == MethodState.Starting ||
                methodState == MethodState.Running ||
                methodState == MethodState.WaitingForPeriodicFill ||
                methodState == MethodState.WaitingForWaterDegas ||
                methodState == MethodState.WaitingForWaterLevel ||
                methodState == MethodState.WaitingForWaterStabilization ||
                methodState == MethodState.WaitingForWaterTemperature ||
                methodState == MethodState.Paused;
        }

        /// <summary>
        /// Covers the seven Waiting states; Starting, MovingToFirstPosition and RFIDScanning return
        /// false.
        /// </summary>
        public static bool IsWaiting(this MethodState methodState)
        {
            return methodState == MethodState.WaitingForManualFill ||
                methodState == MethodState.WaitingForMethodSelection ||
                methodState == MethodState.WaitingForPeriodicFill ||
                methodState == MethodState.WaitingForWaterDegas ||
                methodState == MethodState.WaitingForWaterLevel ||
                methodState == MethodState.WaitingForWaterStabilization ||
                methodState == MethodState.WaitingForWaterTemperature;
        }

        // This isn't public because it's not useful to other code.
        // The requested states can be used with IsWaiting and IsStopped, to account for when
        // the instrument has changed state but the new state is not reflected in the
        // most recent device status.
        private static bool IsRequestedState(this MethodState methodState)
        {
            // Pausing and DelayedPauseRequested equal PauseRequested, so they count as requested
            // states too.
            return methodState == MethodState.AbortRequested ||
                methodState == MethodState.PauseRequested ||
                methodState == MethodState.ResumeRequested;
        }
    }
}
