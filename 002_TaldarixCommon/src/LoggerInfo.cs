/*
 * Pairs a log4net file appender with a log4net logger and an optional FileLogger, exposing the
 * appender's log file as a FileInfo; setters are private.
 */
using log4net.Appender;
using System;
using System.IO;

namespace Taldarix.Common
{
    public class LoggerInfo : ILoggerInfo
    {
        public LoggerInfo(FileAppender fileAppender, log4net.Core.ILogger logger, FileLogger fileLogger)
        {
            if (fileAppender == null) throw new ArgumentNullException(nameof(fileAppender));
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            Appender = fileAppender;
            Logger = logger;
            // Unlike the other two arguments, fileLogger is not checked, so FileLogger may be
            // null.
            FileLogger = fileLogger;
        }

        public FileInfo LoggerFileInfo
        {
            get
            {
                // A new FileInfo is built on each read from the appender's current File path.
                return new FileInfo(Appender.File);
            }
        }
        
        public FileAppender Appender { get; private set; }

        public FileLogger FileLogger { get; private set; }

        public log4net.Core.ILogger Logger { get; private set; }
    }
}
