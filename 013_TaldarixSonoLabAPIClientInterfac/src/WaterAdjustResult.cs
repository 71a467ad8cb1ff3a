namespace Taldarix.SonoLab.APIClient.Interfaces
{
    /// <summary>
    /// Result of the last water level adjustment (IWaterFlowManager.LastWaterAdjustResult, DeviceStatus.LastWaterAdjustResult).
    /// </summary>
    public enum WaterAdjustResult
    {
        Unknown = 0,
        Not_Run,
        Success,
        Error,
        Other_Error,
        Timeout,
        TimeoutDueToLowChangeInWaterLevel,
        Preconditions_Not_Met,
        Adjust_Intercepted_By_Circulate,
        FillStopLightCurtainCrossed,
        FillStopManually,
        SlowAddingSO,
        UnableToFill
    }
}
