/*
 * Wraps a named log4net logger behind ILogger and lets the minimum level of a rolling file log be
 * changed while the program runs. Plain calls go straight to log4net. Calls that carry an
 * exception go through Log, which first appends the exception's property text from
 * ExceptionHandler to the message. SetMinLevel finds an appender by name in the default repository
 * and edits the first level range filter on it.
 */
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using log4net;
using log4net.Appender;
using System;
using System.Linq;

namespace Taldarix.Common
{
    public class Logger : ILogger
    {
        private ILog _log4netLog;

        public Logger(string loggerName)
        {
            _log4netLog = log4net.LogManager.GetLogger(loggerName);
        }

        public Logger(Type loggerType)
        {
            _log4netLog = log4net.LogManager.GetLogger(loggerType);
        }

        public Boolean IsDebugEnabled => _log4netLog.IsDebugEnabled;
        public Boolean IsInfoEnabled => _log4netLog.IsInfoEnabled;
        public Boolean IsWarnEnabled => _log4netLog.IsWarnEnabled;
        public Boolean IsErrorEnabled => _log4netLog.IsErrorEnabled;
        public Boolean IsFatalEnabled => _log4netLog.IsFatalEnabled;
        public bool IsWriteLineEnabled { get; set; }

        public void Debug(object message) => _log4netLog.Debug(message);
        public void Info(object message) => _log4netLog.Info(message);
        public void Warn(object message) => _log4netLog.Warn(message);
        public void Error(object message) => _log4netLog.Error(message);
        public void Fatal(object message) => _log4netLog.Fatal(message);

        /// <summary>
        /// These overloads route through Log so the extra exception text is added; the one-argument
        /// forms above skip it.
        /// </summary>
        public void Debug(object message, Exception ex) => Log(LogAction.Debug, message, ex);
        public void Info(object message, Exception ex) => Log(LogAction.Info, message, ex);
        public void Warn(object message, Exception ex) => Log(LogAction.Warn, message, ex);
        public void Error(object message, Exception ex) => Log(LogAction.Error, message, ex);
        public void Fatal(object message, Exception ex) => Log(LogAction.Fatal, message, ex);

        public void DebugFormat(string format, params object[] args) => _log4netLog.DebugFormat(format, args);
        public void InfoFormat(string format, params object[] args) => _log4netLog.InfoFormat(format, args);
        public void WarnFormat(string format, params object[] args) => _log4netLog.WarnFormat(format, args);
        public void ErrorFormat(string format, params object[] args) => _log4netLog.ErrorFormat(format, args);
        public void FatalFormat(string format, params object[] args) => _log4netLog.FatalFormat(format, args);

        /// <summary>
        /// msg must not be null, since ToString is called on it. A LogAction outside the five cases
        /// writes nothing.
        /// </summary>
        public void Log(LogAction logAction, object msg, Exception ex = null, bool logStackTrace = false)
        {
            string logString = msg.ToString();
            if (ex != null)
            {
                // The exception is described in the text and is also still passed to log4net as
                // the exception argument.
                logString += ExceptionHandler.CreateExceptionPropertyMessage(ex, true);
                if (logStackTrace) logString += ex.StackTrace;
            }

            switch (logAction)
            {
                case LogAction.Debug:
                    _log4netLog.Debug(logString, ex);
                    break;

                case LogAction.Info:
                    _log4netLog.Info(logString, ex);
                    break;

                case LogAction.Warn:
                    _log4netLog.Warn(logString, ex);
                    break;

                case LogAction.Error:
                    _log4netLog.Error(logString, ex);
                    break;

                case LogAction.Fatal:
                    _log4netLog.Fatal(logString, ex);
                    break;
            }

            return;
        }

        /// <summary>
        /// Change the level filtering for the log produced by the specified appender.
        /// </summary>
        /// <param name="logName">Name of the log appender.</param>
        /// <param name="loggingLevel">The new logging level.</param>
        public static void SetMinLevel(String logName, LoggingLevel loggingLevel)
        {
            // Only a RollingFileAppender is changed. An unknown name, another appender type, or an
            // appender without a LevelRangeFilter leaves logging as it was. Only LevelMin moves,
            // so LevelMax and any later filters stay in force.
            var rollingFileAppender = GetLog4NetAppender(logName) as RollingFileAppender;

            if (rollingFileAppender != null)
            {
                var levelRangeFilter = GetLevelRangeFilter(rollingFileAppender.FilterHead);

                if (levelRangeFilter != null)
                {
                    levelRangeFilter.LevelMin = loggingLevel.GetLog4NetLevel();
                }
            }
        }

        /// <summary>
        /// Walks the filter chain from its head through Next and returns the first
        /// LevelRangeFilter, or null when the chain is empty or has none.
        /// </summary>
        private static log4net.Filter.LevelRangeFilter GetLevelRangeFilter(log4net.Filter.IFilter filter)
        {
            for (; filter != null; filter = filter.Next)
            {
                var levelRangeFilter = filter as log4net.Filter.LevelRangeFilter;

                if (levelRangeFilter != null)
                {
                    return levelRangeFilter;
                }
            }

            return null;
        }

        private static log4net.Appender.IAppender GetLog4NetAppender(String name)
        {
            var logRepository = log4net.LogManager.GetRepository();
            var appenders = logRepository.GetAppenders();

            // SingleOrDefault returns null when no appender has the name and throws
            // InvalidOperationException when two or more share it.
            return appenders.SingleOrDefault(appender => appender.Name == name);
        }
    }
}
