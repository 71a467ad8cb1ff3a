namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The outcome of a water level adjustment.
    /// </summary>
    public enum WaterAdjustResult
    {
        Unknown,
        Not_Run,
        Success,
        Error,
        Other_Error,
        Timeout,
        TimeoutDueToLowChangeInWaterLevel,
        Preconditions_Not_Met,
        Adjust_Intercepted_By_Circulate,
        UnableToFill,
        SlowAddingSO,
        FillStopManually,
        FillStopLightCurtainCrossed,
    }
}
