namespace Taldarix.Common
{
    /// <summary>
    /// The level at which to log
    /// </summary>
    public enum LoggingLevel
    {
        Info,
        Warn,
        Error,
        Debug
    };
}
