namespace Taldarix.SonoLab.UI.ViewModels
{
    /// <summary>
    /// The log4net levels that the logging control lets a user write a message at.
    /// </summary>
    public enum log4NetLogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
}
