namespace Taldarix.Common
{
    /// <summary>
    /// The type of log to use.
    /// </summary>
    public enum LoggerType
    {
        File,
        Null,
        InMemory
    }
}
