namespace Taldarix.Common
{
    /// <summary>
    /// Describes the 2 possible communication types with the instrument
    /// </summary>
    public enum ConnectionType
    {
        Unknown = 0,
        Ethernet = 1,
        Serial = 2
    }
}
