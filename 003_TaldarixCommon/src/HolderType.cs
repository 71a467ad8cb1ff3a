namespace Taldarix.Common
{
    /// <summary>
    /// Connection between plate type and holder types
    /// </summary>
    public enum HolderType
    {
        Plate,
    };
}
