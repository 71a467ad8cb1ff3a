namespace Taldarix.Common.Interfaces
{
    public static class InstrumentTaskStatusExtensionMethods
    {
        /// <summary>
        /// True while the task is running, paused or resuming.
        /// </summary>
        public static bool IsActiveTask(this InstrumentTaskStatus instrumentTaskStatus)
        {
            return instrumentTaskStatus == InstrumentTaskStatus.Running || instrumentTaskStatus == InstrumentTaskStatus.Paused || instrumentTaskStatus == InstrumentTaskStatus.Resuming;
        }
    }
}
