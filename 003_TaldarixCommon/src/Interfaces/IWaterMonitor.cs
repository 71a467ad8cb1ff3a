namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Watches the water level readings for a bad water level sensor (Taldarix.Common.WaterMonitor);
    /// it works from the events it subscribes to once it is created.
    /// </summary>
    public interface IWaterMonitor
    {
    }
}
