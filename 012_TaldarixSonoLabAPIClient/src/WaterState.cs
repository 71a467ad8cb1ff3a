namespace Taldarix.SonoLab.APIClient.Interfaces
{
    public enum WaterState
    {
        Off,
        AdjustingWaterLevel,
        Circulating,
        Draining,
        Error,
        WaitingForManualFill,
        // Names the server's DeviceStatusManager reports the water flow state with
        UNAVAILABLE,
        UNKNOWN,
        ADJUSTING = AdjustingWaterLevel,
        SATISFIED = Circulating,
        ERROR = Error,
        MANUAL_WATER_FILL = WaitingForManualFill
    };
}
