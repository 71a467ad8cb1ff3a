/*
 * Bundles a log4net logger with its FileAppender and the log file's FileInfo.
 */
using System.IO;
using log4net.Appender;
using log4net.Core;

namespace Taldarix.Common
{
    public interface ILoggerInfo
    {
        FileInfo LoggerFileInfo { get; }
        ILogger Logger { get; }
        FileAppender Appender { get; }
    }
}
