namespace Taldarix.SonoLab.APIClient
{
    public enum WaterState
    {
        Off,
        AdjustingWaterLevel,
        Circulating,
        Draining,
        Error,
        WaitingForManualFill
    };
}
