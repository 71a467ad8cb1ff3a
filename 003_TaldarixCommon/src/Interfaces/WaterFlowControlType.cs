namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The kind of water level adjustment whose timeout IInstrument.SetWaterAdjustmentTimeout sets.
    /// </summary>
    public enum WaterFlowControlType
    {
        None,
        Manual,
        FindAndHoldWaterLevel,
    }
}
