namespace Taldarix.Common.Interfaces
{
    public static class InstrumentTaskResultExtensionMethods
    {
        /// <summary>
        /// True while the task has started and has not ended yet.
        /// </summary>
        public static bool IsActive(this InstrumentTaskResult instrumentTaskResult)
        {
            return instrumentTaskResult == InstrumentTaskResult.Started || instrumentTaskResult == InstrumentTaskResult.Active;
        }
    }
}
