namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// How IWaterFlowManager.AdjustLevel reaches its target level.
    /// </summary>
    public enum TargetWaterLevelType
    {
        FillUntil,
        DrainUntil,
        FillUntil_and_MIX_UNTIL_TIME,
    }
}
