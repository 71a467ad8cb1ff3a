namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Enumeration for the type of electronics
    /// </summary>
    public enum ElectronicsType
    {
        Unknown = 0,
        Electronics220 = 1,
        Electronics230 = 2
    }
}
