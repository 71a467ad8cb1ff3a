namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The state of the acoustic controller's water level task, as reported in its task events.
    /// </summary>
    public class WaterTask
    {
        public WaterTask(InstrumentTaskResult result, InstrumentTaskStatus status)
        {
            Result = result;
            Status = status;
        }

        public InstrumentTaskResult Result { get; }

        public InstrumentTaskStatus Status { get; }

        public override string ToString() => $"Result={Result}, Status={Status}";
    }
}
